/*
 * Checks through the running service that a signed-in CopyFile stores the bytes under run/anexos
 * with only the bare file name kept. It also checks that a client without a session gets a fault
 * and no file is written.
 */
using System;
using System.IO;
using WcfService;
using WcfService.Services.AnexoService;
using WcfService.Services.FileCopy;
using Xunit;

namespace Tests
{
    public class FileCopyTests
    {
        [Theory]
        [InlineData("")]
        [InlineData("../../elsewhere/")]
        public void CopyFileWritesTheBytesIntoAnexoPathUnderTheFileName(string folders)
        {
            string name = Guid.NewGuid().ToString("N") + ".txt";
            byte[] bytes = { 1, 2, 3, 250 };
            Assert.True(Stack.Signed<IFileCopy>("FileCopy").CopyFile(new Anexo { Filename = folders + name, FilePath = bytes }));

            // Any folder part of Filename is expected to be dropped, so the path is built from the
            // bare name only.
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(Stack.Root, "run", "anexos", name)));
        }

        [Fact]
        public void CopyFileOutsideASignedSessionFailsAndWritesNothing()
        {
            string name = Guid.NewGuid().ToString("N") + ".txt";
            // Both the FileCopy service and AnexoService's CopyFile are called without
            // Authenticate, and each must throw.
            Assert.ThrowsAny<Exception>(() => Stack.Client<IFileCopy>("FileCopy").CopyFile(new Anexo { Filename = name, FilePath = new byte[1] }));
            Assert.ThrowsAny<Exception>(() => Stack.Client<IAnexoService>("AnexoService").CopyFile(new Anexo { Filename = name, FilePath = new byte[1] }));

            Assert.False(File.Exists(Path.Combine(Stack.Root, "run", "anexos", name)));
        }
    }
}
