/*
 * Kinds of token that lyrics with chords are split into.
 */
namespace MusicUI.Model;
public enum LyricsTokenType
{
    TEXT,
    CHORD,
    NEWLINE,
    WHITESPACE,
    TAG
}
