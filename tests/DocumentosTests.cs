/*
 * Tests sales and purchase documents built by one generic helper. It covers numbering within a
 * series, reading documents back, listing by entity, type and date range, all-or-nothing batch
 * adds, and the text printed into PDFs by the Standard and Crystal report engines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MotorIIObj.Flag;
using MotorIIObj.Mapa;
using WcfService.Services.DocumentosCompras;
using WcfService.Services.DocumentosVendas;
using Xunit;

namespace Tests
{
    public class DocumentosTests
    {
        /// <summary>
        /// The fixed date lets the listings use ranges that include or exclude every document added
        /// here.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 3, 10);

        private static string NewCode()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Builds an FA document with one line per item. Quantity is the line's index plus 2, and
        /// the unit price is always 1.5, so items "A1","A2" give A1 2 x 1.5 and A2 3 x 1.5.
        /// </summary>
        private static T Document<T, TLinha>(string serie, string entity, params string[] items) where T : Documento<TLinha>, new() where TLinha : LinhaDocumento, new()
        {
            return new T { TipoDoc = "FA", Serie = serie, Entidade = entity, Data = Day, Linhas = items.Select((a, i) => new TLinha { Artigo = a, Descricao = "Item " + a, Quantidade = i + 2, PrecoUnitario = 1.5 }).ToList() };
        }

        [Fact]
        public void VendasAddNumbersInTheSeriesAndReadsAndListsByCustomer()
        {
            IDocumentosVendas vendas = Stack.Signed<IDocumentosVendas>("DocumentosVendas");
            // A fresh series makes numbering start at 1, and a fresh customer means the listing
            // sees only these documents.
            string serie = NewCode(), customer = NewCode();
            Assert.Equal(1, vendas.Add(Document<DocumentoVenda, LinhaDocumentoVenda>(serie, customer, "A1", "A2")));
            Assert.Equal(2, vendas.Add(Document<DocumentoVenda, LinhaDocumentoVenda>(serie, customer, "A3")));

            DocumentoVenda one = vendas.GetOne("FA", serie, 1);
            Assert.Equal(new[] { "A1 2 1.5", "A2 3 1.5" }, one.Linhas.Select(l => l.Artigo + " " + l.Quantidade + " " + l.PrecoUnitario));
            Assert.Equal(new object[] { customer, Day }, new object[] { one.Entidade, one.Data });
            // A range from Day to Day includes documents dated Day. Another type (NC) and a later
            // range each give none.
            Assert.Equal(new[] { 1, 2 }, vendas.GetAllByCliente(customer, "FA", Day, Day).Select(d => d.NumDoc));
            Assert.Empty(vendas.GetAllByCliente(customer, "NC", Day, Day));
            Assert.Empty(vendas.GetAllByCliente(customer, "FA", Day.AddDays(1), Day.AddDays(9)));
        }

        [Fact]
        public void ComprasAddNumbersInTheSeriesAndReadsAndLists()
        {
            IDocumentosCompras compras = Stack.Signed<IDocumentosCompras>("DocumentosCompras");
            string serie = NewCode(), supplier = NewCode();
            Assert.Equal(1, compras.Add(Document<DocumentoCompra, LinhaDocumentoCompra>(serie, supplier, "B1")));

            Assert.Equal("B1", compras.GetOne("FA", serie, 1).Linhas.Single().Artigo);
            Assert.Equal(serie, compras.GetAllByFornecedor(supplier, "FA", Day.AddDays(-1), Day).Single().Serie);
            // GetAll is unfiltered and also returns other tests' documents, so only membership is
            // checked.
            Assert.Contains(compras.GetAll(), d => d.Serie == serie && d.Entidade == supplier);
        }

        [Fact]
        public void VendasBatchIsAllOrNone()
        {
            IDocumentosVendas vendas = Stack.Signed<IDocumentosVendas>("DocumentosVendas");
            string serie = NewCode();
            Assert.Equal(new List<int> { 1, 2 }, vendas.AddArr(new[] { Document<DocumentoVenda, LinhaDocumentoVenda>(serie, "C1", "A1"), Document<DocumentoVenda, LinhaDocumentoVenda>(serie, "C1", "A2") }));

            // The first document is valid, but the second has an empty item on its second line.
            // The fault names the line, type and entity.
            Exception fault = Assert.ThrowsAny<Exception>(() => vendas.AddArr(new[] { Document<DocumentoVenda, LinhaDocumentoVenda>(serie, "C1", "A3"), Document<DocumentoVenda, LinhaDocumentoVenda>(serie, "C1", "A4", "") }));
            Assert.Contains("Line 2 of the FA document of 'C1' has no item.", fault.Message);
            // Still two rows: the valid A3 document of the failed batch was not kept either.
            Assert.Equal(2, Stack.Rows("SELECT 1 FROM documentos WHERE serie = @p0", serie).Count);
        }

        [Fact]
        public void ComprasBatchIsAllOrNoneAndClosesTheCompany()
        {
            IDocumentosCompras compras = Stack.Signed<IDocumentosCompras>("DocumentosCompras");
            string serie = NewCode();
            Assert.Equal(new List<int> { 1, 2 }, compras.AddArr(new[] { Document<DocumentoCompra, LinhaDocumentoCompra>(serie, "F1", "B1"), Document<DocumentoCompra, LinhaDocumentoCompra>(serie, "F1", "B2") }));

            // A null item in the second document fails the whole batch.
            Assert.ThrowsAny<Exception>(() => compras.AddArr(new[] { Document<DocumentoCompra, LinhaDocumentoCompra>(serie, "F1", "B3"), Document<DocumentoCompra, LinhaDocumentoCompra>(serie, "F1", (string)null) }));
            Assert.Equal(2, Stack.Rows("SELECT 1 FROM documentos WHERE serie = @p0", serie).Count);
            // No connection to the demo database may remain idle inside a transaction after the
            // failure. Any other connection left so at that moment would also fail this check.
            Assert.Empty(Stack.Rows("SELECT 1 FROM pg_stat_activity WHERE datname = 'demo' AND state LIKE 'idle in transaction%'"));
        }

        [Fact]
        public void GetDocPdfAndGetDocCrystalPrintTheDocument()
        {
            string serie = NewCode();
            IDocumentosVendas vendas = Stack.Signed<IDocumentosVendas>("DocumentosVendas");
            int number = vendas.Add(Document<DocumentoVenda, LinhaDocumentoVenda>(serie, "C9", "A1", "A2"));
            // The stub report engine writes uncompressed WinAnsi text, so the drawn strings can be
            // found in the bytes read as ASCII.
            string pdf = Encoding.ASCII.GetString(vendas.GetDocPdf("FA", number, serie, ViaDocumento.Duplicado));
            Assert.StartsWith("%PDF", pdf);
            // Amounts use a decimal comma. A1 is 2 x 1,50 = 3,00, A2 is 3 x 1,50 = 4,50, and the
            // total is 7,50. GetDocPdf prints with the Standard engine.
            foreach (string text in new[] { "Document: FA " + serie + "/1", "Copy: Duplicado", "Entity: C9", "A1  Item A1  2 x 1,50 = 3,00", "A2  Item A2  3 x 1,50 = 4,50", "Total: 7,50", "Report engine: Standard" })
            {
                // The PDF content stream writes each drawn string as a literal in parentheses.
                Assert.Contains("(" + text + ")", pdf);
            }

            IDocumentosCompras compras = Stack.Signed<IDocumentosCompras>("DocumentosCompras");
            compras.Add(Document<DocumentoCompra, LinhaDocumentoCompra>(serie, "F9", "B1"));
            // The purchase document is read as number 1 of the same series, although a sale took
            // number 1 there too, and its B1 line is printed. So sales and purchases number
            // separately.
            string crystal = Encoding.ASCII.GetString(compras.GetDocCrystal("FA", 1, serie, ViaDocumento.Original));
            Assert.StartsWith("%PDF", crystal);
            Assert.Contains("(Report engine: Crystal)", crystal);
            Assert.Contains("(B1  Item B1  2 x 1,50 = 3,00)", crystal);
        }
    }
}
