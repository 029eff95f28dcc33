/*
 * Stores an attachment's bytes in the folder named by the AnexoPath app setting. AddAnexo also
 * registers the attachment with an ERP engine picked by the module code, while CopyFile only
 * writes the file. Both methods read the caller from the ASP.NET session. AddAnexo opens one
 * company, shares it between the current-account and purchase-document engines, and closes it in a
 * finally block.
 */
using MotorIIObj;
using StdBE100;
using StdPlatBS100;
using System;
using System.Configuration;
using System.IO;
using System.Web;

namespace WcfService.Services.AnexoService
{
    public class AnexoService : IAnexoService
    {

        public bool AddAnexo(Anexo anexo)
        { 
            // Built from session values before any company is opened; a missing key makes ToString
            // or the bool cast throw.
            var perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            MotorIIServ.ContasCorrentes.Flag MotorContasCorrentes = new MotorIIServ.ContasCorrentes.Flag();
            MotorIIServ.DocumentoCompras.Flag MotorDocumentoCompra = new MotorIIServ.DocumentoCompras.Flag();

            MotorContasCorrentes.MotorPRI = new ErpBS100.ErpBS();

            MotorContasCorrentes.MotorPRI.AbreEmpresaTrabalho(StdBETipos.EnumTipoPlataforma.tpProfissional,
                HttpContext.Current.Session["Empresa"].ToString(),
                HttpContext.Current.Session["Username"].ToString(),
                HttpContext.Current.Session["Password"].ToString());

            // Both engines use the same ErpBS, so the one AbreEmpresaTrabalho call serves either
            // branch of the switch.
            MotorDocumentoCompra.MotorPRI = MotorContasCorrentes.MotorPRI;

            try
            {
                var anexoFlag = new MotorIIObj.Anexo();
                anexoFlag.Modulo = anexo.Modulo;
                anexoFlag.Extension = anexo.Extension;
                anexoFlag.Serie = anexo.Serie;
                anexoFlag.TipoDoc = anexo.TipoDoc;
                anexoFlag.NumDoc = anexo.NumDoc;
                anexoFlag.FileName = anexo.Filename;
                anexoFlag.FilePath = anexo.FilePath;

                string fullPath = ConfigurationManager.AppSettings["AnexoPath"];

                // GetFileName drops any directory the client sent, so docs\a.pdf is written as
                // a.pdf directly under AnexoPath, replacing any file with that name.
                string filePath = Path.Combine(fullPath, Path.GetFileName(anexo.Filename));

                // FilePath holds the content bytes, not a path; because the write comes before the
                // engine call, the file stays on disk if registration throws.
                File.WriteAllBytes(filePath, anexo.FilePath);

                // 'M' goes to the current-account engine and 'C' to the purchase-document engine;
                // any other code registers nothing yet still returns true.
                switch (anexo.Modulo)
                {
                    case "M":
                        MotorContasCorrentes.AddAnexo(perm, anexoFlag);    
                        break;
                    case "C":
                        MotorDocumentoCompra.AddAnexo(perm, anexoFlag);
                        break;
                    default:
                        break;
                }
            }
            finally
            {
                MotorContasCorrentes.MotorPRI.FechaEmpresaTrabalho();
                MotorDocumentoCompra.MotorPRI.FechaEmpresaTrabalho();
            }

            return true;
        }


        public bool CopyFile(Anexo anexo)
        {          
            if (HttpContext.Current.Session["Username"] == null)
            {
                throw new Exception("The session is not authenticated.");
            }
           
            string fullPath = ConfigurationManager.AppSettings["AnexoPath"];

            string filePath = Path.Combine(fullPath, Path.GetFileName(anexo.Filename));

            File.WriteAllBytes(filePath, anexo.FilePath);
            return true;
        }
    }
}
