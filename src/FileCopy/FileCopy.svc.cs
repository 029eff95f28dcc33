using MotorIIObj;
using StdBE100;
using StdPlatBS100;
using System.Configuration;
using System.IO;

namespace WcfService.Services.FileCopy
{
    public class FileCopy : IFileCopy
    {

        public bool CopyFile(Anexo anexo)
        {          
           
            string fullPath = ConfigurationManager.AppSettings["AnexoPath"];

            string filePath = Path.Combine(fullPath, Path.GetFileName(anexo.Filename));

            File.WriteAllBytes(filePath, anexo.FilePath);
            return true;
        }
    }
}
