/*
 * Forwards purchase-document requests to a MotorIIServ.DocumentoCompras.Flag engine, using values
 * held in the caller's ASP.NET session. The requests are single and batch add, lookup by type,
 * series and number, full listing, listing by supplier and date range, and rendering a document to
 * bytes. Each method saves an audit L_Registo row, builds a Permissao from the session, assigns a
 * new ErpBS to the engine and opens the company with the session credentials. It then calls the
 * engine and closes the company. If a step inside the try fails, a second row with the exception
 * message is saved, the company is closed and a new Exception with only that message is thrown.
 * AddArr is the only method that wraps the engine call in an ERP transaction, which it ends on
 * success and undoes on failure.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Web;
using System.Web.Script.Serialization;

namespace WcfService.Services.DocumentosCompras
{
    /// <summary>
    /// HttpContext.Current.Session must hold Username, Empresa, Password and a boxed bool
    /// isAdministrator. A missing Username or Empresa throws while the request row is still being
    /// built, so nothing is logged for that call.
    /// </summary>
    public class DocumentosCompras : IDocumentosCompras
    {
        /// <summary>
        /// This engine object lives as long as this service instance; each method assigns it a new
        /// ErpBS in MotorPRI before calling AbreEmpresaTrabalho.
        /// </summary>
        private MotorIIServ.DocumentoCompras.Flag MotorDocumentosCompras = new MotorIIServ.DocumentoCompras.Flag();
        /// <summary>
        /// All methods share this audit context, and each SaveChanges commits the row just added,
        /// apart from any ERP work.
        /// </summary>
        AppADO appADO = new AppADO();

        #region Methods

        /// <summary>
        /// Returns the engine's int unchanged. No IniciaTransaccao call is made here, unlike in
        /// AddArr.
        /// </summary>
        public int Add(MotorIIObj.Flag.DocumentoCompra obj)
        {
            // A null obj is logged as just "obj:"; otherwise the row holds obj.ToString().
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "DocumentosCompras",
                Metodo = "Add",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "obj:" + obj
            });

            // The request row is committed before the ERP work, so it stays on record even if the
            // engine call throws.
            appADO.SaveChanges();

            try
            {
                // Permissao is built inside the try, so a missing or non-bool isAdministrator ends
                // up as an exception row. GetDocPdf and GetDocCrystal build it before the try,
                // where the same error propagates without an exception row.
                MotorIIObj.Permissao Permissao = new MotorIIObj.Permissao();
                Permissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
                Permissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                Permissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

                MotorDocumentosCompras.MotorPRI = new ErpBS100.ErpBS();
                MotorDocumentosCompras.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);

                int rslt = MotorDocumentosCompras.Add(obj, Permissao);
                // The company is closed before the result is returned; the catch closes it as
                // well, so both exit paths reach FechaEmpresaTrabalho.
                MotorDocumentosCompras.MotorPRI.FechaEmpresaTrabalho();
                return rslt;
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "DocumentosCompras",
                    Metodo = "Add",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception:" + ex.Message
                });
                appADO.SaveChanges();
                MotorDocumentosCompras.MotorPRI.FechaEmpresaTrabalho();
                // Only the message survives; callers lose the original exception type, inner
                // exception and stack trace.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds several documents inside one ERP transaction and returns one integer per item from
        /// the engine. The audit row records the documents as JSON.
        /// </summary>
        public List<int> AddArr(MotorIIObj.Flag.DocumentoCompra[] obj)
        {
            // The request row stores the whole array as JSON. MaxJsonLength is raised to
            // int.MaxValue because JavaScriptSerializer throws when its output passes its default
            // limit, which a large batch can reach. Serialize runs before the try, so any
            // serialization error propagates without an exception row.
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "DocumentosCompras",
                Metodo = "AddArr",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "obj[]:" + new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Serialize(obj)
            });

            appADO.SaveChanges();

            try
            {
                MotorIIObj.Permissao Permissao = new MotorIIObj.Permissao();
                Permissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
                Permissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                Permissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

                MotorDocumentosCompras.MotorPRI = new ErpBS100.ErpBS();
                MotorDocumentosCompras.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // The transaction starts after the company is open and before the engine call, so
                // every document that AddArr handles belongs to it.
                MotorDocumentosCompras.MotorPRI.IniciaTransaccao();
                // The engine returns one int per input document. If any document throws,
                // TerminaTransaccao is skipped and no partial list is returned.
                List<int> VarReturn = MotorDocumentosCompras.AddArr(obj, Permissao);
                // TerminaTransaccao runs before FechaEmpresaTrabalho. If it throws, control
                // reaches the catch, which calls DesfazTransaccao.
                MotorDocumentosCompras.MotorPRI.TerminaTransaccao();
                MotorDocumentosCompras.MotorPRI.FechaEmpresaTrabalho();
                return VarReturn;
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "DocumentosCompras",
                    Metodo = "AddArr",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception:" + ex.Message
                });
                // The exception row is saved before DesfazTransaccao, so it stays recorded
                // whatever the ERP rollback does.
                appADO.SaveChanges();
                // Rolls back the whole batch and closes the company. If the failure came before
                // IniciaTransaccao, there is no transaction to undo.
                MotorDocumentosCompras.MotorPRI.DesfazTransaccao();
                MotorDocumentosCompras.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// The lookup key is document type, series and number, passed to the engine in that order,
        /// and the engine's object is returned as it comes.
        /// </summary>
        public MotorIIObj.Flag.DocumentoCompra GetOne(String TipoDoc, String Serie, Int32 NumDoc)
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "DocumentosCompras",
                Metodo = "GetOne",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "TipoDoc:" + TipoDoc + ", Serie: " + Serie + ", NumDoc: " + NumDoc
            });

            appADO.SaveChanges();

            try
            {
                MotorIIObj.Permissao Permissao = new MotorIIObj.Permissao();
                Permissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
                Permissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                Permissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

                MotorDocumentosCompras.MotorPRI = new ErpBS100.ErpBS();
                MotorDocumentosCompras.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                MotorIIObj.Flag.DocumentoCompra obj = MotorDocumentosCompras.GetOne(TipoDoc, Serie, NumDoc, Permissao);
                MotorDocumentosCompras.MotorPRI.FechaEmpresaTrabalho();
                return obj;
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "DocumentosCompras",
                    Metodo = "GetOne",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + ex.Message
                });
                appADO.SaveChanges();
                MotorDocumentosCompras.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// The engine builds the list with Permissao as its only input; no filtering happens here.
        /// </summary>
        public List<MotorIIObj.Flag.DocumentoCompra> GetAll()
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "DocumentosCompras",
                Metodo = "GetAll",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = ""
            });

            appADO.SaveChanges();

            try
            {
                MotorIIObj.Permissao Permissao = new MotorIIObj.Permissao();
                Permissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
                Permissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                Permissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

                MotorDocumentosCompras.MotorPRI = new ErpBS100.ErpBS();
                MotorDocumentosCompras.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                List<MotorIIObj.Flag.DocumentoCompra> rslt = MotorDocumentosCompras.GetAll(Permissao);
                MotorDocumentosCompras.MotorPRI.FechaEmpresaTrabalho();
                return rslt;
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "DocumentosCompras",
                    Metodo = "GetAll",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + ex.Message
                });
                appADO.SaveChanges();
                MotorDocumentosCompras.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Supplier, document type and both dates go to the engine unchanged, and no check is made
        /// here that dataInicial comes before dataFinal.
        /// </summary>
        public List<MotorIIObj.Flag.DocumentoCompra> GetAllByFornecedor(String Fornecedor, String TipoDoc, DateTime dataInicial, DateTime dataFinal)
        {
            // Dates are logged with DateTime's default ToString, whose format follows the server's
            // current culture, so audit rows from differently configured servers can differ in
            // layout.
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "DocumentosCompras",
                Metodo = "GetAllByFornecedor",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "Fornecedor:" + Fornecedor + ", TipoDoc: " + TipoDoc + ", dataInicial: " + dataInicial + ", dataFinal: " + dataFinal
            });

            appADO.SaveChanges();

            try
            {
                MotorIIObj.Permissao Permissao = new MotorIIObj.Permissao();
                Permissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
                Permissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                Permissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

                MotorDocumentosCompras.MotorPRI = new ErpBS100.ErpBS();
                MotorDocumentosCompras.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                List<MotorIIObj.Flag.DocumentoCompra> rslt = MotorDocumentosCompras.GetAllByFornecedor(Fornecedor, TipoDoc, dataInicial, dataFinal, Permissao);
                MotorDocumentosCompras.MotorPRI.FechaEmpresaTrabalho();
                return rslt;
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "DocumentosCompras",
                    Metodo = "GetAllByFornecedor",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + ex.Message
                });
                appADO.SaveChanges();
                MotorDocumentosCompras.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// The argument order here is type, number, series, via, which differs from GetOne's type,
        /// series, number, so callers must not mix the two.
        /// </summary>
        public byte[] GetDocPdf(string TipoDoc, int numDoc, string serie, MotorIIObj.Mapa.ViaDocumento numVia)
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "DocumentosCompras",
                Metodo = "GetDocPdf",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "TipoDoc: " + TipoDoc + ", NumDoc: " + numDoc + ", Serie: " + serie + ", NumVia: " + numVia
            });

            appADO.SaveChanges();

            // Permissao is built outside the try, so a bad isAdministrator value propagates
            // directly with no exception row, although the request row is already saved.
            MotorIIObj.Permissao Permissao = new MotorIIObj.Permissao();
            Permissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            Permissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            Permissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorDocumentosCompras.MotorPRI = new ErpBS100.ErpBS();
                MotorDocumentosCompras.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);

                // The final false is the only difference from GetDocCrystal, which passes true to
                // the same engine method. The returned bytes are passed through unchanged.
                byte[] rslt = MotorDocumentosCompras.GetDocPdf(TipoDoc, numDoc, serie, numVia, Permissao, false);
                MotorDocumentosCompras.MotorPRI.FechaEmpresaTrabalho();
                return rslt;
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "DocumentosCompras",
                    Metodo = "GetDocPdf",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + ex.Message
                });
                appADO.SaveChanges();
                MotorDocumentosCompras.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Apart from its audit labels, this method differs from GetDocPdf only in the true flag it
        /// passes to the engine's GetDocPdf.
        /// </summary>
        public byte[] GetDocCrystal(String TipoDoc, Int32 numDoc, String serie, MotorIIObj.Mapa.ViaDocumento numVia)
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "DocumentosCompras",
                Metodo = "GetDocCrystal",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "TipoDoc: " + TipoDoc + ", NumDoc: " + numDoc + ", Serie: " + serie + ", NumVia: " + numVia
            });

            appADO.SaveChanges();

            MotorIIObj.Permissao Permissao = new MotorIIObj.Permissao();
            Permissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            Permissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            Permissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorDocumentosCompras.MotorPRI = new ErpBS100.ErpBS();
                MotorDocumentosCompras.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);

                // Same engine call as in GetDocPdf; only the last argument changes.
                byte[] rslt = MotorDocumentosCompras.GetDocPdf(TipoDoc, numDoc, serie, numVia, Permissao, true);
                MotorDocumentosCompras.MotorPRI.FechaEmpresaTrabalho();
                return rslt;
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "DocumentosCompras",
                    Metodo = "GetDocCrystal",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + ex.Message
                });
                // The exception row is committed before the company is closed, so it is kept even
                // if FechaEmpresaTrabalho throws.
                appADO.SaveChanges();
                MotorDocumentosCompras.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(ex.Message);
            }
        }
        #endregion
    }
}
