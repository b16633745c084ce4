/*
 * Tests PDFConverter by deserializing GetPDFAsJSON output into records and checking page format,
 * orientation, text and rectangles. Single songs are checked for title, transposed coloured
 * chords, key and capo header, comment footer, two-column overflow and the null result for a song
 * too long to fit. Playlists are checked for layout and for ending at font size 1.
 */
using System.Text.Json;
using MusicUI.JSPDFWrapper;
using MusicUI.Model;

namespace MusicUI.Tests;

// What the page script SaveSingleSongAsPDF draws: PDFConverter's pages as PDF.GetPDFAsJSON writes them.
public class PdfTests
{
    /// <summary>
    /// The record property names must match the JSON keys exactly, because JsonSerializer is called
    /// with default options, which are case-sensitive.
    /// </summary>
    private record Text(float X, float Y, int FS, string S, string T, int[] C);
    private record Rect(float X, float Y, float W, float H, string S, int[] C);
    private record PageJson(string F, string O, List<Text> TC, List<Rect> RC);
    private record PdfJson(List<PageJson> Pages);

    /// <summary>
    /// Fails unless a PDF was made and it has exactly one page.
    /// </summary>
    private static PageJson SinglePage(PDF? pdf)
    {
        Assert.NotNull(pdf);
        return Assert.Single(JsonSerializer.Deserialize<PdfJson>(pdf!.GetPDFAsJSON())!.Pages);
    }

    /// <summary>
    /// This class does not derive from MusicUITestContext, so it keeps its own copy of MakeSong.
    /// </summary>
    private static Song MakeSong(string lyricsChords, string key)
    {
        Song song = new Song();
        song.GenerateTokensList(lyricsChords);
        song.UpdateKey(key);
        return song;
    }

    [Fact]
    public void SingleSongHasTitleColouredTransposedChordsKeyCapoHeaderAndCommentFooter()
    {
        // Key C with capo 2 gives A# as the key to play. A song in Am then moves up 1, so Am
        // becomes A#m and G becomes G#.
        var page = SinglePage(new PDFConverter().GetFromSingleSong(new SongDescriptor { Title = "Zebra" }, MakeSong("Am G\nSing", "Am"), "C", "2", "slow"));

        Assert.Equal(("a4", "p"), (page.F, page.O));
        Text title = page.TC.Single(t => t.T == "Zebra");
        Assert.Equal(("bold", 22), (title.S, title.FS));
        var chords = page.TC.Where(t => t.C.SequenceEqual(new[] { 205, 50, 39 })).ToList();
        Assert.Equal(new[] { "A#m", "G#" }, chords.Select(t => t.T));
        Assert.All(chords, c => Assert.Equal("bold", c.S));
        // The header is the only text above Y 20, and the footer comment is drawn below Y 277.
        Assert.Equal("C   (A# + Capo 2)", page.TC.Single(t => t.Y < 20).T);
        Text footer = page.TC.Single(t => t.T == "slow");
        Assert.Equal("italic", footer.S);
        Assert.True(footer.Y > 277);
        Assert.Contains(page.TC, t => t.T == "Sing" && t.S == "normal" && t.C.SequenceEqual(new[] { 0, 0, 0 }));
    }

    [Fact]
    public void SongWithoutPlaylistEntryKeepsItsTranspositionAndHasNoHeaderOrFooter()
    {
        Song song = MakeSong("Am", "Am");
        song.TransposeValue = -2;
        // Null key, capo and comment keep the song's own -2 shift, so Am becomes Gm. Only the
        // title and the chord are drawn.
        var page = SinglePage(new PDFConverter().GetFromSingleSong(new SongDescriptor { Title = "Zebra" }, song, null!, null!, null!));

        Assert.Equal(new[] { "Zebra", "Gm" }, page.TC.Select(t => t.T));
    }

    [Fact]
    public void LongSongSwitchesToTwoColumnsAndTooLongSongGivesNull()
    {
        // n lines joined by newline tokens. SkipLast drops the trailing newline.
        Song Lines(int n) => new Song
        {
            Tokens = Enumerable.Range(0, n).SelectMany(i => new[] { new LyricsToken { Value = "line " + i }, new LyricsToken("\n") }).SkipLast(1).ToList()
        };

        // 90 lines spill from the first column at X 15 into a second column at X 105. 200 lines do
        // not fit in two columns, so the result is null.
        var page = SinglePage(new PDFConverter().GetFromSingleSong(new SongDescriptor { Title = "Long" }, Lines(90), null!, null!, null!));

        Assert.Contains(page.TC, t => t.T == "line 0" && t.X == 15);
        Assert.Contains(page.TC, t => t.T == "line 89" && t.X == 105);
        Assert.Null(new PDFConverter().GetFromSingleSong(new SongDescriptor(), Lines(200), null!, null!, null!));
    }

    [Fact]
    public void PlaylistIsAnA3LandscapeTableWithAGreyBarPerSet()
    {
        var playlist = new Playlist
        {
            PlaylistSets = new()
            {
                new() { new PlaylistEntry { SongID = "a", Key = "C", Capo = "2", Comment = "slow" }, new PlaylistEntry { SongID = "b" } },
                new() { new PlaylistEntry { SongID = "a", Key = "D" } },
            }
        };
        var songs = new List<SongDescriptor> { new() { ID = "a", Title = "Alpha" }, new() { ID = "b", Title = "Beta" } };

        var page = SinglePage(new PDFConverter().GetFromPlaylist(playlist, new PlaylistDescriptor { Name = "Gig" }, songs));

        Assert.Equal(("a3", "l"), (page.F, page.O));
        // Numbering runs across sets, so the entry in Set 2 is 3. An entry without a key gets an
        // empty string. The playlist key text is written as "C   (A#+Capo2)", without the spaces
        // used in the song header.
        Assert.Equal(new[] { "Gig", "Set 1", "1", "Alpha", "C   (A#+Capo2)", "slow", "2", "Beta", "", "", "Set 2", "3", "Alpha", "D", "" },
                     page.TC.Select(t => t.T));
        Assert.Equal(2, page.RC.Count(r => r.C.SequenceEqual(new[] { 225, 225, 225 })));
        Assert.All(page.RC, r => Assert.Equal("F", r.S));
        Rect set2Bar = page.RC.Last();
        // The last rectangle is the bar for Set 2, and it starts at the same X as its label.
        Assert.Equal(page.TC.Single(t => t.T == "Set 2").X, set2Bar.X);
    }

    [Fact]
    public async Task PlaylistTooLongForTwoColumnsStopsAtTheSmallestFontSize()
    {
        // 700 entries in one set cannot fit even in two columns.
        var playlist = new Playlist { PlaylistSets = new() { Enumerable.Range(0, 700).Select(_ => new PlaylistEntry { SongID = "a" }).ToList() } };
        var songs = new List<SongDescriptor> { new() { ID = "a", Title = "Alpha" } };

        var making = Task.Run(() => new PDFConverter().GetFromPlaylist(playlist, new PlaylistDescriptor { Name = "Big" }, songs));

        // The 10-second limit turns a font-shrinking loop that never stops into a failure instead
        // of a hang.
        Assert.Same(making, await Task.WhenAny(making, Task.Delay(TimeSpan.FromSeconds(10))));
        // Skip(1) leaves out the title, so every entry text must end at size 1.
        Assert.All(SinglePage(await making).TC.Skip(1), t => Assert.Equal(1, t.FS));
    }
}
