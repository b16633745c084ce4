/*
 * Holds one rectangle drawing command: position, width W, height H, a style code S and an RGB
 * colour C that stays black (0, 0, 0) until setColor replaces it.
 */
namespace MusicUI.JSPDFWrapper {
    public class RectCommand {
        public float X { get; set; }
        public float Y { get; set; }
        public float W { get; set; }
        public float H { get; set; }
        public string S { get; set; } = string.Empty;
        public int[] C { get; set; } = { 0, 0, 0 };

        public RectCommand(float x, float y, float width, float height, RectStyle style) {
            X = x;
            Y = y;
            W = width;
            H = height;
            // FILL maps to "F"; a style value with no case here leaves S empty.
            switch (style) {
                case RectStyle.FILL: S = "F"; break;
            }
        }

        public void setColor(int r, int g, int b) {
            C = new int[] { r, g, b };
        }
    }
}
