using System;

namespace MotorIIObj
{
    /// <summary>
    /// A file attached to a document of a module ("M" current accounts, "C" purchases), identified
    /// by its document type, series and number; FilePath holds the file's bytes.
    /// </summary>
    public class Anexo
    {
        public String Modulo { get; set; }
        public String TipoDoc { get; set; }
        public String Serie { get; set; }
        public Int32 NumDoc { get; set; }
        public String FileName { get; set; }
        public String Extension { get; set; }
        public Byte[] FilePath { get; set; }
    }
}
