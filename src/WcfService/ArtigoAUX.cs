/*
 * Plain holder for an item's code, unit, price, suggested price and discount, all settable.
 */
using System.Web;

namespace WcfService
{
    public class ArtigoAUX
    {
        public double Preco { get; set; }
        public double PrecoSugerido { get; set; }
        public double Desconto { get; set; }
        public string CodArtigo { get; set; }
        public string Unidade { get; set; }
    }
}
