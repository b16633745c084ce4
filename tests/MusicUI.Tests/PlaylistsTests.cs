/*
 * Component tests for the playlist pages over the test store. They cover creating a playlist,
 * adding checked songs to a set, moving a song by typing its order number, deleting after
 * confirmation, search and duplication on the index, and PDF export. They also cover ShowSong
 * stepping through a playlist. Songs are seeded with StoreLetterSongs and playlists with
 * StorePlaylist, and results are read back with StoredSets.
 */
using Bunit;
using Bunit.Rendering;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using MusicUI.Model;
using MusicUI.Pages;
using Radzen.Blazor;

namespace MusicUI.Tests;

public class PlaylistsTests : MusicUITestContext
{
    private NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    /// <summary>
    /// Loads the existing descriptors before adding to them, so playlists stored earlier in the
    /// test stay listed. Each entry gets key C.
    /// </summary>
    private async Task StorePlaylist(string id, string name, params string[][] sets)
    {
        List<PlaylistDescriptor> descriptors = await Storage.LoadPlaylistDescriptors();
        descriptors.Add(new PlaylistDescriptor { ID = id, Name = name });
        await Storage.SavePlaylistDescriptors(descriptors);
        await Storage.SavePlaylist(id, new Playlist
        {
            PlaylistSets = sets.Select(set => set.Select(song => new PlaylistEntry { SongID = song, Key = "C" }).ToList()).ToList()
        });
    }

    /// <summary>
    /// Each song's title is its ID in upper case, for example "a" becomes "A", with lyrics "C G" in
    /// key C.
    /// </summary>
    private async Task StoreLetterSongs(params string[] ids) =>
        await StoreSongs(ids.Select(id => (new SongDescriptor { ID = id, Title = id.ToUpper() }, MakeSong("C G", "C"))).ToArray());

    /// <summary>
    /// Reduces each stored set to its song IDs, in order.
    /// </summary>
    private async Task<string[][]> StoredSets(string id) =>
        (await Storage.LoadPlaylist(id)).PlaylistSets.Select(set => set.Select(e => e.SongID).ToArray()).ToArray();

    // ShowPlaylist with the RadzenDialog that MainLayout gives every page.
    private IRenderedComponent<ContainerFragment> RenderShowPlaylist(string id, bool editMode = false)
    {
        // ShowPlaylist reads the playlist ID from the query string, so navigation must happen
        // before rendering.
        NavigateTo("/showplaylist?playlist=" + id);
        // A RadzenDialog is rendered next to the page so that dialogs the page opens appear in
        // this markup and can be clicked.
        var page = Render(b => { b.OpenComponent<RadzenDialog>(0); b.CloseComponent(); b.OpenComponent<ShowPlaylist>(1); b.CloseComponent(); });
        page.WaitForAssertion(() => Assert.StartsWith("Playlist: ", page.Find("h1").TextContent));
        if (editMode)
            page.Find("input[role=switch]").Change(true);
        return page;
    }

    [Fact]
    public async Task NewPlaylistIsStoredAndOpened()
    {
        NavigateTo("/newplaylist");
        var page = Render<NewPlaylist>();
        page.Find("#name").Change("Wedding");
        page.Find("#date").Change("2026-06-01");
        page.Find("#comment").Change("outdoor");
        page.Find("button:contains('Create')").Click();

        PlaylistDescriptor descriptor = Assert.Single(await Storage.LoadPlaylistDescriptors());
        Assert.Equal(("Wedding", "2026-06-01", "outdoor"), (descriptor.Name, descriptor.Date, descriptor.Comment));
        // The new playlist's ID is its creation ticks as a string.
        Assert.Equal(descriptor.ID, descriptor.DateTicks.ToString());
        Assert.Empty((await Storage.LoadPlaylist(descriptor.ID)).PlaylistSets);
        Assert.True(await Storage.PlaylistIsStored(descriptor.ID));
        Assert.EndsWith("/showplaylist?playlist=" + descriptor.ID, Navigation.Uri);
    }

    [Fact]
    public async Task AddSetThenAddCheckedSongsWithTheirKeys()
    {
        await StoreSongs((new SongDescriptor { ID = "a", Title = "A" }, MakeSong("Em D", "Em")),
                         (new SongDescriptor { ID = "b", Title = "B" }, MakeSong("F", "F")));
        await StorePlaylist("p", "Gig");
        var page = RenderShowPlaylist("p");

        page.Find("button:contains('Add new set')").Click();
        page.Find("button:contains('Add song to set 1')").Click();
        // Waits until the song dialog lists one checkbox per stored song.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".rz-dialog tbody input[type=checkbox]").Count));
        page.FindAll(".rz-dialog tbody input[type=checkbox]")[1].Change(true);
        page.Find("button:contains('Add selected songs')").Click();

        Playlist stored = await Storage.LoadPlaylist("p");
        PlaylistEntry entry = Assert.Single(Assert.Single(stored.PlaylistSets));
        // The added entry takes the song's own key, F, as its playlist key.
        Assert.Equal(("b", "F"), (entry.SongID, entry.Key));
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".rz-dialog")));
        Assert.Equal("B", page.Find("tbody td a").TextContent);
    }

    /// <summary>
    /// The sets start as [a,b] and [c,d], and the first order input belongs to a at position 1. 4
    /// moves a to the end, giving [b] and [c,d,a]. 3 puts a between c and d. 99 goes to the end
    /// like 4. -5 and "x" change nothing.
    /// </summary>
    [Theory]
    [InlineData("4", true, new[] { "b" }, new[] { "c", "d", "a" })]
    [InlineData("2", true, new[] { "b", "a" }, new[] { "c", "d" })]
    [InlineData("3", false, new[] { "b" }, new[] { "c", "a", "d" })]
    [InlineData("99", false, new[] { "b" }, new[] { "c", "d", "a" })]
    [InlineData("-5", true, new[] { "a", "b" }, new[] { "c", "d" })]
    [InlineData("x", true, new[] { "a", "b" }, new[] { "c", "d" })]
    public async Task TypedOrderNumberMovesTheFirstSong(string typed, bool pressEnter, string[] set1, string[] set2)
    {
        await StoreLetterSongs("a", "b", "c", "d");
        await StorePlaylist("p", "Gig", new[] { "a", "b" }, new[] { "c", "d" });
        var page = RenderShowPlaylist("p", editMode: true);

        var order = page.Find("input[aria-label=OrderIndex]");
        // Input alone changes only the field. The move is committed by pressing Enter or by
        // leaving the field.
        order.Input(typed);
        if (pressEnter)
            page.Find("input[aria-label=OrderIndex]").KeyUp(new KeyboardEventArgs { Code = "Enter" });
        else
            page.Find("input[aria-label=OrderIndex]").Blur();

        Assert.Equal(new[] { set1, set2 }, await StoredSets("p"));
        // The numbers are rewritten as 1 to 4 whatever was typed.
        Assert.Equal(new[] { "1", "2", "3", "4" }, page.FindAll("input[aria-label=OrderIndex]").Select(i => i.GetAttribute("value")));
    }

    [Fact]
    public async Task DeleteSongAfterConfirm()
    {
        await StoreLetterSongs("a", "b");
        await StorePlaylist("p", "Gig", new[] { "a", "b" });
        var page = RenderShowPlaylist("p", editMode: true);

        // The first row's button opens a confirmation dialog. The entry is removed only after
        // Delete is clicked there.
        page.FindAll("tbody button")[0].Click();
        page.WaitForAssertion(() => page.Find(".rz-dialog button:contains('Delete')"));
        page.Find(".rz-dialog button:contains('Delete')").Click();

        Assert.Equal(new[] { new[] { "b" } }, await StoredSets("p"));
        // B has moved up to the first row, and the third column holds its title.
        Assert.Equal("B", page.Find("tbody tr td:nth-child(3)").TextContent);
    }

    [Fact]
    public async Task PlaylistIndexDuplicatesAndSearches()
    {
        await StoreLetterSongs("a");
        await StorePlaylist("p1", "Wedding", new[] { "a" });
        await StorePlaylist("p2", "Party", new[] { "a", "a" });
        var page = Render<PlaylistIndex>();
        string[] Names() => page.FindAll("tbody tr td:first-child").Select(td => td.TextContent).ToArray();
        // Playlists appear in stored order, not sorted by name.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Wedding", "Party" }, Names()));

        // "wed" matches Wedding, so the search ignores case.
        page.Find("#search").Input("wed");
        Assert.Equal(new[] { "Wedding" }, Names());

        page.Find("input[role=switch]").Change(true);
        page.FindAll("button:contains('Duplicate')")[1].Click();

        List<PlaylistDescriptor> descriptors = await Storage.LoadPlaylistDescriptors();
        Assert.Equal(new[] { "Wedding", "Party", "Party - Copy" }, descriptors.Select(d => d.Name));
        // The copy is appended with " - Copy" added to the name and the same sets as the original.
        Assert.Equal(new[] { new[] { "a", "a" } }, await StoredSets(descriptors[2].ID));
    }

    [Fact]
    public async Task ShowSongOfAnEntryPastTheStoredPlaylistIsNotFound()
    {
        await StoreLetterSongs("a");
        await StorePlaylist("p", "Gig", new[] { "a" });
        // Song index 1 is past the only entry in set 0.
        NavigateTo("/showsong?playlist=p&setindex=0&songindex=1");

        var page = Render<ShowSong>();

        page.WaitForAssertion(() => Assert.Equal("Page not found", page.Find("h1").TextContent));
        Assert.Empty(page.FindAll("b"));
    }

    [Fact]
    public async Task PdfOfASongTooLongForTwoColumnsSavesNothingAndThePagesGoOn()
    {
        // 64 lines of 40 characters, wider than a column: PDFConverter gives null
        var song = new Song { Tokens = Enumerable.Range(0, 64).SelectMany(i => new[] { new LyricsToken { Value = new string('a', 40) }, new LyricsToken("\n") }).ToList() };
        // Storing the song inside a playlist makes both the song page and the playlist page try to
        // make its PDF.
        await StoreSongs((new SongDescriptor { ID = "a", Title = "Long" }, song));
        await StorePlaylist("p", "Gig", new[] { "a" });
        NavigateTo("/showsong?playlist=p&setindex=0&songindex=0");
        var showSong = Render<ShowSong>();
        showSong.WaitForAssertion(() => Assert.Equal("Long", showSong.Find("h1").TextContent));

        showSong.Find("button:contains('Save as PDF')").Click();
        var showPlaylist = RenderShowPlaylist("p");
        showPlaylist.Find("button:contains('Export PDF')").Click();
        showPlaylist.Find("button:contains('Save lyrics as PDF')").Click();

        // Neither song-PDF button produced a call, though both pages ran, because the converter
        // returned null.
        Assert.Empty(JSInterop.Invocations["SaveSingleSongAsPDF"]);
        // The dialog closes even when nothing was saved, so the page can be used again.
        showPlaylist.WaitForAssertion(() => Assert.Empty(showPlaylist.FindAll(".rz-dialog")));
        showPlaylist.Find("button:contains('Export PDF')").Click();
        showPlaylist.Find("button:contains('Save playlist as PDF')").Click();
        // Saving the playlist table still makes a PDF, recorded under the same SaveSingleSongAsPDF
        // script name.
        Assert.Single(JSInterop.Invocations["SaveSingleSongAsPDF"]);
    }

    [Fact]
    public async Task ShowSongInPlaylistModeTransposesToKeyLessCapoAndSkipsEmptySets()
    {
        // Set 1 holds a at key Cm with capo 1, set 2 is empty, and set 3 holds b at key D.
        await StoreSongs((new SongDescriptor { ID = "a", Title = "A" }, MakeSong("Am G", "Am")),
                         (new SongDescriptor { ID = "b", Title = "B" }, MakeSong("C", "C")));
        await Storage.SavePlaylistDescriptors(new() { new PlaylistDescriptor { ID = "p", Name = "Gig" } });
        await Storage.SavePlaylist("p", new Playlist
        {
            PlaylistSets = new()
            {
                new() { new PlaylistEntry { SongID = "a", Key = "Cm", Capo = "1" } },
                new(),
                new() { new PlaylistEntry { SongID = "b", Key = "D" } },
            }
        });
        NavigateTo("/showsong?playlist=p&setindex=0&songindex=0");
        var page = Render<ShowSong>();

        // Cm with capo 1 means playing in Bm, so the Am song moves up 2 and Am G becomes Bm A.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Bm", "A" }, page.FindAll("b[style]").Select(b => b.TextContent)));
        Assert.Contains("Capo 1", page.Markup);
        // The empty set is not counted, so there are 2 songs.
        Assert.Contains("Song 1 of 2", page.Markup);
        Assert.True(page.Find("button:contains('Previous')").HasAttribute("disabled"));

        page.Find("button:contains('Next')").Click();
        // Next skips the empty set at index 1 and goes straight to set index 2.
        Assert.EndsWith("/showsong?playlist=p&setindex=2&songindex=0", Navigation.Uri);
        page.WaitForAssertion(() => Assert.Equal(new[] { "D" }, page.FindAll("b[style]").Select(b => b.TextContent)));
        Assert.Contains("Song 2 of 2", page.Markup);
        Assert.True(page.Find("button:contains('Next')").HasAttribute("disabled"));
    }
}
