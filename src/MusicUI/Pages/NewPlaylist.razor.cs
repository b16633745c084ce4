/*
 * Creates an empty playlist: Create gives the descriptor a tick-based ID, appends it to the stored
 * descriptor list, stores an empty Playlist under that ID and opens /showplaylist for it.
 */
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using MusicUI.Model;

namespace MusicUI.Pages;

public partial class NewPlaylist
{
    [Inject]
    private ISessionStorageService sessionStore { get; set; } = default!;

    [Inject]
    private ILocalStorageService localStore { get; set; } = default!;

    [Inject]
    private NavigationManager navigationManager { get; set; } = default!;

    private PlaylistDescriptor playlistDescriptor = new PlaylistDescriptor();

    protected override void OnInitialized()
    {
        // Storage is given both stores here, before Create can use it.
        Storage.InitializeStorage(localStore, sessionStore);
    }

    private async Task Create()
    {
        DateTime now = DateTime.Now;
        playlistDescriptor.ID = now.Ticks.ToString();
        playlistDescriptor.DateTicks = now.Ticks;

        // The list is loaded when Create runs, not at initialization, and it is saved before the
        // playlist itself.
        List<PlaylistDescriptor> playlistDescriptors = await Storage.LoadPlaylistDescriptors();
        playlistDescriptors.Add(playlistDescriptor);
        await Storage.SavePlaylistDescriptors(playlistDescriptors);
        await Storage.SavePlaylist(playlistDescriptor.ID, new Playlist());

        navigationManager.NavigateTo(navigationManager.GetUriWithQueryParameters("/showplaylist", new Dictionary<string, object?> { { "playlist", playlistDescriptor.ID } }));
    }
}
