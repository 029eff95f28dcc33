/*
 * Checks the lookup service against rows that the tests insert straight into the database. xUnit
 * builds a new instance for each test, so every test gets its own signed session and a fresh
 * 8-character code from the fields. Each test inserts rows keyed by that code and asserts that the
 * service's list, single-row and filtered queries return them. Where tables may hold other rows,
 * results are narrowed to the code, so data left by other runs doesn't matter; the inserted rows
 * are never removed. The last test follows a ledger account from empty, through a computed value
 * that isn't saved, to a stored one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WcfService.Services.TabelasRelacionamento;
using Xunit;

namespace Tests
{
    public class TabelasRelacionamentoTests
    {
        private readonly ITabelasRelacionamento tabelas = Stack.Signed<ITabelasRelacionamento>("TabelasRelacionamento");
        private readonly string code = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Takes the first column of each row of the first table, as strings.
        /// </summary>
        private static string[] First(DataSet dataSet)
        {
            return dataSet.Tables[0].Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray();
        }

        [Fact]
        public void EachPlainLookupReturnsTheRowsOfItsTable()
        {
            // Each entry pairs a table name with the GetAll method expected to list it. VALUES
            // (@p0) fills only the first column, so each table needs its key first and defaults
            // for the rest.
            var lookups = new Dictionary<string, Func<DataSet>>
            {
                ["condpagamentos"] = tabelas.GetAllCondPag, ["modospag"] = tabelas.GetAllModPag, ["paises"] = tabelas.GetAllPaises,
                ["familias"] = tabelas.GetAllFamiliasArtigos, ["tiposartigo"] = tabelas.GetAllTiposArtigos, ["marcas"] = tabelas.GetAllArtigosMarcas,
                ["modelos"] = tabelas.GetAllArtigosModelos, ["tiposfaltas"] = tabelas.GetAllTipoFaltas, ["tiposterceiros"] = tabelas.GetAllTipoTerceiro,
                ["tiposdocumentosvenda"] = tabelas.GetAllTipoDocumentosVenda, ["tiposdocumentoscompra"] = tabelas.GetAllTipoDocumentosCompra,
                ["bancos"] = tabelas.GetAllBancos, ["unidadesexploracao"] = tabelas.GetAllUnidadesExploracao, ["categorias"] = tabelas.GetAllCategorias,
                ["departamentos"] = tabelas.GetAllDepartamentos, ["tiposhoraextra"] = tabelas.GetAllTipoHoraExtra, ["ivas"] = tabelas.GetAllIvas,
                ["armazens"] = tabelas.GetAllArmazens, ["docvendasintegracaoartigos"] = tabelas.GetAllDocVendasIntegracaoArtigos,
                ["doccustosintegracaoartigos"] = tabelas.GetAllDocCustosIntegracaoArtigos,
            };
            foreach (var lookup in lookups)
            {
                Stack.Rows("INSERT INTO " + lookup.Key + " VALUES (@p0)", code);
                // The table name is the assertion message, so a failure names the lookup that
                // missed.
                Assert.True(First(lookup.Value()).Contains(code), lookup.Key);
            }
            // These tables need more than one value, or their methods take a filter, so they are
            // filled in one batch; || joins the F and B prefixes onto the code.
            Stack.Rows("INSERT INTO vendedores VALUES (@p0); INSERT INTO artigomoedas (artigo, moeda, unidade) VALUES (@p0, 'EUR', 'UN');"
                + "INSERT INTO transformacoesdocs VALUES (@p0, 'FA'); INSERT INTO doccustosintegracao (tipodoc) VALUES (@p0);"
                + "INSERT INTO docvendasintegracao (docorigemid, tipodoc) VALUES (1, @p0); INSERT INTO subfamilias VALUES ('F' || @p0, @p0, 'Sub');"
                + "INSERT INTO contasbancarias VALUES ('B' || @p0, @p0);", code);
            Assert.Contains(code, First(tabelas.GetAllVendedores()));
            Assert.Contains(code, First(tabelas.GetAllArtigosMoedas()));
            // Only the EUR row was inserted for this article, so the single-article query must
            // return exactly that currency.
            Assert.Equal(new[] { "EUR" }, tabelas.GetOneArtigosMoedas(code).Tables[0].Rows.Cast<DataRow>().Select(r => r["moeda"]));
            Assert.Contains(code, First(tabelas.GetAllTransformacoesDocs()));
            Assert.Contains(tabelas.GetAllDocCustosIntegracao().Tables[0].Rows.Cast<DataRow>(), r => r["tipodoc"].Equals(code));
            Assert.Contains(tabelas.GetAllDocVendasIntegracao().Tables[0].Rows.Cast<DataRow>(), r => r["tipodoc"].Equals(code));
            // The subfamily row has family F+code in its first column and code as codigo, so
            // filtering by the family returns just this code.
            Assert.Equal(new[] { code }, tabelas.GetAllSubFamiliasArtigos("F" + code).Tables[0].Rows.Cast<DataRow>().Select(r => r["codigo"]));
            Assert.Equal("Sub", tabelas.GetOneSubFamiliasArtigos("F" + code, code).Descricao);
            Assert.Equal(code, tabelas.GetOneFamiliasArtigos(code).Codigo);
            Assert.Equal(new[] { code }, First(tabelas.GetOnePaises(code)));
            Assert.Equal(new[] { "B" + code }, First(tabelas.GetAllContasBancarias("B" + code)));
        }

        [Fact]
        public void TipoDocumentosCctKeepsTheTypesThatMatchNatureKindAndParty()
        {
            // Four rows differ in one value each from c: o swaps the two flags, n has nature C,
            // and r has type RE.
            Stack.Rows("INSERT INTO tiposdocumentoscct VALUES (@p0 || 'c', '', 'D', 'FT', true, false), (@p0 || 'o', '', 'D', 'FT', false, true),"
                + " (@p0 || 'n', '', 'C', 'FT', false, false), (@p0 || 'r', '', 'D', 'RE', false, false)", code);
            // Takes nature, type and two flags, and keeps only this test's rows.
            Func<string, string, bool, bool, string[]> types = (n, t, c, o) => First(tabelas.GetAllTipoDocumentosCCT(n, t, c, o)).Where(x => x.StartsWith(code)).ToArray();

            // Empty strings and false flags filter nothing, so all four come back in key order.
            Assert.Equal(new[] { code + "c", code + "n", code + "o", code + "r" }, types("", "", false, false));
            // Nature D with type FT drops n (nature C) and r (type RE).
            Assert.Equal(new[] { code + "c", code + "o" }, types("D", "FT", false, false));
            // Only c has the first flag true.
            Assert.Equal(new[] { code + "c" }, types("", "", true, false));
            Assert.Equal(new[] { code + "o" }, types("D", "", false, true));
            // With both flags set, c and o both return even though each has only one flag true, so
            // the two flags widen the result rather than narrowing it.
            Assert.Equal(new[] { code + "c", code + "o" }, types("", "FT", true, true));
        }

        [Fact]
        public void SeriesAndCopiesAreThoseOfTheModuleTypeAndSeries()
        {
            // The values are module, type code, series, an empty column and the number of copies;
            // V, C and M appear to pick sales, purchase and current-account series.
            Stack.Rows("INSERT INTO series VALUES ('V', @p0, 'S1', '', 2), ('V', @p0, 'S2', '', 3), ('C', @p0, 'S3', '', 4), ('M', @p0, 'S4', '', 1)", code);

            // Both V rows are returned, and their first column is the type code, hence the code
            // twice.
            Assert.Equal(new[] { code, code }, First(tabelas.GetAllSeriesDocumentosVenda(code)));
            Assert.Equal(new[] { "3" }, First(tabelas.GetNumViasDocSeriesDocumentosVenda(code, "S2")));
            Assert.Equal(new[] { "4" }, First(tabelas.GetNumViasDocSeriesDocumentosCompra(code, "S3")));
            // S1 belongs to module V, so the purchase query for it finds nothing.
            Assert.Empty(First(tabelas.GetNumViasDocSeriesDocumentosCompra(code, "S1")));
            Assert.Equal(new object[] { "S3" }, tabelas.GetAllSeriesDocumentosCompra(code).Tables[0].Rows.Cast<DataRow>().Select(r => r["serie"]));
            Assert.Equal(new object[] { "S4" }, tabelas.GetAllSeriesTipoDocumentosCCT(code).Tables[0].Rows.Cast<DataRow>().Select(r => r["serie"]));
        }

        [Fact]
        public void IntegrationDocumentsAreThoseOfTheOriginDocument()
        {
            // A random origin keeps earlier runs' rows out; @p0 - 1 adds a neighbouring row that
            // must not match.
            int origin = new Random().Next(1000, int.MaxValue);
            Stack.Rows("INSERT INTO docvendasintegracao (docorigemid, tipodoc) VALUES (@p0, 'FA'), (@p0, 'NC'), (@p0 - 1, 'FA')", origin);

            Assert.Equal(new object[] { "FA", "NC" }, tabelas.GetAllDocVendasIntegracaoByDocOrigemId(origin).Tables[0].Rows.Cast<DataRow>().Select(r => r["tipodoc"]));
        }

        [Fact]
        public void LedgerAccountIsEmptyThenAutomaticThenStored()
        {
            // A root row for class Clientes, year 2026 and key Conta, with prefix 2111.
            Stack.Rows("INSERT INTO contascblraiz VALUES ('Clientes', '2026', @p0, 'Conta', '2111')", code);

            Assert.Equal("", tabelas.GetContaCBL("Clientes", "2026", code, "C1", "Conta"));
            // The automatic account is the root 2111 followed by entity C1, giving 2111C1; the
            // next Get still returns empty, so this call saves nothing.
            Assert.Equal("2111C1", tabelas.GetContaCBLAutomatica("Clientes", "2026", code, "C1", "Conta"));
            Assert.Equal("", tabelas.GetContaCBL("Clientes", "2026", code, "C1", "Conta"));
            // Set returns the same computed value and stores it, so the next Get finds it.
            Assert.Equal("2111C1", tabelas.SetContaCBLAutomatica("Clientes", "2026", code, "C1", "Conta"));
            Assert.Equal("2111C1", tabelas.GetContaCBL("Clientes", "2026", code, "C1", "Conta"));
            // Year 2025 has nothing stored, so the result is an empty string, not the 2026
            // account.
            Assert.Equal("", tabelas.GetContaCBL("Clientes", "2025", code, "C1", "Conta"));
        }
    }
}
