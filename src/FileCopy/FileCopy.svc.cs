/*
 * Writes an attachment's bytes into the AnexoPath folder under its bare file name, refusing the
 * call when the session has no Username.
 */
using MotorIIObj;
using StdBE100;
using StdPlatBS100;
using System;
using System.Configuration;
using System.IO;
using System.Web;

namespace WcfService.Services.FileCopy
{
    public class FileCopy : IFileCopy
    {

        public bool CopyFile(Anexo anexo)
        {          
            if (HttpContext.Current.Session["Username"] == null)
            {
                throw new Exception("The session is not authenticated.");
            }
           
            string fullPath = ConfigurationManager.AppSettings["AnexoPath"];

            // Only the name part of Filename is kept, so any directory the client sent is ignored.
            string filePath = Path.Combine(fullPath, Path.GetFileName(anexo.Filename));

            File.WriteAllBytes(filePath, anexo.FilePath);
            return true;
        }
    }
}
