/*
 * Render tests for the Index and ShowSong pages over songs seeded in the test store. They check
 * table order and links, chord colouring, and the not-found page for an unknown ID.
 */
using Bunit;
using MusicUI.Model;
using MusicUI.Pages;

namespace MusicUI.Tests;

public class SongPagesTests : MusicUITestContext
{
    [Fact]
    public async Task IndexListsStoredSongs()
    {
        await StoreSongs((new SongDescriptor { ID = "1", Title = "Zebra", Authors = "Ann" }, MakeSong("C", "C")),
                         (new SongDescriptor { ID = "2", Title = "Apple", Authors = "Bob" }, MakeSong("G", "G")));

        var index = Render<MusicUI.Pages.Index>();

        // Apple comes first although it was stored second, so the table sorts by title.
        index.WaitForAssertion(() => Assert.Equal(new[] { "Apple", "Zebra" },
            index.FindAll("tbody tr td a").Select(a => a.TextContent)));
        // The first link points to ID 2, the ID of Apple.
        Assert.Contains("/showsong?song=2", index.Find("tbody tr td a").GetAttribute("href"));
    }

    [Fact]
    public async Task ShowSongShowsChordsInRed()
    {
        await StoreSongs((new SongDescriptor { ID = "1", Title = "Zebra" }, MakeSong("Am  G\nSing along", "Am")));
        NavigateTo("/showsong?song=1");

        var page = Render<ShowSong>();

        // Only chords are drawn as bold with this colour. The text line is plain.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Am", "G" }, page.FindAll("b[style='color:#cd3227']").Select(b => b.TextContent)));
        Assert.Contains("Sing along", page.Markup);
        Assert.Equal("Zebra", page.Find("h1").TextContent);
    }

    [Fact]
    public async Task ShowSongOfUnknownIdIsNotFound()
    {
        await StoreSongs((new SongDescriptor { ID = "1", Title = "Zebra" }, MakeSong("Am", "Am")));
        NavigateTo("/showsong?song=2");

        var page = Render<ShowSong>();

        // An ID with no descriptor gives the not-found heading and draws no chords.
        page.WaitForAssertion(() => Assert.Equal("Page not found", page.Find("h1").TextContent));
        Assert.Empty(page.FindAll("b"));
    }
}
