using System;
using System.Linq;
using WcfService.Services.Authentication;
using Xunit;

namespace Tests
{
    public class AuthenticationTests
    {
        private const string Audit = "SELECT \"Classe\", \"Metodo\", \"Empresa\", \"Argumentos\", \"SessionId\" FROM \"dbo\".\"L_Registo\" WHERE \"Utilizador\" = @p0 ORDER BY \"Id\"";

        [Fact]
        public void AuthenticateWritesTheAuditRowWithTheDefaultCompanyAndTheSessionLastsForTheClient()
        {
            string user = "user" + Guid.NewGuid().ToString("N");
            IAuthentication client = Stack.Client<IAuthentication>("Authentication");
            client.Authenticate(user, "secret");
            client.Authenticate(user, "secret");

            var rows = Stack.Rows(Audit, user);
            Assert.Equal(new object[] { "Authentication", "Authenticate", "DEMO", "username: " + user + ", password: ***" }, rows[0].Take(4));
            Assert.Equal(rows[0][4], rows[1][4]);
        }

        [Fact]
        public void AuthenticateByEmpresaWritesTheAuditRowWithTheGivenCompany()
        {
            string user = "user" + Guid.NewGuid().ToString("N");
            Stack.Client<IAuthentication>("Authentication").AuthenticateByEmpresa("OTHER", user, "secret");

            Assert.Equal(new object[] { "Authentication", "AuthenticateByEmpresa", "OTHER", "username: " + user + ", password: ***, NomeEmpresa: OTHER" }, Stack.Rows(Audit, user)[0].Take(4));
        }
    }
}
