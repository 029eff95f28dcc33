/*
 * Checks the audit rows that the authentication service writes to dbo.L_Registo, with the password
 * masked. It also checks that one client keeps one session id across calls, and that signing in to
 * an unknown company leaves an existing session signed out.
 */
using System;
using System.Linq;
using System.Net;
using WcfService.Services.Authentication;
using WcfService.Services.Paises;
using Xunit;

namespace Tests
{
    public class AuthenticationTests
    {
        /// <summary>
        /// Each test signs in under a fresh GUID user name, so this query sees only that test's
        /// rows.
        /// </summary>
        private const string Audit = "SELECT \"Classe\", \"Metodo\", \"Empresa\", \"Argumentos\", \"SessionId\" FROM \"dbo\".\"L_Registo\" WHERE \"Utilizador\" = @p0 ORDER BY \"Id\"";

        [Fact]
        public void AuthenticateWritesTheAuditRowWithTheDefaultCompanyAndTheSessionLastsForTheClient()
        {
            string user = "user" + Guid.NewGuid().ToString("N");
            IAuthentication client = Stack.Client<IAuthentication>("Authentication");
            client.Authenticate(user, "secret");
            // The second call writes a second row; its SessionId column (index 4) must equal the
            // first's.
            client.Authenticate(user, "secret");

            var rows = Stack.Rows(Audit, user);
            Assert.Equal(new object[] { "Authentication", "Authenticate", "DEMO", "username: " + user + ", password: ***" }, rows[0].Take(4));
            Assert.Equal(rows[0][4], rows[1][4]);
        }

        [Fact]
        public void AuthenticateByEmpresaOpensTheGivenCompanyAndWritesTheAuditRow()
        {
            string user = "user" + Guid.NewGuid().ToString("N");
            Stack.Client<IAuthentication>("Authentication").AuthenticateByEmpresa("DEMO", user, "secret");

            // AuthenticateByEmpresa appends the company to the logged argument text.
            Assert.Equal(new object[] { "Authentication", "AuthenticateByEmpresa", "DEMO", "username: " + user + ", password: ***, NomeEmpresa: DEMO" }, Stack.Rows(Audit, user)[0].Take(4));
        }

        [Fact]
        public void AuthenticateByEmpresaOfAnUnknownCompanyFailsAndLeavesTheSessionSignedOut()
        {
            CookieContainer session = new CookieContainer();
            IPaises paises = Stack.Signed<IPaises>("Paises", session);
            // Shares the cookie container with the signed-in client, so this failed sign-in acts
            // on the same session. The GetAll that follows must then fail.
            Exception fault = Assert.ThrowsAny<Exception>(() => Stack.Client<IAuthentication>("Authentication", session).AuthenticateByEmpresa("OTHER", "tester", "secret"));
            Assert.Contains("'OTHER'", fault.Message);
            Assert.ThrowsAny<Exception>(() => paises.GetAll());
        }
    }
}
