/*
 * Holds display preferences: the song-table columns and sort order for the index and playlist
 * views, which start with every printable song entry sorted by Title ascending, plus theme,
 * editing toggle and a font offset starting at 0.
 */
namespace MusicUI.Model;

public class AppSettings
{
    public List<string> IndexSongsTableHeader { get; set; } = SongDescriptor.GetAvailablePrintableEntries();
    public string IndexSortingIndex { get; set; } = "Title";
    public bool IndexSortingDescending { get; set; } = false;

    public List<string> ShowPlaylistSongsTableHeader { get; set; } = SongDescriptor.GetAvailablePrintableEntries();
    public string ShowPlaylistSortingIndex { get; set; } = "Title";
    public bool ShowPlaylistSortingDescending { get; set; } = false;

    public string Theme { get; set; } = "default";

    public bool EnableEditing { get; set; } = false;

    public int FontValue { get; set; } = 0;
}
