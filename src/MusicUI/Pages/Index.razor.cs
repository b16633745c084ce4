/*
 * Lets the song index page export the whole library to one file and import it back, using the
 * static Storage helper for every read and write. OnInitialized hands Storage the injected local
 * and session storage services, so it must run before any export or import. ExportAll gathers the
 * settings, both descriptor lists and every stored song and playlist into one ExportImportAll
 * object, turns it into UTF-8 bytes and passes them to the browser script SaveBytesAsFile.
 * ImportAll parses an uploaded file into that same object and, only if parsing succeeds, deletes
 * everything stored, writes the imported data and refreshes songTable.
 */
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using MusicUI.Model;
using MusicUI.Shared;

namespace MusicUI.Pages;

public partial class Index
{
    [Inject]
    private ISessionStorageService sessionStore { get; set; } = default!;

    [Inject]
    private ILocalStorageService localStore { get; set; } = default!;

    [Inject]
    private NavigationManager navigationManager { get; set; } = default!;

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = default!;

    /// <summary>
    /// ImportAll calls Refesh on this table after writing, so the listed songs match the imported
    /// data without reloading the page.
    /// </summary>
    private SongTable songTable = default!;

    protected override void OnInitialized()
    {
        // Storage is static. The test context resets its private storageInitialized flag before
        // calling this, which shows Storage keeps the services from the first call.
        Storage.InitializeStorage(localStore, sessionStore);
    }

    private async Task ExportAll()
    {
        ExportImportAll all = new ExportImportAll();
        all.AppSettings = await Storage.LoadSettings();
        all.SongDescriptors = await Storage.LoadSongDescriptors();
        foreach (SongDescriptor songDescriptor in all.SongDescriptors)
        {
            // A descriptor whose song content is not stored gets no entry in Songs, so the export
            // can hold fewer songs than descriptors.
            if (await Storage.SongIsStored(songDescriptor.ID))
            {
                all.Songs[songDescriptor.ID] = await Storage.LoadSong(songDescriptor.ID);
            }
        }
        all.PlaylistDescriptors = await Storage.LoadPlaylistDescriptors();
        foreach (PlaylistDescriptor playlistDescriptor in all.PlaylistDescriptors)
        {
            if (await Storage.PlaylistIsStored(playlistDescriptor.ID))
            {
                all.Playlists[playlistDescriptor.ID] = await Storage.LoadPlaylist(playlistDescriptor.ID);
            }
        }

        //Let the browser download the export
        await JSRuntime.InvokeVoidAsync("SaveBytesAsFile", "MusicUI export.json", ExportImport.ConvertAllToUTF8Bytes(all));
    }

    /// <summary>
    /// Reads the whole upload into memory. The file's own size is passed as the read limit, so
    /// files larger than OpenReadStream's default limit are still read.
    /// </summary>
    private async Task ImportAll(InputFileChangeEventArgs args)
    {
        using MemoryStream stream = new MemoryStream();
        using Stream fileStream = args.File.OpenReadStream(args.File.Size);
        await fileStream.CopyToAsync(stream);
        ExportImportAll? all = ExportImport.ConvertUTF8BytesToAll(stream.ToArray());
        if (all == null)
        {
            // Returning here, before any delete, means a file that is not an export leaves storage
            // as it was, as FileThatIsNotAnExportChangesNothing checks.
            return;
        }

        //Remove what is stored now
        foreach (SongDescriptor songDescriptor in await Storage.LoadSongDescriptors())
        {
            // Songs and playlists are deleted through the current descriptor lists, so those lists
            // are deleted only afterwards, at the end of this block.
            await Storage.DeleteSong(songDescriptor.ID);
        }
        foreach (PlaylistDescriptor playlistDescriptor in await Storage.LoadPlaylistDescriptors())
        {
            await Storage.DeletePlaylist(playlistDescriptor.ID);
        }
        await Storage.DeleteSettings();
        await Storage.DeleteSongDescriptors();
        await Storage.DeletePlaylistDescriptors();

        //Save the imported data
        await Storage.SaveSettings(all.AppSettings);
        // Each song is then saved under its dictionary key, which ExportAll set to the descriptor
        // ID.
        await Storage.SaveSongDescriptors(all.SongDescriptors);
        foreach (var (songID, song) in all.Songs)
        {
            await Storage.SaveSong(songID, song);
        }
        await Storage.SavePlaylistDescriptors(all.PlaylistDescriptors);
        foreach (var (playlistID, playlist) in all.Playlists)
        {
            await Storage.SavePlaylist(playlistID, playlist);
        }

        // Without this refresh, the table would keep showing the songs that were stored before the
        // import.
        await songTable.Refesh();
    }
}
