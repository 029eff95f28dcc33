/*
 * Tests current-account documents. Adding posts under the next number of the series and writes
 * lines to the text log. The external-number check requires entity, number, type and year to all
 * match. Attachments to current-account ("M") and purchase ("C") documents are stored in the
 * anexos table and as files under run/anexos.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using MotorIIObj.Flag;
using WcfService;
using WcfService.Services.AnexoService;
using WcfService.Services.ContasCorrentes;
using WcfService.Services.DocumentosCompras;
using Xunit;

namespace Tests
{
    public class ContasCorrentesTests
    {
        private readonly string code = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// The series is the test's own prefix, so numbering starts at 1. The 2026 date is the year
        /// CheckNumDocExterno is queried with.
        /// </summary>
        private MotorIIObj.Zalrodor.ContasCorrentes Document(string external)
        {
            return new MotorIIObj.Zalrodor.ContasCorrentes { TipoDoc = "ND", Serie = code, Entidade = "E" + code, NumDocExterno = external, Data = new DateTime(2026, 5, 1), Valor = 12.5 };
        }

        [Fact]
        public void AddPostsUnderTheNextNumberAndWritesTheTextLog()
        {
            IContasCorrentes contas = Stack.Signed<IContasCorrentes>("ContasCorrentes");
            // Numbers follow on within the series: the first Add gets 1, the second 2.
            Assert.Equal(1, contas.Add(Document("X1")));
            Assert.Equal(2, contas.Add(Document("X2")));

            // Log lines carry TipoDoc_Serie_Entidade as their key. The two Adds leave four such
            // lines, the first two being the start of Add and the engine call.
            string key = "ND_" + code + "_E" + code;
            string[] log = File.ReadAllLines(Path.Combine(Stack.Root, "run", "logs", "WcfService.log")).Where(l => l.Contains(key)).ToArray();
            Assert.Equal(4, log.Length);
            Assert.EndsWith(key + " -  Add Inicio ", log[0]);
            Assert.EndsWith(key + " -  MotorContasCorrentes.Add ", log[1]);
        }

        [Fact]
        public void CheckNumDocExternoIsTrueOnlyForThatNumberTypeAndYear()
        {
            IContasCorrentes contas = Stack.Signed<IContasCorrentes>("ContasCorrentes");
            contas.Add(Document("X9"));

            // True only when entity, external number, type and year all match. Changing just the
            // number (X8), the year (2025) or the type (NC) each gives false.
            Assert.True(contas.CheckNumDocExterno("E" + code, "X9", "ND", 2026));
            Assert.False(contas.CheckNumDocExterno("E" + code, "X8", "ND", 2026));
            Assert.False(contas.CheckNumDocExterno("E" + code, "X9", "ND", 2025));
            Assert.False(contas.CheckNumDocExterno("E" + code, "X9", "NC", 2026));
        }

        [Fact]
        public void AddAnexoAttachesToCurrentAccountAndPurchaseDocumentsAndWritesTheFile()
        {
            CookieContainer session = new CookieContainer();
            IAnexoService anexos = Stack.Signed<IAnexoService>("AnexoService", session);
            // Each client is handed the same cookie container as the signed-in attachment client,
            // so all three calls share one session.
            int account = Stack.Client<IContasCorrentes>("ContasCorrentes", session).Add(Document("X1"));
            int purchase = Stack.Client<IDocumentosCompras>("DocumentosCompras", session).Add(new DocumentoCompra { TipoDoc = "VF", Serie = code, Entidade = "F1", Data = DateTime.Today,
                Linhas = new[] { new LinhaDocumentoCompra { Artigo = "B1" } }.ToList() });

            // FilePath carries the file's bytes, not a path. Each payload is one distinct byte, so
            // the database rows and files can be told apart below.
            Assert.True(anexos.AddAnexo(new Anexo { Modulo = "M", TipoDoc = "ND", Serie = code, NumDoc = account, Filename = code + "m.txt", Extension = "txt", FilePath = new byte[] { 1 } }));
            Assert.True(anexos.AddAnexo(new Anexo { Modulo = "C", TipoDoc = "VF", Serie = code, NumDoc = purchase, Filename = code + "c.txt", Extension = "txt", FilePath = new byte[] { 2 } }));
            // The "x/" folder in the name is dropped: the file is looked for straight under
            // run/anexos below.
            Assert.True(anexos.CopyFile(new Anexo { Filename = "x/" + code + "copy.txt", FilePath = new byte[] { 3 } }));

            // Ordering by modulo puts the purchase attachment ("C") before the current-account one
            // ("M"). The number after each name is the first stored byte.
            Assert.Equal(new[] { "C " + code + "c.txt 2", "M " + code + "m.txt 1" },
                Stack.Rows("SELECT modulo, nome, conteudo FROM anexos WHERE serie = @p0 ORDER BY modulo", code).Select(r => r[0] + " " + r[1] + " " + ((byte[])r[2])[0]));
            Assert.Equal(new byte[] { 1, 2, 3 }, new[] { "m", "c", "copy" }.Select(f => File.ReadAllBytes(Path.Combine(Stack.Root, "run", "anexos", code + f + ".txt"))[0]));
        }

        [Fact]
        public void AddAnexoToAMissingDocumentIsAFaultThatNamesIt()
        {
            IAnexoService anexos = Stack.Signed<IAnexoService>("AnexoService");

            // The series is fresh, so document 1 exists in neither module. The two messages show
            // which kind of document was looked up.
            Exception account = Assert.ThrowsAny<Exception>(() => anexos.AddAnexo(new Anexo { Modulo = "M", TipoDoc = "ND", Serie = code, NumDoc = 1, Filename = code + ".txt", FilePath = new byte[1] }));
            Exception purchase = Assert.ThrowsAny<Exception>(() => anexos.AddAnexo(new Anexo { Modulo = "C", TipoDoc = "VF", Serie = code, NumDoc = 1, Filename = code + ".txt", FilePath = new byte[1] }));
            Assert.Contains("The current-account document ND " + code + "/1 does not exist.", account.Message);
            Assert.Contains("The document VF " + code + "/1 does not exist.", purchase.Message);
        }
    }
}
