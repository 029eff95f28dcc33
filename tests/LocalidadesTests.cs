/*
 * Exercises the country, district, municipality and parish services through signed sessions. Each
 * test adds a record, reads it back on its own and in the full list, deletes it, and then expects
 * the single lookup to return no rows. Keys come from a random code made once per run, so repeated
 * runs against the same database don't clash. The last test checks that adding a duplicate key and
 * deleting a missing one both fault, and that these failures leave exception rows in the audit
 * table.
 */
using System;
using System.Data;
using System.Linq;
using MotorIIObj;
using WcfService.Services.DistritoConcelhos;
using WcfService.Services.DistritoConcFreguesias;
using WcfService.Services.Distritos;
using WcfService.Services.Paises;
using Xunit;

namespace Tests
{
    public class LocalidadesTests
    {
        /// <summary>
        /// Eight hex characters from a new GUID, shared by every test in the class; the multi-part
        /// keys use it as the district and add the fixed parts M1 and P1.
        /// </summary>
        private static readonly string Code = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Single throws when the lookup returns zero rows or more than one, so this also asserts
        /// that the key is unique.
        /// </summary>
        private static object[] Row(DataSet dataSet)
        {
            return dataSet.Tables[0].Rows.Cast<DataRow>().Single().ItemArray;
        }

        /// <summary>
        /// True when some row holds exactly these values in the same column order, compared element
        /// by element with Equals.
        /// </summary>
        private static bool Lists(DataTable table, object[] row)
        {
            return table.Rows.Cast<DataRow>().Any(r => r.ItemArray.SequenceEqual(row));
        }

        [Fact]
        public void PaisesAddGetOneGetAllDelete()
        {
            IPaises paises = Stack.Signed<IPaises>("Paises");
            paises.Add(new Pais { Codigo = Code, Descricao = "Country" });
            // The expected array fixes the column order of the result: the code first, then the
            // description.
            Assert.Equal(new object[] { Code, "Country" }, Row(paises.GetOne(Code)));
            Assert.True(Lists(paises.GetAll(), new object[] { Code, "Country" }));
            paises.Delete(Code);
            // After Delete the single lookup still returns a DataSet, but its first table has no
            // rows.
            Assert.Empty(paises.GetOne(Code).Tables[0].Rows);
        }

        [Fact]
        public void DistritosAddGetOneGetAllDelete()
        {
            IDistritos distritos = Stack.Signed<IDistritos>("Distritos");
            distritos.Add(new Distrito { Codigo = Code, Descricao = "District" });
            Assert.Equal(new object[] { Code, "District" }, Row(distritos.GetOne(Code)));
            Assert.True(Lists(distritos.GetAll(), new object[] { Code, "District" }));
            distritos.Delete(Code);
            Assert.Empty(distritos.GetOne(Code).Tables[0].Rows);
        }

        [Fact]
        public void DistritoConcelhosAddGetOneGetAllDelete()
        {
            IDistritoConcelhos concelhos = Stack.Signed<IDistritoConcelhos>("DistritoConcelhos");
            // A municipality is keyed by district plus municipality, so GetOne and Delete take
            // both parts.
            concelhos.Add(new DistritoConcelho { Distrito = Code, Concelho = "M1", Descricao = "Municipality" });
            Assert.Equal(new object[] { Code, "M1", "Municipality" }, Row(concelhos.GetOne(Code, "M1")));
            Assert.True(Lists(concelhos.GetAll(), new object[] { Code, "M1", "Municipality" }));
            concelhos.Delete(Code, "M1");
            Assert.Empty(concelhos.GetOne(Code, "M1").Tables[0].Rows);
        }

        [Fact]
        public void DistritoConcFreguesiasAddGetOneGetAllDelete()
        {
            IDistritoConcFreguesias freguesias = Stack.Signed<IDistritoConcFreguesias>("DistritoConcFreguesias");
            // A parish needs all three key parts, with the district again taken from Code.
            freguesias.Add(new DistritoConcFreguesia { Distrito = Code, Concelho = "M1", Freguesia = "P1", Descricao = "Parish" });
            Assert.Equal(new object[] { Code, "M1", "P1", "Parish" }, Row(freguesias.GetOne(Code, "M1", "P1")));
            Assert.True(Lists(freguesias.GetAll(), new object[] { Code, "M1", "P1", "Parish" }));
            freguesias.Delete(Code, "M1", "P1");
            Assert.Empty(freguesias.GetOne(Code, "M1", "P1").Tables[0].Rows);
        }

        [Fact]
        public void AddingAnExistingKeyOrDeletingAMissingOneIsAFaultWithAnAuditRow()
        {
            IPaises paises = Stack.Signed<IPaises>("Paises");
            // The E prefix keeps this key apart from Code, which the Paises test adds and deletes.
            string code = "E" + Code;
            paises.Add(new Pais { Codigo = code, Descricao = "Country" });

            // The repeated add sets only the key; the fault message must mention a duplicate key.
            Assert.Contains("duplicate key", Assert.ThrowsAny<Exception>(() => paises.Add(new Pais { Codigo = code })).Message);
            paises.Delete(code);
            // The key was just deleted, so this second Delete must fault with the
            // country-not-found text.
            Assert.Contains("The country '" + code + "' does not exist.", Assert.ThrowsAny<Exception>(() => paises.Delete(code)).Message);
            // The count covers every Paises audit row starting with Exception:, not only rows for
            // this key, and two is expected: one for each fault above.
            Assert.Equal(2, Stack.Rows("SELECT 1 FROM \"dbo\".\"L_Registo\" WHERE \"Classe\" = 'Paises' AND \"Argumentos\" LIKE 'Exception: %'").Count);
        }
    }
}
