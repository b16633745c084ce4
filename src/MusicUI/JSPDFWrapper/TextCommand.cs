/*
 * Holds one text drawing command: position, font size FS, text T, a style word S and an RGB colour
 * C that stays black (0, 0, 0) unless setColor is called.
 */
namespace MusicUI.JSPDFWrapper {
    public class TextCommand {
        public float X { get; set; }
        public float Y { get; set; }
        public int FS { get; set; }
        public string S { get; set; } = string.Empty;
        public string T { get; set; } = string.Empty;
        public int[] C { get; set; } = { 0, 0, 0 };

        public TextCommand(float x, float y, int fontSize, TextStyle style, string text) {
            X = x;
            Y = y;
            FS = fontSize;
            T = text;
            // Each TextStyle maps to its lower-case name, so BOLD gives "bold"; a value with no
            // case leaves S empty.
            switch (style) {
                case TextStyle.NORMAL: S = "normal"; break;
                case TextStyle.BOLD: S = "bold"; break;
                case TextStyle.ITALIC: S = "italic"; break;
            }
        }

        /// <summary>
        /// Replaces the array rather than editing the shared default.
        /// </summary>
        public void setColor(int r, int g, int b) {
            C = new int[] { r, g, b };
        }
    }
}
