using System;
using System.Collections.Generic;

namespace MotorIIObj.Flag
{
    /// <summary>
    /// A sales or purchase document: its type, series and number, the customer or supplier
    /// (Entidade), its date and its lines.
    /// </summary>
    public abstract class Documento<TLinha>
    {
        public String TipoDoc { get; set; }
        public String Serie { get; set; }
        public Int32 NumDoc { get; set; }
        public String Entidade { get; set; }
        public DateTime Data { get; set; }
        public List<TLinha> Linhas { get; set; }
    }

    public abstract class LinhaDocumento
    {
        public String Artigo { get; set; }
        public String Descricao { get; set; }
        public Double Quantidade { get; set; }
        public Double PrecoUnitario { get; set; }
    }

    public class DocumentoVenda : Documento<LinhaDocumentoVenda> { }

    public class LinhaDocumentoVenda : LinhaDocumento { }

    public class DocumentoCompra : Documento<LinhaDocumentoCompra> { }

    public class LinhaDocumentoCompra : LinhaDocumento { }
}

namespace MotorIIObj.Mapa
{
    /// <summary>Which copy of a document is printed.</summary>
    public enum ViaDocumento
    {
        Original = 1,
        Duplicado = 2,
        Triplicado = 3
    }
}

namespace MotorIIObj.Zalrodor
{
    /// <summary>
    /// A current-account document of a third party: its type and series, the document number it
    /// has outside the ERP, its date and its value.
    /// </summary>
    public class ContasCorrentes
    {
        public String TipoDoc { get; set; }
        public String Serie { get; set; }
        public String Entidade { get; set; }
        public String NumDocExterno { get; set; }
        public DateTime Data { get; set; }
        public Double Valor { get; set; }
    }
}
