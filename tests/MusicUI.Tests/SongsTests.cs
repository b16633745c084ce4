/*
 * Component tests for song viewing and editing. They cover transpose buttons on ShowSong and
 * editing a transposed song, which saves the moved chords with no leftover shift and re-parses the
 * text. They also cover adding a new song whose key comes from its first chord, and the index
 * table's column and row-count dropdowns.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MusicUI.Model;
using MusicUI.Pages;

namespace MusicUI.Tests;

public class SongsTests : MusicUITestContext
{
    private NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    /// <summary>
    /// Waits for the first chord to render, then enables editing, which the transpose and Edit
    /// buttons need.
    /// </summary>
    private IRenderedComponent<ShowSong> RenderEditableShowSong()
    {
        NavigateTo("/showsong?song=1");
        var page = Render<ShowSong>();
        page.WaitForAssertion(() => page.Find("b"));
        page.Find("button:contains('Enable editing')").Click();
        return page;
    }

    /// <summary>
    /// Takes the second button with this exact label, so a first button with the same label is
    /// passed over.
    /// </summary>
    private static void ClickTranspose(IRenderedComponent<ShowSong> page, string button) =>
        page.FindAll("button").Where(b => b.TextContent == button).ElementAt(1).Click();

    [Fact]
    public async Task TransposeButtonsMoveTheChords()
    {
        await StoreSongs((new SongDescriptor { ID = "1", Title = "Zebra" }, MakeSong("Am G", "Am")));
        var page = RenderEditableShowSong();
        string[] Chords() => page.FindAll("b").Select(b => b.TextContent).ToArray();

        ClickTranspose(page, "-1");
        Assert.Equal(new[] { "G#m", "F#" }, Chords());
        // 0 resets to the stored chords. +1 then counts from the stored chords, not from the -1
        // state.
        ClickTranspose(page, "0");
        Assert.Equal(new[] { "Am", "G" }, Chords());
        ClickTranspose(page, "+1");
        Assert.Equal(new[] { "A#m", "G#" }, Chords());
    }

    [Fact]
    public async Task EditFromTransposedSongSavesTransposedChordsAndReparsesText()
    {
        await StoreSongs((new SongDescriptor { ID = "1", Title = "Zebra", Keywords = new() { "rock", "live" } }, MakeSong("Am G\nSing", "Am")));
        var show = RenderEditableShowSong();
        ClickTranspose(show, "+1");
        // Two clicks move Am G up 2, to Bm A.
        ClickTranspose(show, "+1");
        show.FindAll("button").Single(b => b.TextContent == "Edit").Click();
        show.WaitForAssertion(() => Assert.Contains("/editsong?song=1&gobackto=", Navigation.Uri));
        string showSongUri = "http://localhost/showsong?song=1";

        var edit = Render<EditSong>();

        // The editor receives the chords as shown, Bm A, the key Bm, and the keywords joined by a
        // space.
        edit.WaitForAssertion(() => Assert.Equal("Bm A\nSing", edit.Find("#lyrics").GetAttribute("value")));
        Assert.Equal("Bm", edit.Find("#key").GetAttribute("value"));
        Assert.Equal("rock live", edit.Find("#keywords").GetAttribute("value"));
        edit.Find("#title").Change("Zebra 2");
        edit.Find("#lyrics").Change("Bm  E\nSing on");
        edit.Find("button:contains('Save')").Click();

        // Save navigates back to the address given in gobackto.
        edit.WaitForAssertion(() => Assert.Equal(showSongUri, Navigation.Uri));
        Song saved = await Storage.LoadSong("1");
        // The shift is written into the chords themselves, so the stored transpose value is 0.
        Assert.Equal(0, saved.TransposeValue);
        Assert.Equal("Bm", saved.MusicKey.Value);
        Assert.Equal(new[] { LyricsTokenType.CHORD, LyricsTokenType.WHITESPACE, LyricsTokenType.CHORD, LyricsTokenType.NEWLINE, LyricsTokenType.TEXT },
                     saved.Tokens.Select(t => t.Type));
        // E is 7 semitones above A, which is root 0.
        Assert.Equal(7, saved.Tokens[2].root);
        SongDescriptor descriptor = Assert.Single(await Storage.LoadSongDescriptors());
        Assert.Equal("Zebra 2", descriptor.Title);
        Assert.NotEqual(0, descriptor.DateModifiedTicks);
    }

    [Fact]
    public async Task NewSongIsAppendedWithKeyFromFirstChord()
    {
        await StoreSongs((new SongDescriptor { ID = "1", Title = "Zebra" }, MakeSong("Am", "Am")));
        // Without a song parameter, the editor makes a new song instead of editing one.
        NavigateTo("/editsong");
        var edit = Render<EditSong>();

        edit.Find("#title").Change("Fresh");
        // Spaces at the ends and doubled spaces are dropped, giving two keywords.
        edit.Find("#keywords").Change(" new  song ");
        // With key "none", the key comes from the first chord. The first line is text, so D/F#
        // gives D.
        edit.Find("#key").Change("none");
        edit.Find("#lyrics").Change("Words first\nD/F# G");
        edit.Find("button:contains('Save')").Click();

        List<SongDescriptor> descriptors = await Storage.LoadSongDescriptors();
        Assert.Equal(2, descriptors.Count);
        // The new song is appended after the existing descriptor.
        SongDescriptor added = descriptors[1];
        Assert.Equal("Fresh", added.Title);
        Assert.Equal(new[] { "new", "song" }, added.Keywords);
        Assert.NotEqual("", added.DateAdded);
        // The new song's ID is its creation ticks as a string.
        Assert.Equal(added.ID, added.DateAddedTicks.ToString());
        Assert.Equal("D", (await Storage.LoadSong(added.ID)).MusicKey.Value);
        Assert.EndsWith("/showsong?song=" + added.ID, Navigation.Uri);
    }

    [Fact]
    public async Task ColumnsDropdownPicksShownColumnsAndNoneKeepsTitle()
    {
        await StoreSongs((new SongDescriptor { ID = "1", Title = "Zebra", Authors = "Ann" }, MakeSong("Am", "Am")));
        var index = Render<MusicUI.Pages.Index>();
        string[] Headers() => index.FindAll("thead th").Select(t => t.TextContent.Trim()).ToArray();
        // By default every printable column is shown.
        index.WaitForAssertion(() => Assert.Equal(SongDescriptor.GetAvailablePrintableEntries(), Headers()));

        // Clicking Authors in the columns popup hides both the header and its values.
        index.Find("#popup-columns li[aria-label='Authors']").Click();
        Assert.DoesNotContain("Authors", Headers());
        Assert.DoesNotContain("Ann", index.Find("tbody").TextContent);

        index.Find("#columns .rz-dropdown-clear-icon").Click();
        Assert.Equal(new[] { "Title" }, Headers());
        // Clearing the selection still keeps Title, and the choice is saved to settings.
        Assert.Equal(new[] { "Title" }, (await Storage.LoadSettings()).IndexSongsTableHeader);
    }

    [Fact]
    public async Task ShowDropdownCapsTheRows()
    {
        await StoreSongs(Enumerable.Range(0, 25).Select(i => (new SongDescriptor { ID = i.ToString(), Title = "Song " + i }, new Song())).ToArray());
        var index = Render<MusicUI.Pages.Index>();
        // With 25 songs, the default shows 20 rows.
        index.WaitForAssertion(() => Assert.Equal(20, index.FindAll("tbody tr").Count));

        index.Find("#popup-show li[aria-label='10 per page']").Click();
        Assert.Equal(10, index.FindAll("tbody tr").Count);
        index.Find("#popup-show li[aria-label='All per page']").Click();
        Assert.Equal(25, index.FindAll("tbody tr").Count);
    }
}
