/*
 * Describes a playlist by name, date, ID and comment, offers its printable fields under fixed key
 * names, and matches search terms against name and comment.
 */
namespace MusicUI.Model;
public class PlaylistDescriptor
{
    public string Name { get; set; } = "";
    public string Date { get; set; } = "";
    public long DateTicks { get; set; }
    public string ID { get; set; } = "";
    public string Comment { get; set; } = "";

    public static List<string> GetAvailablePrintableEntries()
    {
        //Do not change these strings.
        return new List<string>()
        {
            "Name",
            "Date",
            "Comment",
        };
    }

    public Dictionary<string, string> GetPrintableEntries()
    {
        // Empty fields print as "-"; the keys are the same three names returned by
        // GetAvailablePrintableEntries.
        return new Dictionary<string, string>()
        {
            {"Name", Name != "" ? Name : "-"},
            {"Date", Date != "" ? Date : "-"},
            {"Comment", Comment != "" ? Comment : "-"},
        };
    }

    /// <summary>
    /// An empty query list matches. With isAnd, every query must hit the name or comment; otherwise
    /// one hit is enough. Case is ignored.
    /// </summary>
    public bool ContainsSearchQuery(List<string> queries, bool isAnd)
    {
        if (queries.Count == 0)
            return true;

        foreach (var query in queries)
        {
            var doesQueryHit = false;

            if (Name.Contains(query, StringComparison.OrdinalIgnoreCase))
                doesQueryHit = true;

            if (Comment.Contains(query, StringComparison.OrdinalIgnoreCase))
                doesQueryHit = true;

            if (!isAnd & doesQueryHit)
                return true;

            if (isAnd & !doesQueryHit)
                return false;
        }

        // Reached only if no early return happened: for AND every query hit, for OR none did.
        return isAnd;
    }
}
