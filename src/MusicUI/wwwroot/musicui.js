// Draws a MusicUI.JSPDFWrapper.PDF, as PDF.GetPDFAsJSON writes it, with jsPDF and saves it as "<title>.pdf".
// PDFConverter measures every text as a monospace font, so all text is drawn in jsPDF's built-in "courier".
function SaveSingleSongAsPDF(title, pdfJson) {
    const pdf = JSON.parse(pdfJson);
    const first = pdf.Pages[0] || {};
    const doc = new jspdf.jsPDF({ unit: "mm", format: first.F, orientation: first.O });
    pdf.Pages.forEach((page, index) => {
        if (index > 0) {
            doc.addPage(page.F, page.O);
        }
        for (const rect of page.RC) {
            doc.setFillColor(rect.C[0], rect.C[1], rect.C[2]);
            doc.rect(rect.X, rect.Y, rect.W, rect.H, rect.S);
        }
        for (const text of page.TC) {
            doc.setFont("courier", text.S);
            doc.setFontSize(text.FS);
            doc.setTextColor(text.C[0], text.C[1], text.C[2]);
            doc.text(text.T, text.X, text.Y);
        }
    });
    doc.save(title + ".pdf");
}

// Lets the browser download bytes (Index's "Export all") as a file.
function SaveBytesAsFile(fileName, bytes) {
    const link = document.createElement("a");
    link.href = URL.createObjectURL(new Blob([bytes], { type: "application/json" }));
    link.download = fileName;
    link.click();
    URL.revokeObjectURL(link.href);
}
