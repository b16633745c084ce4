/*
 * Shows one song, chosen either directly by the "song" query value or as one entry of a playlist
 * addressed by playlist ID, set index and song index. Initialize runs on first load and again
 * whenever query parameters change: it resolves a song ID, checks that the descriptors and stored
 * data exist, and sets validQuery. In playlist mode it also sets the song's transpose value from
 * the entry's key and capo. Storage.InitializeStorage is called with the injected stores before
 * any load. Font and edit changes are saved through Storage at once, while transposition stays in
 * the loaded song until OnEditClick saves it. The playlist methods compute neighbouring set and
 * song indices and navigate back to this page with new query values.
 */
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MusicUI.JSPDFWrapper;
using MusicUI.Model;

namespace MusicUI.Pages;

public partial class ShowSong
{
    [Inject]
    private ISessionStorageService sessionStore { get; set; }

    [Inject]
    private ILocalStorageService localStore { get; set; }

    [Inject]
    private NavigationManager navigationManager { get; set; }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    [Parameter]
    [SupplyParameterFromQuery(Name = "song")]
    public string URLSongID { get; set; }

    [Parameter]
    [SupplyParameterFromQuery(Name = "playlist")]
    public string URLPlaylistID { get; set; }

    [Parameter]
    [SupplyParameterFromQuery(Name = "setindex")]
    public int? URLPlaylistSetIndex { get; set; }

    [Parameter]
    [SupplyParameterFromQuery(Name = "songindex")]
    public int? URLPlaylistSongIndex { get; set; }

    //Variables
    private bool validQuery = false;
    /// <summary>
    /// Empty means no song was resolved; Initialize resets it on every run so a stale ID never
    /// carries over.
    /// </summary>
    private string songID = string.Empty;
    private string playlistID = string.Empty;
    private bool playlistMode = false;
    /// <summary>
    /// Both indices are only meaningful while playlistMode is true.
    /// </summary>
    private int playlistSetIndex;
    private int playlistSongIndex;

    private SongDescriptor songDescriptor = new SongDescriptor();
    private Song song = new Song();
    private PlaylistDescriptor playlistDescriptor = new PlaylistDescriptor();
    private Playlist playlist = new Playlist();
    private AppSettings settings = new AppSettings();

    /// <summary>
    /// Settings are loaded only here, so setting changes survive parameter changes within the same
    /// component instance.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        Storage.InitializeStorage(localStore, sessionStore);
        //Load settings
        settings = await Storage.LoadSettings();
        //Fetch data
        await Initialize();
    }

    /// <summary>
    /// Navigating to this same page with new query values, as GoNextSong and GoPreviousSong do,
    /// reruns only this method, so Initialize must also run here to load the new entry.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await Initialize();
    }

    /// <summary>
    /// Any flag left false makes validQuery false, and the page relies on that flag to treat the
    /// query as invalid.
    /// </summary>
    private async Task Initialize()
    {
        //Load in query variables
        bool songDescriptorExists = false;
        bool songExists = false;
        bool playlistDescriptorExists = false;
        bool playlistExists = false;
        songID = string.Empty;
        playlistMode = false;

        Console.WriteLine("IN1");

        // A "song" value takes precedence, and playlist mode is entered only when playlist,
        // setindex and songindex are all present.
        if (URLSongID != null)
        {
            //Load from query
            songID = URLSongID;
        }
        else if (URLPlaylistID != null)
        {
            if (URLPlaylistSetIndex != null)
            {
                if(URLPlaylistSongIndex != null)
                {
                    //Load from query
                    playlistID = URLPlaylistID;
                    playlistSetIndex = (int)URLPlaylistSetIndex;
                    playlistSongIndex = (int)URLPlaylistSongIndex;
                    playlistMode = true;

                    //Check if plalist exists
                    //Get playlist descriptors
                    List<PlaylistDescriptor> playlistDescriptors = await Storage.LoadPlaylistDescriptors();
                    foreach (PlaylistDescriptor desc in playlistDescriptors)
                    {
                        if (desc.ID == playlistID)
                        {
                            playlistDescriptor = desc;
                            playlistDescriptorExists = true;
                            break;
                        }
                    }
                    if (playlistDescriptorExists == true && await Storage.PlaylistIsStored(playlistID))
                    {
                        playlistExists = true;
                        playlist = await Storage.LoadPlaylist(playlistID);
                        // ElementAtOrDefault yields null for an out-of-range set or song index, so
                        // a bad index leaves songID empty and the query invalid instead of
                        // throwing.
                        songID = playlist.PlaylistSets.ElementAtOrDefault(playlistSetIndex)?.ElementAtOrDefault(playlistSongIndex)?.SongID ?? string.Empty;
                    }
                }
            }
        }

        Console.WriteLine("IN2");

        if (!string.IsNullOrEmpty(songID))
        {
            //Check if song exists
            List<SongDescriptor> songDescriptors = await Storage.LoadSongDescriptors();
            Console.WriteLine("IN2.1");
            foreach (SongDescriptor desc in songDescriptors)
            {
                if (desc.ID == songID)
                {
                    songDescriptor = desc;
                    songDescriptorExists = true;
                    break;
                }
            }
            Console.WriteLine("IN2.2");
            bool songIsStored = await Storage.SongIsStored(songID);
            Console.WriteLine("IN2.3");
            // The song is loaded only when both its descriptor and its stored data exist.
            if (songDescriptorExists == true & songIsStored)
            {
                Console.WriteLine("IN2.4");
                song = await Storage.LoadSong(songID);
                Console.WriteLine("IN2.5");
                songExists = true;
            }
            Console.WriteLine("IN2.6");
        }

        Console.WriteLine("IN3");

        // In playlist mode the playlist descriptor and stored playlist must also exist, on top of
        // the song checks.
        validQuery = playlistMode ? (playlistDescriptorExists & playlistExists)&(songDescriptorExists & songExists) : songDescriptorExists & songExists;

        if (validQuery == true & playlistMode == true)
        {
            //Get key from playlist
            LyricsToken keyToken = new LyricsToken(playlist.PlaylistSets[playlistSetIndex][playlistSongIndex].Key);
            // Transposition is applied only when both the entry's key and the song's own key parse
            // as chords; otherwise the song keeps its stored transpose value.
            if (keyToken.Type == LyricsTokenType.CHORD & song.MusicKey.Type == LyricsTokenType.CHORD)
            {
                int capoValue;
                try
                {
                    // A capo text that is not a whole number falls back to 0.
                    capoValue = int.Parse(playlist.PlaylistSets[playlistSetIndex][playlistSongIndex].Capo);
                }
                catch (FormatException)
                {
                    capoValue = 0;
                }
                //Set the transposeValue so that the song will be displayed transposed
                song.TransposeValue = (keyToken.root - capoValue) - song.MusicKey.root;
            }
        }

        Console.WriteLine("IN4");
    }

    /// <summary>
    /// Every toggle is saved at once, so the choice carries over to later visits.
    /// </summary>
    private async Task EnableEditToggleChange()
    {
        settings.EnableEditing = !settings.EnableEditing;
        //Save change
        await Storage.SaveSettings(settings);
    }

    private async Task FontUp()
    {
        // No bound is applied, and 0 is the default size that FontReset restores.
        settings.FontValue = settings.FontValue+1;
        //Save change
        await Storage.SaveSettings(settings);
    }

    private async Task FontDown()
    {
        settings.FontValue = settings.FontValue - 1;
        //Save change
        await Storage.SaveSettings(settings);
    }

    private async Task FontReset()
    {
        settings.FontValue = 0;
        //Save change
        await Storage.SaveSettings(settings);
    }

    private void TransposeUp()
    {
        // Only the in-memory song changes, and the next Initialize reload replaces it unless
        // OnEditClick saves it first.
        song.TransposeValue = song.TransposeValue + 1;
    }

    private void TransposeDown()
    {
        song.TransposeValue = song.TransposeValue - 1;
    }

    private void TransposeReset()
    {
        song.TransposeValue = 0;
    }

    private async Task OnEditClick()
    {
        //Save progress
        await Storage.DeleteSong(songDescriptor.ID);
        // Replacing the stored song with the in-memory copy keeps the current transpose value, and
        // the current URI is passed along as "gobackto".
        await Storage.SaveSong(songDescriptor.ID, song);

        //Go to edit page
        var otherParameters = new Dictionary<string, object?>
        {
            { "song", songID},
            { "gobackto", navigationManager.Uri},
        };
        navigationManager.NavigateTo(navigationManager.GetUriWithQueryParameters("/editsong", otherParameters));
    }

    //Playlist functions
    private void GoBackToPlaylist()
    {
        //Load playlist
        var otherParameters = new Dictionary<string, object?>
        {
            { "playlist", playlistID},
        };
        navigationManager.NavigateTo(navigationManager.GetUriWithQueryParameters("/showplaylist", otherParameters));
    }

    /// <summary>
    /// From the last song of a set it moves to the first song of the next non-empty set. For
    /// example, with set sizes [2,0,3] at set 0 index 1, it goes to set 2 index 0. The loop expects
    /// a later non-empty set to exist, which NextSongExists reports.
    /// </summary>
    private void GoNextSong()
    {
        //Calculate what song to load
        int resSetIndex = playlistSetIndex;
        int resSongIndex = playlistSongIndex;

        //Check if it is not last song in the set
        if(playlistSongIndex == playlist.PlaylistSets[playlistSetIndex].Count - 1)
        {
            //Navigate to new setIndex
            resSetIndex++;
            resSongIndex = 0;

            //Check if set is non-empty
            while (playlist.PlaylistSets[resSetIndex].Count == 0) resSetIndex++;
        }
        else
        {
            //Nevigata to next song in set
            resSongIndex++;
        }

        var otherParameters = new Dictionary<string, object?>
        {
            { "playlist", playlistID},
            { "setindex", resSetIndex},
            { "songindex", resSongIndex},
        };
        navigationManager.NavigateTo(navigationManager.GetUriWithQueryParameters("/showsong", otherParameters));
    }

    /// <summary>
    /// From the first song of a set it moves to the last song of the previous non-empty set. For
    /// example, with set sizes [2,0,3] at set 2 index 0, it goes to set 0 index 1.
    /// </summary>
    private void GoPreviousSong()
    {
        //Calculate what song to load
        int resSetIndex = playlistSetIndex;
        int resSongIndex = playlistSongIndex;

        //Check if it is not first song in the set
        if(playlistSongIndex == 0)
        {
            resSetIndex--;

            //Check if set is non-empty
            while (playlist.PlaylistSets[resSetIndex].Count == 0) resSetIndex--;
            resSongIndex = playlist.PlaylistSets[resSetIndex].Count-1;
        }
        else
        {
            resSongIndex--;
        }

        var otherParameters = new Dictionary<string, object?>
        {
            { "playlist", playlistID},
            { "setindex", resSetIndex},
            { "songindex", resSongIndex},
        };
        navigationManager.NavigateTo(navigationManager.GetUriWithQueryParameters("/showsong", otherParameters));
    }

    /// <summary>
    /// Counts songs before the current one: the songs in earlier sets plus the current index. With
    /// sizes [2,0,3] at set 2 index 0 this gives 2.
    /// </summary>
    private bool PreviousSongExists()
    {
        int count = playlistSongIndex;
        for(int i = 0; i < playlistSetIndex; i++)
        {
            count += playlist.PlaylistSets[i].Count;
        }

        return count > 0;
    }

    /// <summary>
    /// Counts songs after the current one: the rest of the current set plus every later set. With
    /// sizes [2,0,3] at set 0 index 1 this gives 0 + 3 = 3.
    /// </summary>
    private bool NextSongExists()
    {
        int count = playlist.PlaylistSets[playlistSetIndex].Count - playlistSongIndex - 1;
        for(int i = playlist.PlaylistSets.Count - 1; i > playlistSetIndex; i--)
        {
            count += playlist.PlaylistSets[i].Count;
        }

        return count > 0;
    }

    /// <summary>
    /// 1-based position across all sets. With sizes [2,0,3] at set 2 index 1 this gives 1 + 1 + 2 +
    /// 0 = 4.
    /// </summary>
    private int GetSongOrderNumber()
    {
        int count = 1 + playlistSongIndex;

        for(int i = 0; i < playlistSetIndex; i++)
        {
            count += playlist.PlaylistSets[i].Count;
        }

        return count;
    }

    private async Task SaveSongAsPDF()
    {
        //Create the pdf of a single song
        PDFConverter converter = new PDFConverter();

        PDF? pdf;
        if (playlistMode == true)
        {
            // In playlist mode the entry's own key, capo and comment are passed for the PDF, and
            // outside it null is passed for all three.
            pdf = converter.GetFromSingleSong(
                songDescriptor, song,
                playlist.PlaylistSets[playlistSetIndex][playlistSongIndex].Key,
                playlist.PlaylistSets[playlistSetIndex][playlistSongIndex].Capo,
                playlist.PlaylistSets[playlistSetIndex][playlistSongIndex].Comment
            );
        }
        else
        {
            pdf = converter.GetFromSingleSong(songDescriptor, song, null, null, null);
        }

        //A song too long even for two columns gives no pdf
        if (pdf == null) return;

        //Save the pdf locally through javascript
        await JSRuntime.InvokeVoidAsync("SaveSingleSongAsPDF",songDescriptor.Title,pdf.GetPDFAsJSON());
    }
}
