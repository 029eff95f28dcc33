/*
 * Tests the customer, supplier, other-party, third-party bank account, other withholding and cost
 * centre services through signed sessions. Each test uses fresh 10-character codes so data from
 * other runs can't collide. Most tests add, edit and read back an entity, including lookups by tax
 * number and through filtered lists. The bank account test reads the table directly to see which
 * calls changed stored columns, and the last test checks the fault text and audit rows produced by
 * editing an unknown customer or supplier.
 */
using System;
using System.Data;
using System.Linq;
using MotorIIObj.Ellarix;
using MotorIIObj.Flag;
using MotorIIObj.Zalrodor;
using WcfService.Services.CentrosCusto;
using WcfService.Services.Clientes;
using WcfService.Services.ContasBancariasTerc;
using WcfService.Services.Fornecedores;
using WcfService.Services.OutrasRetencoes;
using WcfService.Services.OutrosTerceiros;
using Xunit;

namespace Tests
{
    public class TerceirosTests
    {
        private static string NewCode()
        {
            // Ten hex characters give a key distinct enough that a second one can serve as a
            // unique tax number.
            return Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>
        /// Returns each row's value in the named column, as strings.
        /// </summary>
        private static string[] Column(DataSet dataSet, string column)
        {
            return dataSet.Tables[0].Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();
        }

        [Fact]
        public void ClientesAddEditGetAndFilteredList()
        {
            IClientes clientes = Stack.Signed<IClientes>("Clientes");
            string code = NewCode(), nif = NewCode();
            clientes.Add(new Cliente { Codigo = code, Nome = "Ana " + code, NumContrib = nif, LinhaPrecos = 2, Desconto = 5 });
            // A second customer whose name shares the code, so it matches the same name filter,
            // but whose tax number differs by a b suffix.
            clientes.Add(new Cliente { Codigo = code + "b", Nome = "Rui " + code, NumContrib = nif + "b" });
            clientes.Edit(new Cliente { Codigo = code, Nome = "Ana Maria " + code, NumContrib = nif, LinhaPrecos = 3, Desconto = 7.5 });

            Cliente one = clientes.GetOne(code);
            // Every field the edit changed is checked, including the price line and the fractional
            // discount.
            Assert.Equal(new object[] { "Ana Maria " + code, nif, 3, 7.5 }, new object[] { one.Nome, one.NumContrib, one.LinhaPrecos, one.Desconto });
            Assert.Equal(code, clientes.GetOneByNIF(nif).Codigo);
            // An unknown code returns null, not a fault.
            Assert.Null(clientes.GetOne("missing" + code));
            // The middle argument matches part of the name, so both customers are returned,
            // ordered by code.
            Assert.Equal(new[] { code, code + "b" }, Column(clientes.GetAll("", code, ""), "codigo"));
            // The lower-case "rui " still finds Rui, so name matching ignores case.
            Assert.Equal(new[] { code + "b" }, Column(clientes.GetAll("", "rui " + code, ""), "codigo"));
            Assert.Equal(new[] { code }, Column(clientes.GetAll(code, "", nif), "codigo"));
            // Code and tax number must both match; nif+b belongs to the other customer, so nothing
            // is returned.
            Assert.Empty(Column(clientes.GetAll(code, "", nif + "b"), "codigo"));
        }

        [Fact]
        public void FornecedoresAddEditGetAndList()
        {
            IFornecedores fornecedores = Stack.Signed<IFornecedores>("Fornecedores");
            string code = NewCode();
            fornecedores.Add(new Fornecedor { Codigo = code, Nome = "Supplier", NumContrib = "N" + code });
            fornecedores.Edit(new Fornecedor { Codigo = code, Nome = "Supplier Two", NumContrib = "N" + code });

            Assert.Equal("Supplier Two", fornecedores.GetOne(code).Nome);
            Assert.Equal(code, fornecedores.GetOneByNIF("N" + code).Codigo);
            Assert.Null(fornecedores.GetOne("missing" + code));
            Assert.Contains(code, Column(fornecedores.GetAll(), "codigo"));
        }

        [Fact]
        public void OutrosTerceirosAddEditGetAndFilteredList()
        {
            IOutrosTerceiros terceiros = Stack.Signed<IOutrosTerceiros>("OutrosTerceiros");
            string code = NewCode();
            terceiros.Add(new MotorIIObj.OutrosTerceiros { Codigo = code, Nome = "Other", NumContrib = "N" + code });
            terceiros.Edit(new MotorIIObj.OutrosTerceiros { Codigo = code, Nome = "Other Two", NumContrib = "N" + code });

            Assert.Equal("Other Two", terceiros.GetOne(code).Nome);
            Assert.Equal(code, terceiros.GetOneByNIF("N" + code).Codigo);
            // Null filters are accepted and act as no filter.
            Assert.Contains(code, Column(terceiros.GetAll(null, null, null), "codigo"));
            // All three filters are given, and the mixed-case name still matches the edited
            // record.
            Assert.Equal(new[] { code }, Column(terceiros.GetAll("", "other TWO", "N" + code), "codigo"));
            Assert.Empty(Column(terceiros.GetAll(code, "", "N" + code + "b"), "codigo"));
        }

        [Fact]
        public void ContasBancariasTercAddsThenUpdatesOnlyAChangedIban()
        {
            IContasBancariasTerc contas = Stack.Signed<IContasBancariasTerc>("ContasBancariasTerc");
            string entity = NewCode();
            // Reads the stored IBAN directly; Single also asserts that this entity has exactly one
            // row.
            Func<string> iban = () => (string)Stack.Rows("SELECT iban FROM contasbancariasterc WHERE entidade = @p0", entity).Single()[0];

            Assert.True(contas.Add(new ContaBancariaTerc { TipoEntidade = "C", Entidade = entity, Conta = "1", Banco = "B", IBAN = "PT50 1" }));
            Assert.Equal("PT50 1", iban());
            // Adding the same entity and account again with a new IBAN updates the existing row
            // instead of adding a second one, or Single would throw.
            Assert.True(contas.Add(new ContaBancariaTerc { TipoEntidade = "C", Entidade = entity, Conta = "1", Banco = "B", IBAN = "PT50 2" }));
            Assert.Equal("PT50 2", iban());
            // Changes banco outside the service, so the next Add with an unchanged IBAN shows
            // whether the row is rewritten.
            Stack.Rows("UPDATE contasbancariasterc SET banco = 'kept' WHERE entidade = @p0 RETURNING 1", entity);
            Assert.True(contas.Add(new ContaBancariaTerc { TipoEntidade = "C", Entidade = entity, Conta = "1", Banco = "B", IBAN = "PT50 2" }));
            // banco is still "kept": with the same IBAN, Add reported success but left the row
            // alone.
            Assert.Equal("kept", Stack.Rows("SELECT banco FROM contasbancariasterc WHERE entidade = @p0", entity).Single()[0]);
        }

        [Fact]
        public void OutrasRetencoesAddGetAndList()
        {
            IOutrasRetencoes retencoes = Stack.Signed<IOutrasRetencoes>("OutrasRetencoes");
            string entity = NewCode();
            retencoes.Add(new OutraRetencao { TipoEntidade = "F", Entidade = entity, Retencao = "R1", Taxa = 2.5 });

            // GetOne takes the entity first and then its type.
            DataRow row = retencoes.GetOne(entity, "F").Tables[0].Rows.Cast<DataRow>().Single();
            // Taxa 2.5 must come back unchanged as a double.
            Assert.Equal(new object[] { "R1", 2.5 }, new[] { row["retencao"], row["taxa"] });
            Assert.Contains(entity, Column(retencoes.GetAll(), "entidade"));
        }

        [Fact]
        public void CentrosCustoAddEditGetAndList()
        {
            ICentrosCusto centros = Stack.Signed<ICentrosCusto>("CentrosCusto");
            string code = NewCode();
            centros.Add(new CentroCusto { Centro = code, Descricao = "One" });
            centros.Edit(new CentroCusto { Centro = code, Descricao = "Two" });

            Assert.Equal(new[] { "Two" }, Column(centros.GetOne(code), "descricao"));
            // GetOneObj needs only the key set on the object it is given.
            Assert.Equal("Two", centros.GetOneObj(new CentroCusto { Centro = code }).Descricao);
            Assert.Contains(code, Column(centros.GetAll(), "centro"));
        }

        [Fact]
        public void EditingAMissingCustomerOrSupplierIsAFaultWithTheErpMessage()
        {
            string code = NewCode();
            // Each service gets its own signed session.
            Exception customer = Assert.ThrowsAny<Exception>(() => Stack.Signed<IClientes>("Clientes").Edit(new Cliente { Codigo = code }));
            Exception supplier = Assert.ThrowsAny<Exception>(() => Stack.Signed<IFornecedores>("Fornecedores").Edit(new Fornecedor { Codigo = code }));

            Assert.Contains("The customer '" + code + "' does not exist.", customer.Message);
            Assert.Contains("The supplier '" + code + "' does not exist.", supplier.Message);
            // Counts audit rows of any class whose Argumentos starts with Exception: and contains
            // this code; two means one for each failed edit.
            Assert.Equal(2, Stack.Rows("SELECT 1 FROM \"dbo\".\"L_Registo\" WHERE \"Argumentos\" LIKE 'Exception: %' || @p0 || '%'", code).Count);
        }
    }
}
