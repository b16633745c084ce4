/*
 * Checks whole-library export and import on the index page, using the dictionary-backed Store from
 * MusicUITestContext. The round-trip test captures the bytes that Export all passes to
 * SaveBytesAsFile, replaces the store with different data, uploads those bytes and checks that the
 * original keys and values return. The other test uploads plain text and checks that nothing
 * changes.
 */
using System.Text;
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using MusicUI.Model;

namespace MusicUI.Tests;

public class ExportImportTests : MusicUITestContext
{
    /// <summary>
    /// Seeds song s1 titled Alpha, FontValue 3 and playlist p1 with one set holding s1 at capo 2.
    /// It then waits until the table shows Alpha, because the page loads its data asynchronously.
    /// </summary>
    private async Task<IRenderedComponent<MusicUI.Pages.Index>> RenderIndexWithStoredData()
    {
        await StoreSongs((new SongDescriptor { ID = "s1", Title = "Alpha" }, MakeSong("Am G", "Am")));
        await Storage.SaveSettings(new AppSettings { FontValue = 3 });
        await Storage.SavePlaylistDescriptors(new() { new PlaylistDescriptor { ID = "p1", Name = "Gig" } });
        await Storage.SavePlaylist("p1", new Playlist { PlaylistSets = new() { new() { new PlaylistEntry { SongID = "s1", Capo = "2" } } } });
        var index = Render<MusicUI.Pages.Index>();
        index.WaitForAssertion(() => Assert.Equal("Alpha", index.Find("tbody td a").TextContent));
        return index;
    }

    private static void Upload(IRenderedComponent<MusicUI.Pages.Index> index, byte[] content) =>
        index.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(content, "export.json"));

    [Fact]
    public async Task ExportThenImportBringsBackWhatWasStored()
    {
        var index = await RenderIndexWithStoredData();
        // A copy is needed because Store.Clear below would otherwise empty the snapshot too.
        var exported = new Dictionary<string, string>(Store);

        index.Find("button:contains('Export all')").Click();
        var invocation = Assert.Single(JSInterop.Invocations["SaveBytesAsFile"]);
        // The first argument is the file name and the second is the byte array, which is reused
        // below as the upload.
        Assert.EndsWith(".json", (string)invocation.Arguments[0]!);

        Store.Clear();
        // The different song s2 and playlist p2 make the test fail if the import adds to old data
        // instead of replacing it.
        await StoreSongs((new SongDescriptor { ID = "s2", Title = "Other" }, MakeSong("C", "C")));
        await Storage.SavePlaylist("p2", new Playlist());
        await Storage.SavePlaylistDescriptors(new() { new PlaylistDescriptor { ID = "p2" } });
        var changed = Render<MusicUI.Pages.Index>();
        changed.WaitForAssertion(() => Assert.Equal("Other", changed.Find("tbody td a").TextContent));
        Upload(changed, (byte[])invocation.Arguments[1]!);

        changed.WaitForAssertion(() => Assert.Equal("Alpha", changed.Find("tbody td a").TextContent));
        // The keys are compared without regard to order. Equal key sets show that the s2 and p2
        // entries were removed.
        Assert.Equal(exported.Keys.Order(), Store.Keys.Order());
        Assert.Equal(3, (await Storage.LoadSettings()).FontValue);
        Assert.Equal("2", (await Storage.LoadPlaylist("p1")).PlaylistSets[0][0].Capo);
        Assert.Equal("Am G", (await Storage.LoadSong("s1")).GetLyricsChords());
    }

    [Fact]
    public async Task FileThatIsNotAnExportChangesNothing()
    {
        var index = await RenderIndexWithStoredData();
        var before = new Dictionary<string, string>(Store);

        Upload(index, Encoding.UTF8.GetBytes("Am G\nnot an export"));

        Assert.Equal(before, Store);
        Assert.Equal("Alpha", index.Find("tbody td a").TextContent);
    }
}
