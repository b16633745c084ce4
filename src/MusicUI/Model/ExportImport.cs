using System.Text.Json;
namespace MusicUI.Model;

public class ExportImportAll
{
    public string Version { get; set; } = "1";
    public AppSettings AppSettings { get; set; } = new AppSettings();
    public List<SongDescriptor> SongDescriptors { get; set; } = new List<SongDescriptor>();
    /// <summary>
    /// A property missing from imported JSON keeps this empty default; an explicit null in the JSON
    /// replaces it with null.
    /// </summary>
    public Dictionary<string, Song> Songs { get; set; } = new Dictionary<string, Song>();
    public List<PlaylistDescriptor> PlaylistDescriptors { get; set; } = new List<PlaylistDescriptor>();
    public Dictionary<string, Playlist> Playlists { get; set; } = new Dictionary<string, Playlist>();
}

public class ExportImportSong
{
    public SongDescriptor songDescriptor { get; set; } = new SongDescriptor();
    public Song song { get; set; } = new Song();
}

public static class ExportImport
{
    /// <summary>
    /// One shared instance lets the serializer reuse its cached type metadata across calls; it
    /// cannot be modified after first use.
    /// </summary>
    private static JsonSerializerOptions options;
    static ExportImport()
    {
        options = new JsonSerializerOptions
        {
            WriteIndented = true,
        };
    }

    /// <summary>
    /// Takes an all discriptor and returns it as an utf8 encoded json string
    /// </summary>
    /// <param name="exportImportAll"></param>
    /// <returns>The discriptor as an utf8 encoded json string</returns>
    public static byte[] ConvertAllToUTF8Bytes(ExportImportAll exportImportAll)
    {
        //Convert the exportimportall discriptor to utf8 json
        return JsonSerializer.SerializeToUtf8Bytes(exportImportAll, options);
    }

    /// <summary>
    /// Takes an utf8 encoded json byte array and return the imported all desriptor
    /// </summary>
    /// <param name="jsonUTF8Bytes">An utf8 encoded json string</param>
    /// <returns>An all descriptor</returns>
    public static ExportImportAll? ConvertUTF8BytesToAll(byte[] jsonUTF8Bytes)
    {

        // A null array gives an empty span, which fails to parse and ends in the catch below.
        ReadOnlySpan<byte> jsonReadOnlySpan = new ReadOnlySpan<byte>(jsonUTF8Bytes);

        //Convert the byte array to a descriptor return result
        try
        {
            ExportImportAll? result = JsonSerializer.Deserialize<ExportImportAll>(jsonReadOnlySpan,options);
            if (result != null)
            {
                return result;
            }
            else
            {
                return null;
            }
        }
        catch (Exception ex)
        {
            // Malformed JSON, invalid UTF-8 and type mismatches all land here, so callers get null
            // for any failure.
            Console.WriteLine("ConvertUTF8BytesToAll failed to deserialize: " + ex.Message);
            return null;
        }
    }
}
