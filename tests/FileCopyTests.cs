using System;
using System.IO;
using WcfService;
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
            Assert.True(Stack.Client<IFileCopy>("FileCopy").CopyFile(new Anexo { Filename = folders + name, FilePath = bytes }));

            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(Stack.Root, "run", "anexos", name)));
        }
    }
}
