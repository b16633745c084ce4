/*
 * Edits a stored song, or a new one when the song query value matches nothing stored, and then
 * saves it and navigates away. OnInitializedAsync fills the keyword, key and lyrics text fields
 * from the stored song. Save turns those fields back into the descriptor and song. The isNewSong
 * flag, shared by both methods and by GoBack, decides whether Save adds a descriptor and where
 * GoBack leads.
 */
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using MusicUI.Model;

namespace MusicUI.Pages;

public partial class EditSong
{
    [Inject]
    private ISessionStorageService sessionStore { get; set; } = default!;

    [Inject]
    private ILocalStorageService localStore { get; set; } = default!;

    [Inject]
    private NavigationManager navigationManager { get; set; } = default!;

    [Parameter]
    [SupplyParameterFromQuery(Name = "song")]
    public string? URLSongID { get; set; }

    [Parameter]
    [SupplyParameterFromQuery(Name = "gobackto")]
    public string? URLGoBackTo { get; set; }

    //Variables
    private bool isNewSong = true;
    private List<SongDescriptor> songDescriptors = new List<SongDescriptor>();
    private SongDescriptor songDescriptor = new SongDescriptor();
    private Song song = new Song();
    private string keywords = string.Empty;
    private string key = string.Empty;
    private string lyricsChords = string.Empty;

    protected override async Task OnInitializedAsync()
    {
        Storage.InitializeStorage(localStore, sessionStore);
        songDescriptors = await Storage.LoadSongDescriptors();

        foreach (SongDescriptor desc in songDescriptors)
        {
            // A descriptor whose song is not stored is skipped, so the page treats it as new; a
            // null or unmatched song query does the same, and the first match wins.
            if (desc.ID == URLSongID && await Storage.SongIsStored(desc.ID))
            {
                songDescriptor = desc;
                isNewSong = false;
                break;
            }
        }

        if (!isNewSong)
        {
            song = await Storage.LoadSong(songDescriptor.ID);
            //The transposition shown in ShowSong becomes the chords' own values
            song.Update();
            keywords = string.Join(" ", songDescriptor.Keywords);
            key = song.MusicKey.Value;
            lyricsChords = song.GetLyricsChords();
        }
    }

    private async Task Save()
    {
        DateTime now = DateTime.Now;
        if (isNewSong)
        {
            // The current tick count becomes the ID; setting isNewSong false keeps a second Save
            // from adding the descriptor again.
            songDescriptor.ID = now.Ticks.ToString();
            songDescriptor.DateAdded = now.ToString();
            songDescriptor.DateAddedTicks = now.Ticks;
            songDescriptors.Add(songDescriptor);
            isNewSong = false;
        }
        // Splitting on single spaces and dropping empty entries turns "rock  live " into ["rock",
        // "live"].
        songDescriptor.Keywords = keywords.Split(" ", StringSplitOptions.RemoveEmptyEntries).ToList();
        songDescriptor.DateModified = now.ToString();
        songDescriptor.DateModifiedTicks = now.Ticks;

        song.GenerateTokensList(lyricsChords);
        song.UpdateKey(key.Trim());

        await Storage.SaveSongDescriptors(songDescriptors);
        await Storage.SaveSong(songDescriptor.ID, song);
        GoBack();
    }

    /// <summary>
    /// After Save, isNewSong is false, so without gobackto this opens /showsong for the saved ID;
    /// the "/" branch is only reached when leaving a song that was never saved.
    /// </summary>
    private void GoBack()
    {
        if (!string.IsNullOrEmpty(URLGoBackTo))
        {
            navigationManager.NavigateTo(URLGoBackTo);
        }
        else if (isNewSong)
        {
            navigationManager.NavigateTo("/");
        }
        else
        {
            navigationManager.NavigateTo(navigationManager.GetUriWithQueryParameters("/showsong", new Dictionary<string, object?> { { "song", songDescriptor.ID } }));
        }
    }
}
