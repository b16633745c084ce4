/*
 * Holds a song as a flat token list with a pending transpose offset and a key. GenerateTokensList
 * turns text into tokens with a newline token between lines, and GetLyricsChords joins token
 * values back into text. Update applies the offset to the chords and key, then clears it.
 */
using System.Text.Json;
using System.Text.RegularExpressions;

namespace MusicUI.Model;
public class Song
{
    public List<LyricsToken> Tokens { get; set; } = new List<LyricsToken>();
    public int TransposeValue { get; set; }
    public LyricsToken MusicKey { get; set; } = new LyricsToken("-");

    public Song DeepCopy()
    {
        // A JSON round trip builds new token objects, so the copy shares none with this song.
        return new Song { Tokens = JsonSerializer.Deserialize<List<LyricsToken>>(JsonSerializer.Serialize(Tokens))!, TransposeValue = TransposeValue, MusicKey = JsonSerializer.Deserialize<LyricsToken>(JsonSerializer.Serialize(MusicKey))! };
    }

    public string GetLyricsChords()
    {
        string ret = "";

        // Before each newline token, trailing spaces are trimmed from the text so far; the final
        // token skips this.
        foreach (LyricsToken token in Tokens.SkipLast(1))
        {
            if (token.Type == LyricsTokenType.NEWLINE)
                ret = ret.TrimEnd(' ');

            ret += token.Value;
        }

        //The last token is appended without trimming.
        if (Tokens.Count > 0)
            ret += Tokens.Last().Value;

        return ret;
    }

    public void GenerateTokensList(string LyricsChords)
    {
        Tokens.Clear();
        foreach (string line in LyricsChords.Split('\n'))
        {
            //Split into tokens
            var split_result = line.Split(' ');

            //Go through token and check if there are other characters
            List<LyricsToken> ParsedTokens = new List<LyricsToken>();
            bool okay = true;
            string tmp = "";
            foreach (var token in split_result)
            {
                // Example: "C  G" splits into "C", "", "G"; the empty piece grows tmp to two
                // spaces, emitted before G. Trailing spaces are never emitted.
                if (token == "")
                {
                    tmp = tmp + " ";
                    continue;
                }

                if (tmp.Length > 0)
                {
                    ParsedTokens.Add(new LyricsToken(tmp));
                }
                tmp = " ";

                //split off brackets, dashes and bars
                var sub_result = Regex.Split(token, @"([()-])|(\|)");
                // Captured delimiters stay as separate pieces; empty pieces are skipped.
                foreach (string subToken in sub_result)
                {
                    if (subToken.Length > 0)
                    {
                        ParsedTokens.Add(new LyricsToken(subToken));
                        if (ParsedTokens.Last().Type == LyricsTokenType.TEXT)
                            okay = false;
                    }
                }
            }

            // If any piece is TEXT, the whole raw line becomes a single TEXT token instead of its
            // parsed pieces.
            if (!okay)
            {
                Tokens.Add(new LyricsToken(line));
                Tokens.Last().Type = LyricsTokenType.TEXT;
            }
            else
            {
                Tokens.AddRange(ParsedTokens);
            }
            Tokens.Add(new LyricsToken("\n"));
        }
        // Each line gets a trailing newline token, so the one after the last line is dropped;
        // splitting always yields a line, so the list is not empty here.
        if (Tokens.Last().Type == LyricsTokenType.NEWLINE)
            Tokens.Remove(Tokens.Last());
    }

    public void Update()
    {
        foreach (LyricsToken token in Tokens)
        {
            if (token.Type == LyricsTokenType.CHORD)
            {
                token.Value = token.getValue(TransposeValue, false);
            }
        }
        MusicKey.Value = MusicKey.getValue(TransposeValue, false);
        TransposeValue = 0;
    }

    public void UpdateKey(string key)
    {
        MusicKey = new LyricsToken(key);
        // A key that is not a chord is replaced by the root of the first chord token, if any.
        if (MusicKey.Type != LyricsTokenType.CHORD)
        {
            //Take the first chord as the preferred key.
            foreach (var token in Tokens)
            {
                if (token.Type == LyricsTokenType.CHORD)
                {
                    MusicKey = new LyricsToken(LyricsToken.IntToChord(token.root, false));
                    break;
                }
            }
        }
    }

}
