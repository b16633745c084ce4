/*
 * Unit tests for the lyrics model: how LyricsToken classifies a string and transposes chords, and
 * how Song tokenizes lyrics, writes them back and deep-copies itself. The assertions show a
 * 12-step semitone scale with A as root 0 and sharps as the default spelling.
 */
using MusicUI.Model;

namespace MusicUI.Tests;

public class LyricsTokenTests
{
    [Fact]
    public void ParsesChordWithSuffixAndBass()
    {
        // With A as 0, G is 10. Moving up 1 gives A to A# and G to G#, and the suffix and slash
        // are kept.
        var token = new LyricsToken("Am7/G");
        Assert.Equal(LyricsTokenType.CHORD, token.Type);
        Assert.Equal(0, token.root);
        Assert.Equal("m7", token.suffix);
        Assert.Equal("/", token.slash);
        Assert.Equal(10, token.bass);
        Assert.Equal("A#m7/G#", token.getValue(1));
    }

    [Fact]
    public void TranspositionWrapsAroundAndWritesSharps()
    {
        // G up 2 wraps past the end of the scale to A, and A down 1 wraps to G#. Bb at shift 0
        // comes out as A#, so flats are rewritten even without transposing. Passing true asks for
        // a flat, giving Bb.
        Assert.Equal("A", new LyricsToken("G").getValue(2));
        Assert.Equal("G#", new LyricsToken("A").getValue(-1));
        Assert.Equal("A#", new LyricsToken("Bb").getValue(0));
        Assert.Equal("Bb", new LyricsToken("A").getValue(1, true));
    }

    [Theory]
    [InlineData("Hello", LyricsTokenType.TEXT)]
    [InlineData("   ", LyricsTokenType.WHITESPACE)]
    [InlineData("x2", LyricsTokenType.TAG)]
    [InlineData("\n", LyricsTokenType.NEWLINE)]
    [InlineData("H7", LyricsTokenType.TEXT)]
    public void ClassifiesWhatIsNotAChord(string value, LyricsTokenType type)
    {
        var token = new LyricsToken(value);
        Assert.Equal(type, token.Type);
        // Tokens that are not chords return their value unchanged at any shift.
        Assert.Equal(value, token.getValue(3));
    }
}

public class SongTests
{
    [Fact]
    public void ChordLineBecomesChordsAndWhitespaceWordLineStaysText()
    {
        var song = new Song();
        song.GenerateTokensList("Am  C/E\nHello Am world\n(x2)");

        // The second line holds a word, so the whole line becomes one TEXT token and its Am is not
        // a chord. "(x2)" gives three TAG tokens, for nine tokens in all.
        Assert.Equal(new[] { LyricsTokenType.CHORD, LyricsTokenType.WHITESPACE, LyricsTokenType.CHORD, LyricsTokenType.NEWLINE,
                             LyricsTokenType.TEXT, LyricsTokenType.NEWLINE,
                             LyricsTokenType.TAG, LyricsTokenType.TAG, LyricsTokenType.TAG },
                     song.Tokens.Select(t => t.Type));
        Assert.Equal("Hello Am world", song.Tokens[4].Value);
        // The double space is kept, so writing the tokens back gives the exact input.
        Assert.Equal("Am  C/E\nHello Am world\n(x2)", song.GetLyricsChords());
    }

    [Fact]
    public void DeepCopyTransposedOrRegeneratedLeavesTheOriginal()
    {
        var song = new Song();
        song.GenerateTokensList("Am G");
        song.UpdateKey("Am");
        Song copy = song.DeepCopy();
        copy.TransposeValue = 2;
        copy.Update();
        // Shifting Am G by 2 gives Bm A in the copy only.
        Assert.Equal("Bm A", copy.GetLyricsChords());
        copy.GenerateTokensList("C");
        Assert.Equal(("Am G", "Am"), (song.GetLyricsChords(), song.MusicKey.Value));

        // DeepCopy on Song_v2 returns a Song, and transposing that copy must leave the v2 tokens
        // and key untouched.
        var songV2 = new Song_v2 { Tokens = { new LyricsToken("Am") }, MusicKey = new LyricsToken("Am") };
        Song copyV2 = songV2.DeepCopy();
        copyV2.TransposeValue = 2;
        copyV2.Update();
        Assert.Equal(("Am", "Am"), (songV2.Tokens[0].Value, songV2.MusicKey.Value));
    }
}
