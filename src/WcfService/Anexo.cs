/*
 * Attachment record: module, file name, extension and the document's type, series and number.
 * FilePath is typed as a byte array, so it carries bytes, not a path.
 */
using System;
using System.Web;

namespace WcfService
{
    public class Anexo
    {
        public String Modulo { get; set; }
        public String Filename { get; set; }
        public String Extension { get; set; }
        public String TipoDoc { get; set; }
        public String Serie { get; set; }
        public Int32 NumDoc { get; set; }
        public Byte[] FilePath { get; set; }
    }
}
