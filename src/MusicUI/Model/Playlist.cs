/*
 * Stores a playlist as ordered sets of entries, counts entries across all sets and makes
 * independent copies.
 */
namespace MusicUI.Model;
public class Playlist
{
    public List<List<PlaylistEntry>> PlaylistSets { get; set; } = new List<List<PlaylistEntry>>();

    public int GetPlaylistLenght()
    {
        int n = 0;
        foreach (List<PlaylistEntry> sets in PlaylistSets) { n += sets.Count; }
        return n;
    }

    /// <summary>
    /// Fresh outer and inner lists plus a per-entry DeepCopy mean edits to the copy never reach
    /// this playlist.
    /// </summary>
    public Playlist DeepCopy()
    {
        Playlist ret = new Playlist();
        ret.PlaylistSets = new List<List<PlaylistEntry>>();

        foreach (List<PlaylistEntry> set in PlaylistSets)
        {
            List<PlaylistEntry> tmpSet = new List<PlaylistEntry>();
            foreach (PlaylistEntry playlistEntry in set)
            {
                tmpSet.Add(playlistEntry.DeepCopy());
            }
            ret.PlaylistSets.Add(tmpSet);
        }
        return ret;
    }
}
