/*
 * Enums naming page formats, orientations, text styles and rectangle styles for drawing commands.
 */
namespace MusicUI.JSPDFWrapper {
    public enum PageFormatType { UNSPECIFIED, A4, A3 }
    public enum PageOrientationType { UNSPECIFIED, PORTRAIT, LANDSCAPE }
    public enum TextStyle { NORMAL, BOLD, ITALIC }
    public enum RectStyle { FILL }
}
