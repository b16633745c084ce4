/*
 * Holds a document's list of pages and turns the whole object graph into a compact single-line
 * JSON string, with each page's format, orientation and command lists included.
 */
using System.Text.Json;

namespace MusicUI.JSPDFWrapper {
    public class PDF {
        public List<Page> Pages { get; set; } = new List<Page>();

        public string GetPDFAsJSON() {
            JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = false };
            byte[] byteArray = JsonSerializer.SerializeToUtf8Bytes(this, options);
            return System.Text.Encoding.UTF8.GetString(byteArray, 0, byteArray.Length);
        }
    }
}
