using MusicUI.JSPDFWrapper;

namespace MusicUI.Model;
/// <summary>
/// Lays out songs and playlists as text and rectangle commands on one page, continuing in a right
/// half-page column when the body overflows. Both public methods change layout properties of this
/// instance (font size, spacing, page format), and later calls start from those values.
/// </summary>
public class PDFConverter
{
    const double mmPerInch = 25.4;
    const double PtPerInch = 72.272; //Points == typographic Points

    public double TopMarginMM { get; set; } = 20;
    public double BottomMarginMM { get; set; } = 20;
    public double LeftMarginMM { get; set; } = 15;
    public double RightMarginMM { get; set; } = 15;

    public int TitleFontSize { get; set;} = 22;
    public double TitleToBodySpacingMM { get; set; } = 15;

    public int BodyFontSize { get; set; } = 14;
    public int MinimumBodyFontSize { get; set; } = 11;
    public double VerticalSpacingFactor { get; set; } = 2.2; // = lineSpacing / FontSize
    public double VerticalSpacingFactorThreshold { get; set; } = 1.8; //Above this, the font size is reduced before the spacing.
    public double MinimumVerticalSpacingFactor { get; set; } = 1;

    public int HeaderFooterFontSize { get; set; } = 13;
    public double HeaderFooterVerticalSpaceFactor = 1.15; //stretches the space between the lines in the header/footer by the factor

    public PageFormatType PageFormat { get; set; } = PageFormatType.A4;
    public PageOrientationType PageOrientation { get; set; } = PageOrientationType.PORTRAIT;

    // These two are for the font string width measurement
    // ideally 613 = Advance Width of font JetBrainsMono; 1024 = units per EM size of font JetBrainsMono
    public double AdvanceWidth { get; set; } = 613;
    public double UnitsPerEm { get; set; } = 1024;

    /// <summary>
    /// Every character is assumed to have the same advance, so a width is length × this value. With
    /// the defaults at 14 pt: 613 × 14 × 25.4 / 72.272 / 1024 ≈ 2.95 mm.
    /// </summary>
    double GetCharWidthInMM(int fontSize)
    {
        return AdvanceWidth * fontSize * mmPerInch / PtPerInch / UnitsPerEm;
    }

    /// <summary>
    /// Height of one font size without extra spacing: 14 pt ≈ 4.92 mm.
    /// </summary>
    double GetCharHeigthInMM(int fontSize)
    {
        return fontSize * mmPerInch / PtPerInch;
    }

    /// <summary>
    /// Null or non-numeric capo gives 0, which callers treat as no capo.
    /// </summary>
    int capoToInt(string capo)
    {
        int capoInt = 0;

        if (capo is not null)
        {
            try
            {
                capoInt = int.Parse(capo);
            }
            catch (FormatException)
            {
                capoInt = 0;
            }
        }

        return capoInt;
    }

    /// <summary>
    /// Returns "" unless the key parses as a chord. With a capo, the key lowered by the capo is
    /// added: key "D", capo "2" gives "D   (C + Capo 2)", or "D   (C+Capo2)" with an empty spacer.
    /// </summary>
    string buildKeyString(string keyS, string capo, string spacer = " ")
    {
        string keyCapoString = "";

        // Add Key if specified. In that case capo will also be added in brackets if specified
        LyricsToken key = new LyricsToken(keyS ?? "");
        if (key.Type == LyricsTokenType.CHORD)
        {
            keyCapoString = key.Value;

            int capoInt = capoToInt(capo);
            if (capoInt != 0)
            {
                // Pads the key to three characters so the bracket lines up for keys such as "C"
                // and "C#m".
                while (keyCapoString.Length < 3)
                    keyCapoString += " ";
                keyCapoString += " (";
                keyCapoString += key.getValue(-capoInt, false);
                keyCapoString += spacer;
                keyCapoString += "+";
                keyCapoString += spacer;
                keyCapoString += "Capo";
                keyCapoString += spacer;
                keyCapoString += capoInt;
                keyCapoString += ")";
            }
        }

        return keyCapoString;
    }

    /// <summary>
    /// Returns null when the song does not fit on one page even in two columns at the minimum font
    /// size and spacing.
    /// </summary>
    public PDF? GetFromSingleSong(SongDescriptor songDescriptor, Song song, string keyS, string capo, string comment)
    {

        // Estimate the max. number of lines and characters per line needed for the printout
        // -----------------------------------------------------------------------------------

        //Count the total lines
        string[] lines;
        // Line count and longest line come from the source text, so the width estimate uses
        // untransposed chord lengths.
        lines = song.GetLyricsChords().Split('\n');
        int nLines = lines.Length;

        //Count the maximum characters in a line
        int maxCharsInLine = 0;
        foreach (string line in lines)
        {
            if (line.Length > maxCharsInLine)
                maxCharsInLine = line.Length;
        }



        // Optimize the font size and the spacing for less pages
        // -----------------------------------------------------

        // The "None" variables keep the original values before any optimization.
        // They get restored when switching to two columns.
        bool optimize = true;
        bool firstOptimization = true;
        // Height left for the body below the title; fixed for the whole loop.
        double maxBodyHeight = Page.GetPageHeightInMM(PageFormat, PageOrientation) - TopMarginMM - BottomMarginMM - TitleToBodySpacingMM - GetCharHeigthInMM(TitleFontSize);
        // Saved so the two-column attempt starts again from the original sizes.
        int BodyFontSizeNone = BodyFontSize;
        double VerticalSpacingFactorNone = VerticalSpacingFactor;
        bool optimizeSpacing = true;

        //Optimize a little bit
        while (optimize)
        {
            //Estimated number of lines and characters per line
            double lineSpacing = GetCharHeigthInMM(BodyFontSize) * VerticalSpacingFactor;
            // Example: 14 pt × 2.2 gives ≈ 10.8 mm per line.
            int nLinesEstimation = (int)Math.Floor(maxBodyHeight / lineSpacing);
            double maxWidthEstimation = maxCharsInLine * GetCharWidthInMM(BodyFontSize);

            //Max width of page
            double maxPageWidth = Page.GetPageWidthInMM(PageFormat, PageOrientation) - LeftMarginMM - RightMarginMM;

            // For two columns, max page width changes
            if (!firstOptimization)
            {
                // Two columns hold twice the lines; each is half the width minus a three-character
                // gap.
                nLinesEstimation = 2 * nLinesEstimation;
                maxPageWidth = maxPageWidth / 2 - 3 * GetCharWidthInMM(BodyFontSize);
            }

            //Check the requirements:
            if (nLinesEstimation >= nLines && maxWidthEstimation <= maxPageWidth)
            {
                optimize = false;
            }else
            {
                //While the spacing is still large, reduce the spacing
                if (VerticalSpacingFactor > VerticalSpacingFactorThreshold) optimizeSpacing = false;
                //If it is too wide, then reduce the font size!
                if (maxWidthEstimation > maxPageWidth) optimizeSpacing = true;


                //Continue optimizing
                if (firstOptimization)
                {       //Starting optimizing
                    // Spacing is reduced first while it is above the threshold; a too-wide line
                    // forces a font step, since spacing does not change width. Steps then
                    // alternate between one point of font size and 0.05 of spacing.
                    if (BodyFontSize > MinimumBodyFontSize || VerticalSpacingFactor > MinimumVerticalSpacingFactor)
                    {
                        //Optimize either BodyFontSize or the spacing, the one where
                        //the information gain is supposed to be higher.
                        if(optimizeSpacing && BodyFontSize > MinimumBodyFontSize)
                            BodyFontSize--;
                        else
                            VerticalSpacingFactor = VerticalSpacingFactor - 0.05;

                        //Alternate between the optimizations
                        optimizeSpacing = !optimizeSpacing;

                    }else
                    {   //Must have two Columns now:
                        // One column cannot shrink further, so retry in two columns from full
                        // size.
                        firstOptimization = false;

                        //Reset to original
                        BodyFontSize = BodyFontSizeNone;
                        VerticalSpacingFactor = VerticalSpacingFactorNone;
                    }
                }else
                {
                    // Two columns already:
                    // reduce further until both are at their minimum,
                    // then give up
                    if (BodyFontSize > MinimumBodyFontSize || VerticalSpacingFactor > MinimumVerticalSpacingFactor)
                    {
                        //optimize either BodyFontSize or verticalFactorSpacing
                        if(optimizeSpacing && BodyFontSize > MinimumBodyFontSize)
                            BodyFontSize--;
                        else
                            VerticalSpacingFactor -= 0.05;
                        // Every branch shrinks a value, switches to two columns or returns null,
                        // so the loop ends.
                        optimizeSpacing = !optimizeSpacing;
                    }else
                        return null;
                }
            }
        }

        // Generate
        //-------------------------------------------------
        PDF pdf = new PDF();

        // -- Create Page
        Page page = new Page(PageFormat, PageOrientation);

        // -- Add Title Command
        double titleXPos = LeftMarginMM;
        // Title y is one title height below the top margin; the body starts a title spacing plus
        // one body height below that.
        double titleYPos = TopMarginMM + GetCharHeigthInMM(TitleFontSize);
        page.TC.Add(new TextCommand((float)titleXPos, (float)titleYPos, TitleFontSize, TextStyle.BOLD, songDescriptor.Title));

        //Key, Capo / Transpose
        //Transpose Value
        string keyCapoString = buildKeyString(keyS, capo);

        // An explicit chord key overrides the song's own transpose value.
        int transposeValue = song.TransposeValue;

        LyricsToken key = new LyricsToken(keyS ?? "");
        if (key.Type == LyricsTokenType.CHORD)
        {
            transposeValue = 0;
            if (song.MusicKey.Type == LyricsTokenType.CHORD)
            {
                // Example: song in C (3), print key D (5), capo 2: 5 − 3 − 2 = 0, so chords print
                // as written. If the song has no chord key, only the capo is subtracted.
                transposeValue = key.root - song.MusicKey.root;
            }
            transposeValue -= capoToInt(capo);
        }

        if (!string.IsNullOrEmpty(keyCapoString))
        {
            // Right-aligned at the right margin with the fixed character width, placed above the
            // top margin.
            page.TC.Add(new TextCommand(
                    (float)(Page.GetPageWidthInMM(PageFormat, PageOrientation) - RightMarginMM - keyCapoString.Length * GetCharWidthInMM(HeaderFooterFontSize)),
                    (float)(TopMarginMM - GetCharHeigthInMM(HeaderFooterFontSize) * HeaderFooterVerticalSpaceFactor),
                    HeaderFooterFontSize,
                    TextStyle.BOLD,
                    keyCapoString));
        }


        // -- Add Body Commands
        double xoffSet = 0;
        double bodyXPos = LeftMarginMM + xoffSet;
        double bodyYPos = titleYPos + TitleToBodySpacingMM + GetCharHeigthInMM(BodyFontSize);

        foreach(LyricsToken token in song.Tokens)
        {
            if (token.Type == LyricsTokenType.CHORD)
            {
                // Only chords use the offset; text, tags and whitespace print their Value
                // unchanged.
                string chordString = token.getValue(transposeValue, false);
                TextCommand chordCommand = new TextCommand((float)bodyXPos, (float)bodyYPos, BodyFontSize, TextStyle.BOLD, chordString);
                chordCommand.setColor(205, 50, 39);
                page.TC.Add(chordCommand);
                // x advances by printed length × the fixed character width.
                bodyXPos += chordString.Length * GetCharWidthInMM(BodyFontSize);
                continue;
            }

            if (token.Type == LyricsTokenType.NEWLINE)
            {    
	            bodyYPos += GetCharHeigthInMM(BodyFontSize) * VerticalSpacingFactor;
                    
                //pagebreak
                if(bodyYPos > Page.GetPageHeightInMM(PageFormat, PageOrientation) - BottomMarginMM)
                {
                    // Past the bottom margin the body continues in the right half of the same
                    // page, restarting below the title. Only one page is ever added.
                    xoffSet = (Page.GetPageWidthInMM(PageFormat, PageOrientation) - LeftMarginMM - RightMarginMM) / 2;
                    bodyYPos = titleYPos + TitleToBodySpacingMM + GetCharHeigthInMM(BodyFontSize);
                }
                // Every new line starts at the left edge of the current column.
                bodyXPos = LeftMarginMM + xoffSet;

                continue;
            }

            if (token.Type == LyricsTokenType.TAG)
            {
                string tagString = token.Value;
                page.TC.Add(new TextCommand((float)bodyXPos, (float)bodyYPos, BodyFontSize, TextStyle.NORMAL, tagString));
                bodyXPos += tagString.Length * GetCharWidthInMM(BodyFontSize);
                continue;
            }

            if (token.Type == LyricsTokenType.TEXT)
            {
                string textString = token.Value;
                page.TC.Add(new TextCommand((float)bodyXPos, (float)bodyYPos, BodyFontSize, TextStyle.NORMAL, textString));
                bodyXPos += textString.Length * GetCharWidthInMM(BodyFontSize);
                continue;
            }

            if (token.Type == LyricsTokenType.WHITESPACE)
            {
                string whitespace = token.Value;
                page.TC.Add(new TextCommand((float)bodyXPos, (float)bodyYPos, BodyFontSize, TextStyle.NORMAL, whitespace));
                bodyXPos += whitespace.Length * GetCharWidthInMM(BodyFontSize);
                continue;
            }

            // Unknown types draw nothing and do not advance x.
            Console.WriteLine("Oh no! Unknown token!");
        }

        // -- Add Comment
        if(comment is not null)
        {
            // Right-aligned in the bottom margin, below the body area.
            page.TC.Add(new TextCommand(
                    (float)(Page.GetPageWidthInMM(PageFormat, PageOrientation) - RightMarginMM - comment.Length * GetCharWidthInMM(HeaderFooterFontSize)),
                    (float)(Page.GetPageHeightInMM(PageFormat, PageOrientation) - BottomMarginMM + GetCharHeigthInMM(HeaderFooterFontSize) * HeaderFooterVerticalSpaceFactor),
                    HeaderFooterFontSize,
                    TextStyle.ITALIC,
                    comment));
        }

        // -- Add Everything to PDF
        pdf.Pages.Add(page);

        //Return the PDF
        return pdf;
    }

    /// <summary>
    /// Builds a two-column table on one A3 landscape page: per set a grey heading row, numbered
    /// rows of title, key/capo and comment, then a blank line. Leaves PageFormat, PageOrientation
    /// and BodyFontSize changed on this instance.
    /// </summary>
    public PDF GetFromPlaylist(Playlist playlist, PlaylistDescriptor playlistDescriptor, List<SongDescriptor> songDescriptors)
    {
        // This function generates a table which holds the data about the performance
        // It shows the information like key, comment and capo.
        // Format A3 in Landscape orientation
        PageFormat = PageFormatType.A3;
        PageOrientation = PageOrientationType.LANDSCAPE;

        // Estimate the max. number of lines needed for the printout
        // -----------------------------------------------------------------------------------

        //Count the total lines
        int nLines = 0;
        foreach (List<PlaylistEntry> playlistEntries in playlist.PlaylistSets)
        {
            // Must match the drawing loop below: heading row, one row per entry, blank line.
            nLines = nLines + 2; //to set the heading "Set [i]"
                                 //and a blank line at the end

            foreach (PlaylistEntry playlistEntry in playlistEntries)
            {
                nLines++;
            }

        }

        // Optimize the font size and the spacing for less pages
        //-------------------------------------------------
        double maxBodyHeight = Page.GetPageHeightInMM(PageFormat, PageOrientation) - TopMarginMM - BottomMarginMM - TitleToBodySpacingMM - GetCharHeigthInMM(TitleFontSize);

        // This loop decreases the FontSize until all lines fit into two columns, or down to the smallest size
        bool optimize = true;
        // Only the font size shrinks here; spacing stays as set. Stops at 1 pt even if the rows
        // still do not fit.
        while (optimize)
        {
            //Estimated number of lines
            double lineSpacing = GetCharHeigthInMM(BodyFontSize) * VerticalSpacingFactor;
            int nLinesEstimation = (int)Math.Floor(maxBodyHeight / lineSpacing);

            //2 columns:
            nLinesEstimation = 2 * nLinesEstimation;

            //Check the requirements:
            if (nLinesEstimation >= nLines || BodyFontSize <= 1)
            {
                optimize = false;
            }
            else
            {
                //Reduce the font size
                BodyFontSize--;
            }
        }

        // Width of body text
        double bodyWidth = Page.GetPageWidthInMM(PageFormat, PageOrientation) - LeftMarginMM - RightMarginMM;
        // Column width is half the body width minus a three-character gap.
        bodyWidth = bodyWidth / 2 - 3 * GetCharWidthInMM(BodyFontSize);

        //Evaluate max. width for title and songname etc.
        int maxColumnLength = (int)Math.Floor(bodyWidth / GetCharWidthInMM(BodyFontSize)) - 3 - 15 - 3;
        // The 21 characters subtracted above are the fixed advances below: 4 for the number, 1
        // after the title, 16 for key/capo. An 80-character column leaves 59: 23 for the title, 36
        // for the comment.
        int maxSongNameLength = (int)Math.Floor(maxColumnLength * 0.4);
        int maxSongCommentLength = maxColumnLength - maxSongNameLength;
        // Generate
        //-------------------------------------------------
        PDF pdf = new PDF();
        // -- Create Page
        Page page = new Page(PageFormat, PageOrientation);

        // -- Add Title Command
        double titleXPos = LeftMarginMM;
        double titleYPos = TopMarginMM + GetCharHeigthInMM(TitleFontSize);
        page.TC.Add(new TextCommand((float)titleXPos, (float)titleYPos, TitleFontSize, TextStyle.BOLD, playlistDescriptor.Name));


        // -- Add Body Commands
        double xoffSet = 0;
        double bodyXPos = LeftMarginMM + xoffSet;
        double bodyYPos = titleYPos + TitleToBodySpacingMM + GetCharHeigthInMM(BodyFontSize);
        // Entry numbers run on across sets.
        int bodyLineCount = 1;



        foreach (List<PlaylistEntry> playlistEntries in playlist.PlaylistSets)
        {
            bool whiteLine = false;
            // Sets are numbered from 1 by their position in PlaylistSets.
            string bodyString = "Set " + (playlist.PlaylistSets.IndexOf(playlistEntries) + 1).ToString();
            page.TC.Add(new TextCommand((float)bodyXPos, (float)bodyYPos, BodyFontSize, TextStyle.BOLD, bodyString));


            //Add a grey background
            double boxOffset = GetCharHeigthInMM(BodyFontSize) * (VerticalSpacingFactor - 1) / 2;
            // Negative height draws upward: the band runs from y + h·(f−1)/2 to y − h·(f+1)/2, one
            // line pitch tall, leaving h·(f−1)/2 beyond each side of y−h..y. At 14 pt and f = 2.2
            // that is ≈ 2.95 mm.
            RectCommand rectCommand = new RectCommand((float)bodyXPos, (float)(bodyYPos + boxOffset), (float)bodyWidth, (float)-(GetCharHeigthInMM(BodyFontSize) * VerticalSpacingFactor), RectStyle.FILL);
            rectCommand.setColor(225, 225, 225);
            page.RC.Add(rectCommand);

            bodyYPos += GetCharHeigthInMM(BodyFontSize) * VerticalSpacingFactor;

            //pagebreak
            if (bodyYPos > Page.GetPageHeightInMM(PageFormat, PageOrientation) - BottomMarginMM)
            {
                xoffSet = (Page.GetPageWidthInMM(PageFormat, PageOrientation) - LeftMarginMM - RightMarginMM) / 2;
                bodyYPos = titleYPos + TitleToBodySpacingMM + GetCharHeigthInMM(BodyFontSize);
            }

            bodyXPos = LeftMarginMM + xoffSet;

            foreach (PlaylistEntry playlistEntry in playlistEntries)
            {

                //print a light background on every second line
                if (whiteLine)
                {
                    // Stripes every second entry, starting with the second one of each set.
                    rectCommand = new RectCommand((float)bodyXPos, (float)(bodyYPos + boxOffset), (float)bodyWidth, (float)-(GetCharHeigthInMM(BodyFontSize) * VerticalSpacingFactor), RectStyle.FILL);
                    rectCommand.setColor(240, 240, 240);
                    page.RC.Add(rectCommand);
                }
                whiteLine = !whiteLine;

                //Add entry number
                bodyString = bodyLineCount.ToString();
                // Keeps only the first three digits: entry 1234 prints as "123".
                if (bodyString.Length > 3) { bodyString = bodyString.Substring(0, 3); }
                page.TC.Add(new TextCommand((float)bodyXPos, (float)bodyYPos, BodyFontSize, TextStyle.NORMAL, bodyString));
                // The number column is four characters wide however many digits are printed.
                bodyXPos += 4 * GetCharWidthInMM(BodyFontSize);

                //Add Body items
                bodyString = Utilities.GetSongDescriptorByID(playlistEntry.SongID, songDescriptors).Title;
                if (bodyString.Length > maxSongNameLength) { bodyString = bodyString.Substring(0, maxSongNameLength); }
                page.TC.Add(new TextCommand((float)bodyXPos, (float)bodyYPos, BodyFontSize, TextStyle.NORMAL, bodyString));
                bodyXPos += (maxSongNameLength + 1) * GetCharWidthInMM(BodyFontSize);


                bodyString = buildKeyString(playlistEntry.Key, playlistEntry.Capo, "");
                // The key/capo column holds 15 characters plus one gap; the empty spacer keeps "D
                // (C+Capo2)" within it.
                if (bodyString.Length > 15) { bodyString = bodyString.Substring(0, 15); }
                page.TC.Add(new TextCommand((float)bodyXPos, (float)bodyYPos, BodyFontSize, TextStyle.NORMAL, bodyString));
                bodyXPos += 16 * GetCharWidthInMM(BodyFontSize);

                bodyString = playlistEntry.Comment;
                if (bodyString.Length > maxSongCommentLength) { bodyString = bodyString.Substring(0, maxSongCommentLength); }
                page.TC.Add(new TextCommand((float)bodyXPos, (float)bodyYPos, BodyFontSize, TextStyle.NORMAL, bodyString));


                bodyLineCount++;
                // Same overflow rule as the song body: continue in the right half below the title.
                bodyYPos += GetCharHeigthInMM(BodyFontSize) * VerticalSpacingFactor;
                //pagebreak
                if (bodyYPos > Page.GetPageHeightInMM(PageFormat, PageOrientation) - BottomMarginMM)
                {
                    xoffSet = (Page.GetPageWidthInMM(PageFormat, PageOrientation) - LeftMarginMM - RightMarginMM) / 2;
                    bodyYPos = titleYPos + TitleToBodySpacingMM + GetCharHeigthInMM(BodyFontSize);
                }

                bodyXPos = LeftMarginMM + xoffSet;

            }

            // Blank line after each set, the second of the two extra lines counted per set.
            bodyYPos += GetCharHeigthInMM(BodyFontSize) * VerticalSpacingFactor;
            //pagebreak
            if (bodyYPos > Page.GetPageHeightInMM(PageFormat, PageOrientation) - BottomMarginMM)
            {
                xoffSet = (Page.GetPageWidthInMM(PageFormat, PageOrientation) - LeftMarginMM - RightMarginMM) / 2;
                bodyYPos = titleYPos + TitleToBodySpacingMM + GetCharHeigthInMM(BodyFontSize);
            }

            bodyXPos = LeftMarginMM + xoffSet;

        }



        // -- Add Everything to PDF
        pdf.Pages.Add(page);


        //Return the PDF
        return pdf;

    }
}
