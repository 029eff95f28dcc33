/*
 * WCF service that forwards sales-document requests to an ERP engine and records each call. Every
 * method adds an L_Registo row through the shared AppADO context and builds a Permissao from the
 * session values Username, Empresa and isAdministrator. It then puts a fresh ErpBS into the
 * engine, opens the company with the session Password, delegates the call and closes the company.
 * On failure it logs the exception message, closes the company and throws a new Exception holding
 * only that message, so the caller loses the original type and stack trace.
 */
using ErpBS100;
using MotorIIObj;
using MotorIIObj.Flag;
using StdBE100;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Security.Policy;
using System.Web;
using System.Web.Script.Serialization;

namespace WcfService.Services.DocumentosVendas
{
    public class DocumentosVendas : IDocumentosVendas
    {
        /// <summary>
        /// Its MotorPRI is replaced by a new ErpBS in each method before the company is opened, so
        /// the open company belongs to the current call.
        /// </summary>
        MotorIIServ.DocumentoVendas.Flag MotorDocumentosVendas = new MotorIIServ.DocumentoVendas.Flag();

        /// <summary>
        /// One context serves the whole instance, and added rows stay pending until the next
        /// SaveChanges on it, even one made in another method.
        /// </summary>
        AppADO appADO = new AppADO();

        public int Add(MotorIIObj.Flag.DocumentoVenda obj)
        {
            // This entry row is not saved here: the first SaveChanges in the line loop writes it,
            // or the one after the loop if there are no lines. A null obj gives empty Argumentos.
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DocumentosVendas", Metodo = "Add", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = (obj != null) ? new JavaScriptSerializer().Serialize(obj) : "" });
            try
            {
                Permissao auxPerm = new Permissao();
                auxPerm.Utilizador = HttpContext.Current.Session["Username"].ToString();
                auxPerm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                // The unboxing cast throws if the session value is missing or not a bool; in this
                // method that happens inside the try, so the exception is logged.
                auxPerm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];
                MotorDocumentosVendas.MotorPRI = new ErpBS();
                MotorDocumentosVendas.MotorPRI.AbreEmpresaTrabalho(StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), auxPerm.Utilizador, HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);


                // Writes one row per document line, saved at once: a document with three lines
                // writes "linha 0", "linha 1", "linha 2". The first save also writes the pending
                // entry row.
                int idx = 0;
                foreach(LinhaDocumentoVenda linha in obj.Linhas)
                {
                    appADO.Registos.Add(new L_Registo { Data = DateTime.Now, Argumentos = "linha "+ idx.ToString(), Classe = "DocumentosVendas", Empresa = HttpContext.Current.Session["Empresa"].ToString(), Metodo = "Add", SessionId = HttpContext.Current.Session.SessionID, Utilizador = auxPerm.Utilizador });
                    appADO.SaveChanges();
                    idx++;
                }


                // Still needed when Linhas is empty, since no save ran in the loop and the entry
                // row would otherwise stay pending.
                appADO.SaveChanges();

                // The engine's result is returned unchanged, after the company is closed.
                int res = MotorDocumentosVendas.Add(obj, auxPerm);

                MotorDocumentosVendas.MotorPRI.FechaEmpresaTrabalho();
                return res;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DocumentosVendas", Metodo = "Add", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: "+e.Message });
                appADO.SaveChanges();
                MotorDocumentosVendas.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Creates a whole array of documents inside one ERP transaction, so the batch is committed
        /// or undone together.
        /// </summary>
        public List<int> AddArr(MotorIIObj.Flag.DocumentoVenda[] obj)
        {
            // MaxJsonLength is raised to int.MaxValue so a large array does not exceed the
            // serializer's default length limit. This entry row is saved immediately, before any
            // ERP work starts.
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DocumentosVendas", Metodo = "AddArr", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Obj[]: " + new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Serialize(obj) });
            appADO.SaveChanges();
            try
            {
                Permissao auxPerm = new Permissao();
                auxPerm.Utilizador = HttpContext.Current.Session["Username"].ToString();
                auxPerm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                auxPerm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];
                MotorDocumentosVendas.MotorPRI = new ErpBS();
                MotorDocumentosVendas.MotorPRI.AbreEmpresaTrabalho(StdBETipos.EnumTipoPlataforma.tpEmpresarial, auxPerm.Empresa, auxPerm.Utilizador, HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);

                // The transaction has to start after the company is opened and before any document
                // is added; TerminaTransaccao runs only if the engine's AddArr returns without
                // throwing.
                MotorDocumentosVendas.MotorPRI.IniciaTransaccao();
                List<int> res = MotorDocumentosVendas.AddArr(obj, auxPerm);
                MotorDocumentosVendas.MotorPRI.TerminaTransaccao();
                MotorDocumentosVendas.MotorPRI.FechaEmpresaTrabalho();
                return res;
            }
            catch (Exception e)
            {

                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DocumentosVendas", Metodo = "AddArr", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: " + e.Message });
                appADO.SaveChanges();
                // Undoes every document this batch already added before the failure, then closes
                // the company.
                MotorDocumentosVendas.MotorPRI.DesfazTransaccao();
                MotorDocumentosVendas.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the PDF bytes the engine produces for one document, identified by type, series,
        /// number and copy.
        /// </summary>
        public byte[] GetDocPdf(string tipoDoc, int numDoc, string serie, MotorIIObj.Mapa.ViaDocumento numVia)
        {
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DocumentosVendas", Metodo = "GetDocPdf", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa=HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "TipoDoc: " + tipoDoc + ", NumDoc: " + numDoc + ", Serie: " + serie + ", NumVia: " + numVia});
            appADO.SaveChanges();

            // InsereLog writes to the text file only when the Logs app setting is non-empty. The
            // prefix type_series_number, for example "FA_A_12", lets the trace lines of one
            // request be matched.
            Logs.InsereLog(tipoDoc +'_'+serie+'_'+numDoc.ToString()+" - A seguir ao L_Registos");

            // Built before the try, so an exception from a missing session value reaches the
            // caller without an exception row or a company close.
            Permissao auxPerm = new Permissao();
            auxPerm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            auxPerm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            auxPerm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];
            try
            {
                MotorDocumentosVendas.MotorPRI = new ErpBS();
                Logs.InsereLog(tipoDoc + '_' + serie + '_' + numDoc.ToString() + " - Vai abrir empresa");
                // Each step is traced before and after, so the file log shows how far a failing
                // request got.
                MotorDocumentosVendas.MotorPRI.AbreEmpresaTrabalho(StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), auxPerm.Utilizador, HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                Logs.InsereLog(tipoDoc + '_' + serie + '_' + numDoc.ToString() + " - Abriu empresa");
                byte[] res = MotorDocumentosVendas.GetDocPdf(tipoDoc, numDoc, serie, numVia, auxPerm, false);
                Logs.InsereLog(tipoDoc + '_' + serie + '_' + numDoc.ToString() + " - getDocPDF feito");
                MotorDocumentosVendas.MotorPRI.FechaEmpresaTrabalho();
                return res;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DocumentosVendas", Metodo = "GetDocPdf", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: " + e.Message });
                appADO.SaveChanges();
                MotorDocumentosVendas.MotorPRI.DesfazTransaccao();
                MotorDocumentosVendas.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Reads one sales document by type, series and number and returns the engine's object as
        /// is.
        /// </summary>
        public MotorIIObj.Flag.DocumentoVenda GetOne(string tipoDoc, string serie, int numDoc)
        {
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DocumentosVendas", Metodo = "GetOne", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "TipoDoc: " + tipoDoc + ", NumDoc: "+numDoc+", Serie: "+serie  });
            appADO.SaveChanges();
            // Declared outside the try so it can be returned after it. The catch always throws, so
            // aux is assigned on every path that reaches the return.
            MotorIIObj.Flag.DocumentoVenda aux;
            try
            {
                Permissao auxPerm = new Permissao();
                auxPerm.Utilizador = HttpContext.Current.Session["Username"].ToString();
                auxPerm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                auxPerm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];
                MotorDocumentosVendas.MotorPRI = new ErpBS();
                // The username passed here is the same session value stored in auxPerm.Utilizador.
                MotorDocumentosVendas.MotorPRI.AbreEmpresaTrabalho(StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                aux = MotorDocumentosVendas.GetOne(tipoDoc, serie, numDoc, auxPerm);
                MotorDocumentosVendas.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception e)
            {
                // Logged and saved before closing the company, so the row is written even if the
                // close fails.
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DocumentosVendas", Metodo = "GetOne", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: " + e.Message });
                appADO.SaveChanges();
                MotorDocumentosVendas.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
            return aux;
        }

        /// <summary>
        /// Lists one customer's documents of a given type between two dates, passed unchanged to
        /// the engine. DocumentoVenda resolves through the MotorIIObj.Flag import.
        /// </summary>
        public List<DocumentoVenda> GetAllByCliente(string cliente, string tipoDoc, DateTime dataInicial, DateTime dataFinal)
        {
            // The dates go into the log text through DateTime's default ToString, so their format
            // follows the server culture.
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DocumentosVendas", Metodo = "GetAllByCliente", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Cliente: " + cliente + ", TipoDoc: "+tipoDoc+", dataInicial: "+dataInicial+", dataFinal: "+dataFinal });
            appADO.SaveChanges();
            List<MotorIIObj.Flag.DocumentoVenda> aux;
            try
            {
                Permissao auxPerm = new Permissao();

                auxPerm.Utilizador = HttpContext.Current.Session["Username"].ToString();
                auxPerm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                auxPerm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];


                MotorDocumentosVendas.MotorPRI = new ErpBS();
                MotorDocumentosVendas.MotorPRI.AbreEmpresaTrabalho(StdBETipos.EnumTipoPlataforma.tpEmpresarial, auxPerm.Empresa, auxPerm.Utilizador, HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                aux = MotorDocumentosVendas.GetAllByCliente(cliente, tipoDoc, dataInicial, dataFinal, auxPerm);
                MotorDocumentosVendas.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DocumentosVendas", Metodo = "GetAllByCliente", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: " + e.Message });
                appADO.SaveChanges();
                MotorDocumentosVendas.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }

            // Returned only after the company is closed, since the catch rethrows on any failure.
            return aux;
        }
    }
}
