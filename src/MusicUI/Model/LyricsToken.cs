using System.Text.RegularExpressions;
using System.Text.Json.Serialization;


namespace MusicUI.Model;
/// <summary>
/// One piece of a lyrics/chords sheet. Value keeps the source text for every type; for chords the
/// printed text is rebuilt from root, suffix, slash and bass.
/// </summary>
public class LyricsToken
{
    /// <summary>
    /// Note numbers 0..11 as in the table below, or 100 when the note is absent or not recognised.
    /// </summary>
    public int root { get; set; } = 0;
    public int bass { get; set;} = 0;
    public LyricsTokenType Type { get; set; } = LyricsTokenType.TEXT;
    public string Value { get; set; } = "";
    public string suffix { get; set; } = "";
    public string slash { get; set; } = "";

    /// <summary>
    /// Parameterless constructor for System.Text.Json, so deserializing restores the stored Type,
    /// root and bass instead of reparsing Value.
    /// </summary>
    [JsonConstructor] public LyricsToken() {}

    //Returns the integer value of chord.
    //  |A | A#| B | C | C#| D | D#| E | F | F#| G | G#|
    //  | 0 | 1 | 2 | 3 | 4 | 5 | 6 | 7 | 8 | 9 | 10| 11|
    public static int ChordToInt(string chord)
    {
        switch (chord)
        {
            case "A":  return 0;

            case "A#": return 1;
            case "Bb": return 1;

            case "B":  return 2;

            case "B#": return 3;
            case "Cb": return 2;

            case "C":  return 3;

            case "C#": return 4;
            case "Db": return 4;

            case "D":  return 5;

            case "D#": return 6;
            case "Eb": return 6;

            case "E":  return 7;

            case "E#": return 8;
            case "Fb": return 7;

            case "F":  return 8;

            case "F#": return 9;
            case "Gb": return 9;

            case "G":  return 10;

            case "G#": return 11;
            case "Ab": return 11;
            
            // 100 marks "no note". getValue relies on it to skip an absent bass, and an empty bass
            // group lands here.
            default: return 100;
        }
    }

    //Returns the corresponding chord value given an integer.
    //  |A | A#| B | C | C#| D | D#| E | F | F#| G | G#|
    //  | 0 | 1 | 2 | 3 | 4 | 5 | 6 | 7 | 8 | 9 | 10| 11|
    public static string IntToChord(int value, bool useFlats = false)
    {

        //Transpose value range between -11 / 11
        value = value % 12;

        //Transpose value range between 0 / 11
        if (value < 0) { value = value + 12;}

        // After the two steps above value is always in 0..11, e.g. -13 becomes -1 and then 11, 13
        // becomes 1.
        if (useFlats)
        {
            switch (value)
            {
                case  0: return "A";
                case  1: return "Bb";
                case  2: return "B";
                case  3: return "C";
                case  4: return "Db";
                case  5: return "D";
                case  6: return "Eb";
                case  7: return "E";
                case  8: return "F";
                case  9: return "Gb";
                case 10: return "G";
                case 11: return "Ab";
            }
        }else{
            switch (value)
            {
                case  0: return "A";
                case  1: return "A#";
                case  2: return "B";
                case  3: return "C";
                case  4: return "C#";
                case  5: return "D";
                case  6: return "D#";
                case  7: return "E";
                case  8: return "F";
                case  9: return "F#";
                case 10: return "G";
                case 11: return "G#";
            }
        }

        // Reached only if neither switch matched, which the normalization above rules out.
        return "";
    }

    /// <summary>
    /// Root and bass move by the same offset; suffix and slash are copied as parsed. Example: "G/B"
    /// (10, 2) with offset 2 gives "A/C#".
    /// </summary>
    public string getValue(int transposeOffset, bool useFlats = false)
    {
        if (Type == LyricsTokenType.CHORD)
        {
            string chord = "";
            chord += IntToChord(root + transposeOffset, useFlats);
            chord += suffix;
            chord += slash;

            if(bass != 100)
            {
                chord += IntToChord(bass + transposeOffset, useFlats);
            }

            return chord;
        }else{
            return Value;
        }
    }

    public LyricsToken(string value)
    {
        Value = value;

        // Checked first, since the whitespace pattern below would also match "\n".
        if (value == "\n")
        {
            Type = LyricsTokenType.NEWLINE;
            return;
        }

        // Example: "Am7/G" gives root "A" (0), suffix "m7", slash "/", bass "G" (10). Without a
        // slash the bass group is empty and bass becomes 100.
        Regex chordRegex = new Regex(@"^(?<root>[A-G](?:b|#)?)(?<suffix>(?:maj|min|m|M|\+|-|dim|aug)?[0-9]*(?:sus)?[0-9]*)(?:(?<slash>\/)(?<bass>[A-G](?:b|#)?))?$", RegexOptions.Compiled);
        var chordSearch = chordRegex.Matches(value);

        //If it is a chord then parse it correctly
        if (chordSearch.Count != 0)
        {
            Type = LyricsTokenType.CHORD;
            root = LyricsToken.ChordToInt(chordSearch.First().Groups["root"].Value);
            bass = LyricsToken.ChordToInt(chordSearch.First().Groups["bass"].Value);
            suffix = chordSearch.First().Groups["suffix"].Value;
            slash = chordSearch.First().Groups["slash"].Value;
            return;
        }



        // Also matches the empty string, so "" becomes WHITESPACE.
        Regex whitespaceRegex = new Regex(@"^\s*$", RegexOptions.Compiled);
        //If it is a whitespace
        if (whitespaceRegex.Matches(value).Count != 0)
        {
            Type = LyricsTokenType.WHITESPACE;
            return;
        }

        // Tags are exactly the single pieces Song.GenerateTokensList splits off ((, ), -, |) plus
        // x or X followed by digits.
        Regex tagRegex = new Regex(@"^(([xX][0-9]+)|(\|)|(-)|(\()|(\)))$", RegexOptions.Compiled);
        if(tagRegex.Matches(value).Count != 0)
        {
            Type = LyricsTokenType.TAG;
            return;
        }


        //If it's none of the above then it's default text
        Type = LyricsTokenType.TEXT;
        return;
    }
}
