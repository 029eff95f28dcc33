/*
 * Tests the item service. They cover adding and editing items, the filters of GetAll, stock and
 * price rows written straight into the database, a customer's suggested prices, and the open/close
 * company calls with their audit rows. xUnit builds a new class instance for each test, so each
 * test works under its own random code prefix in the shared database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using MotorIIObj.Flag;
using WcfService;
using WcfService.Services.Artigos;
using WcfService.Services.Clientes;
using Xunit;

namespace Tests
{
    public class ArtigosTests
    {
        /// <summary>
        /// Every code, description and family below carries this 8-character prefix, so rows from
        /// other tests or earlier runs don't match the assertions.
        /// </summary>
        private readonly string code = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Reads the "codigo" column of the first table in the order the service returned it, so
        /// the list assertions also check ordering.
        /// </summary>
        private static string[] Codes(DataSet dataSet)
        {
            return dataSet.Tables[0].Rows.Cast<DataRow>().Select(r => r["codigo"].ToString()).ToArray();
        }

        [Fact]
        public void AddEditGetOneAndFilteredList()
        {
            IArtigos artigos = Stack.Signed<IArtigos>("Artigos");
            artigos.Add(new Artigo { Codigo = code + "1", Descricao = "Blue pen " + code, Familia = "F" + code, Unidade = "UN" });
            artigos.Add(new Artigo { Codigo = code + "2", Descricao = "Red pen " + code, Familia = "G" + code, Unidade = "UN" });
            // Edit replaces every field of item 2: family G becomes F, unit UN becomes CX, and the
            // item is marked Anulado. That is why the filtered lists below see it under family F.
            artigos.Edit(new Artigo { Codigo = code + "2", Descricao = "Red pen " + code, Familia = "F" + code, Unidade = "CX", Anulado = true });

            Artigo one = artigos.GetOne(code + "2");
            Assert.Equal(new object[] { "F" + code, "CX", true }, new object[] { one.Familia, one.Unidade, one.Anulado });
            // Both descriptions contain "pen " plus the prefix. The empty family and the null
            // third argument narrow nothing, so both items come back.
            Assert.Equal(new[] { code + "1", code + "2" }, Codes(artigos.GetAll("pen " + code, "", null)));
            // "red PEN" still matches "Red pen", so the description filter ignores case, and
            // family F now holds only item 2 among the red ones.
            Assert.Equal(new[] { code + "2" }, Codes(artigos.GetAll("red PEN " + code, "F" + code, null)));
            // The prefix matches both codes and both descriptions, and both are in family F after
            // the edit. False for the third argument leaves out item 2, the only one with Anulado
            // set.
            Assert.Equal(new[] { code + "1" }, Codes(artigos.GetAll(code, "F" + code, false)));
            // No item with suffix 3 was added, so Edit must fail with a message naming the code.
            Assert.Contains("The item '" + code + "3' does not exist.", Assert.ThrowsAny<Exception>(() => artigos.Edit(new Artigo { Codigo = code + "3" })).Message);
        }

        [Fact]
        public void StockPricesAndTheSuggestedPriceForACustomer()
        {
            CookieContainer session = new CookieContainer();
            IArtigos artigos = Stack.Signed<IArtigos>("Artigos", session);
            Stack.Client<IClientes>("Clientes", session).Add(new Cliente { Codigo = code, Nome = "Customer", LinhaPrecos = 3, Desconto = 10 });
            // @p0 || 'b' is PostgreSQL string concatenation, giving a second item, prefix+"b". Its
            // six prices are ten times those of the first item: 1 to 6 against 10 to 60.
            Stack.Rows("INSERT INTO artigosarmazens VALUES (@p0, 'A1', 5), (@p0, 'A2', 7);"
                + " INSERT INTO artigomoedas VALUES (@p0, 'EUR', 'UN', 1, 2, 3, 4, 5, 6), (@p0 || 'b', 'EUR', 'UN', 10, 20, 30, 40, 50, 60)", code);

            Assert.Equal(new[] { "A1 5", "A2 7" }, artigos.GetStock(code).Tables[0].Rows.Cast<DataRow>().Select(r => r["armazem"] + " " + r["stock"]));
            DataRow prices = artigos.GetPrecos(code).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "EUR", "UN", 1.0, 6.0 }, new[] { prices["moeda"], prices["unidade"], prices["pvp1"], prices["pvp6"] });
            // PVP5 of the EUR/UN row is 5. No USD row exists, so that call yields 0 rather than a
            // fault. PVP7 is outside the six price columns and is a fault.
            Assert.Equal(5, artigos.GetPrecoArtigo(code, "EUR", "UN", "PVP5"));
            Assert.Equal(0, artigos.GetPrecoArtigo(code, "USD", "UN", "PVP5"));
            Assert.Contains("'PVP7' does not exist", Assert.ThrowsAny<Exception>(() => artigos.GetPrecoArtigo(code, "EUR", "UN", "PVP7")).Message);

            // Preco echoes the 2.5 passed in. PrecoSugerido is 3.0, the pvp3 value picked by the
            // customer's LinhaPrecos of 3, and Desconto is the customer's 10.
            ArtigoAUX suggested = artigos.GetPrecoSugerido(code, "EUR", "UN", code, 2.5, 4);
            Assert.Equal(new object[] { code, "UN", 2.5, 3.0, 10.0 }, new object[] { suggested.CodArtigo, suggested.Unidade, suggested.Preco, suggested.PrecoSugerido, suggested.Desconto });
            // For each item Preco is the PVP1 asked for (1 and 10), PrecoSugerido is still the
            // customer's pvp3 (3 and 30), and the discount stays 10.
            List<ArtigoAUX> list = artigos.GetPrecosTotalList(new List<string> { code, code + "b" }, code, "EUR", "UN", "PVP1");
            Assert.Equal(new[] { "1 3 10", "10 30 10" }, list.Select(a => a.Preco + " " + a.PrecoSugerido + " " + a.Desconto));
        }

        [Fact]
        public void AbreEmpresaKeepsTheCompanyForTheFollowingCallsUntilFechaEmpresa()
        {
            // The client is not signed in through Stack.Signed, so the company comes only from
            // AbreEmpresa.
            IArtigos artigos = Stack.Client<IArtigos>("Artigos", new CookieContainer());
            Assert.Contains("'NOPE' does not exist", Assert.ThrowsAny<Exception>(() => artigos.AbreEmpresa("NOPE", "u", "p")).Message);
            artigos.AbreEmpresa("DEMO", "user" + code, "p");
            // This test adds no item under the prefix, so an open company gives null rather than a
            // fault.
            Assert.Null(artigos.GetOne(code));
            artigos.FechaEmpresa();
            Assert.ThrowsAny<Exception>(() => artigos.GetOne(code));

            // The NOPE attempt ran under user "u", and the GetOne that failed after FechaEmpresa
            // adds no row for this user. That leaves exactly three audit rows, in call order.
            Assert.Equal(new object[] { "AbreEmpresa", "GetOne", "FechaEmpresa" }, Stack.Rows("SELECT \"Metodo\" FROM \"dbo\".\"L_Registo\" WHERE \"Utilizador\" = @p0 ORDER BY \"Id\"", "user" + code).Select(r => r[0]));
        }
    }
}
