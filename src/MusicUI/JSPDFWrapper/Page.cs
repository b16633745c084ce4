/*
 * Describes one page with short string codes for paper format and orientation, plus lists of text
 * and rectangle commands. The codes are kept as plain strings so they serialize straight into the
 * document JSON. Setters map the enums to codes, and getters map the codes back, so A4, A3 and
 * both orientations survive a round trip. Static helpers give the page's height and width in
 * millimetres for a format and orientation.
 */
namespace MusicUI.JSPDFWrapper {
    public class Page {
        /// <summary>
        /// Format code: "a4", "a3", or empty for UNSPECIFIED.
        /// </summary>
        public string F { get; set; } = string.Empty;
        /// <summary>
        /// Orientation code: "p" for portrait, "l" for landscape, or empty for UNSPECIFIED.
        /// </summary>
        public string O { get; set; } = string.Empty;
        public List<TextCommand> TC { get; set; } = new List<TextCommand>();
        public List<RectCommand> RC { get; set; } = new List<RectCommand>();

        /// <summary>
        /// The constructor runs both setters, so the codes always match the enums passed in.
        /// </summary>
        public Page(PageFormatType pageFormat, PageOrientationType pageOrientation) {
            SetFormat(pageFormat);
            SetOrientation(pageOrientation);
        }

        /// <summary>
        /// An enum value without a case here leaves F as it was.
        /// </summary>
        public void SetFormat(PageFormatType pageFormat) {
            switch (pageFormat) {
                case PageFormatType.UNSPECIFIED: F = string.Empty; break;
                case PageFormatType.A4: F = "a4"; break;
                case PageFormatType.A3: F = "a3"; break;
            }
        }
        public PageFormatType GetFormat() {
            // Any code other than "a4" or "a3" reads back as UNSPECIFIED.
            switch (F) {
                case "a4": return PageFormatType.A4; break;
                case "a3": return PageFormatType.A3; break;
                default: return PageFormatType.UNSPECIFIED; break;
            }
        }

        /// <summary>
        /// An enum value without a case here leaves O as it was.
        /// </summary>
        public void SetOrientation(PageOrientationType pageOrientation) {
            switch(pageOrientation) {
                case PageOrientationType.UNSPECIFIED: O = string.Empty; break;
                case PageOrientationType.PORTRAIT: O = "p"; break;
                case PageOrientationType.LANDSCAPE: O = "l"; break;
            }
        }
        /// <summary>
        /// Any code other than "p" or "l" reads back as UNSPECIFIED.
        /// </summary>
        public PageOrientationType GetOrientation() {
            switch (O) {
                case "p": return PageOrientationType.PORTRAIT; break;
                case "l": return PageOrientationType.LANDSCAPE; break;
                default: return PageOrientationType.UNSPECIFIED; break;
            }
        }

        /// <summary>
        /// Landscape swaps the portrait sides. A4 is 297 mm high in portrait and 210 mm in
        /// landscape; A3 is 420 mm and 297 mm. Any UNSPECIFIED format or orientation gives 0.
        /// </summary>
        public static double GetPageHeightInMM(PageFormatType pageFormat, PageOrientationType pageOrientation) {
            switch (pageFormat) {
                case PageFormatType.UNSPECIFIED: return 0.0; break;
                case PageFormatType.A4:
                    switch (pageOrientation) {
                        case PageOrientationType.UNSPECIFIED: return 0.0; break;
                        case PageOrientationType.PORTRAIT: return 297.0; break;
                        case PageOrientationType.LANDSCAPE: return 210.0; break;
                    }
                    // Reached only when the orientation matches no case; control then falls
                    // through to the final return of 0.
                    break;
                case PageFormatType.A3:
                    switch (pageOrientation) {
                        case PageOrientationType.UNSPECIFIED: return 0.0; break;
                        case PageOrientationType.PORTRAIT: return 420.0; break;
                        case PageOrientationType.LANDSCAPE: return 297.0; break;
                    }
                    break;
            }
            return 0.0;
        }
        /// <summary>
        /// Mirrors the height table with the sides swapped. A4 portrait is 210 mm wide and
        /// landscape 297 mm; A3 portrait is 297 mm and landscape 420 mm.
        /// </summary>
        public static double GetPageWidthInMM(PageFormatType pageFormat, PageOrientationType pageOrientation) {
            switch (pageFormat) {
                case PageFormatType.UNSPECIFIED: return 0.0; break;
                case PageFormatType.A4:
                    switch (pageOrientation) {
                        case PageOrientationType.UNSPECIFIED: return 0.0; break;
                        case PageOrientationType.PORTRAIT: return 210.0; break;
                        case PageOrientationType.LANDSCAPE: return 297.0; break;
                    }
                    break;
                case PageFormatType.A3:
                    switch (pageOrientation) {
                        case PageOrientationType.UNSPECIFIED: return 0.0; break;
                        case PageOrientationType.PORTRAIT: return 297.0; break;
                        case PageOrientationType.LANDSCAPE: return 420.0; break;
                    }
                    break;
            }
            return 0.0;
        }
    }
}
