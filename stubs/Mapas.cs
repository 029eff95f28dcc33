// Stand-in for the ERP's report engine, which prints documents: it lays the lines it is given on
// one PDF page (through PdfSharpCore), under the name of the engine that was asked for. Text is
// left uncompressed and in WinAnsi, so it can be read in the file's bytes.
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace ErpBS100
{
    public static class Mapas
    {
        public static byte[] ImprimePdf(string motor, IEnumerable<string> linhas)
        {
            PdfDocument documento = new PdfDocument();
            documento.Options.CompressContentStreams = false;
            PdfPage pagina = documento.AddPage();
            XFont letra = new XFont("DejaVu Sans", 10, XFontStyle.Regular, new XPdfFontOptions(PdfFontEncoding.WinAnsi));
            using (XGraphics grafico = XGraphics.FromPdfPage(pagina))
            {
                double y = 40;
                foreach (string linha in new[] { "Report engine: " + motor }.Concat(linhas))
                {
                    grafico.DrawString(linha, letra, XBrushes.Black, 40, y);
                    y += 14;
                }
            }
            using (MemoryStream pdf = new MemoryStream())
            {
                documento.Save(pdf, false);
                return pdf.ToArray();
            }
        }
    }
}
