/*
 * Records one song slot in a playlist: a song ID plus key, capo and comment kept as free text,
 * with a copy method and a printable view.
 */
namespace MusicUI.Model;
public class PlaylistEntry
{
    public string SongID { get; set; } = "";
    public string Comment { get; set; } = "";
    public string Key { get; set; } = "";
    public string Capo { get; set; } = "";

    public PlaylistEntry DeepCopy()
    {
        return new PlaylistEntry { SongID = SongID, Comment = Comment, Key = Key, Capo = Capo };
    }

    public static List<string> GetAvailablePrintableEntries()
    {
        return new List<string>()
        {
            "Key",
            "Capo",
            "Comment"
        };
    }

    public Dictionary<string, string> GetPrintableEntries()
    {
        // Empty values print as "-"; the keys are the same three as GetAvailablePrintableEntries,
        // in a different order.
        return new Dictionary<string, string>()
        {
            {"Key", Key != "" ? Key : "-"},
            {"Comment", Comment != "" ? Comment : "-"},
            {"Capo", Capo != "" ? Capo : "-"}
        };
    }
}
