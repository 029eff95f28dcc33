/*
 * Forwards district requests (add, delete, fetch one by key, fetch all) to a MotorIIServ.Distritos
 * engine, using values held in the caller's ASP.NET session. Every method runs the same sequence.
 * It saves an audit row to appADO.Registos, builds a Permissao from the session's Username,
 * Empresa and isAdministrator, and assigns a new ErpBS to the engine. It then opens the company
 * with AbreEmpresaTrabalho using the session credentials, calls the engine and closes the company
 * with FechaEmpresaTrabalho. If a step inside the try fails, a second audit row holding the
 * exception message is saved, the company is closed and a new Exception carrying only that message
 * is thrown.
 */
using System;
using System.Data;
using System.ServiceModel;
using System.Web;

namespace WcfService.Services.Distritos
{
    /// <summary>
    /// Every method reads Username, Empresa, Password and isAdministrator straight from
    /// HttpContext.Current.Session. A missing Username or Empresa makes ToString throw a
    /// NullReferenceException, and a missing or non-bool isAdministrator makes the cast fail.
    /// </summary>
    public class Distritos : IDistritos
    {
        /// <summary>
        /// This engine object lives as long as this service instance, but each method assigns a new
        /// ErpBS to its MotorPRI before opening the company.
        /// </summary>
        private MotorIIServ.Distritos MotorDistritos = new MotorIIServ.Distritos();
        /// <summary>
        /// Each method adds an L_Registo row here and calls SaveChanges right away, so every audit
        /// row is committed on its own and not batched with later work.
        /// </summary>
        AppADO appADO = new AppADO();

        #region Methods

        /// <summary>
        /// Nothing is returned, so a caller learns of success only from the absence of an
        /// exception.
        /// </summary>
        public void Add(MotorIIObj.Distrito obj)
        {
            // The argument column is "obj:" followed by whatever obj.ToString() returns, and a
            // null obj is logged as just "obj:".
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Distritos",
                Metodo = "Add",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "obj:" + obj
            });

            // The request row is committed before any ERP work, so it is kept even when the engine
            // call later throws.
            appADO.SaveChanges();

            try
            {
                // Here and in Delete, Permissao is built inside the try, so a bad isAdministrator
                // value is logged as an exception row. GetOne and GetAll build it before the try,
                // so the same error propagates there without an exception row.
                MotorIIObj.Permissao Permissao = new MotorIIObj.Permissao();
                Permissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
                Permissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                Permissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

                MotorDistritos.MotorPRI = new ErpBS100.ErpBS();
                // Both exit paths close what this opens: FechaEmpresaTrabalho runs after the
                // engine call and again in the catch.
                MotorDistritos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);

                MotorDistritos.Add(obj, Permissao);
                MotorDistritos.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Distritos",
                    Metodo = "Add",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception:" + ex.Message
                });
                // The exception row is saved before the company is closed, so it is kept even if
                // FechaEmpresaTrabalho throws.
                appADO.SaveChanges();
                MotorDistritos.MotorPRI.FechaEmpresaTrabalho();
                // Only the message reaches the caller; the original exception type, inner
                // exception and stack trace are dropped.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Follows the same flow as Add but passes the key to the engine's Delete; a null chave is
        /// logged as just "chave:".
        /// </summary>
        public void Delete(string chave)
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Distritos",
                Metodo = "Delete",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "chave:" + chave
            });

            appADO.SaveChanges();

            try
            {
                MotorIIObj.Permissao Permissao = new MotorIIObj.Permissao();
                Permissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
                Permissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                Permissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

                MotorDistritos.MotorPRI = new ErpBS100.ErpBS();
                MotorDistritos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);

                MotorDistritos.Delete(chave, Permissao);
                MotorDistritos.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Distritos",
                    Metodo = "Delete",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception:" + ex.Message
                });
                appADO.SaveChanges();
                MotorDistritos.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// The engine's DataSet for the key is returned unchanged, and it is stored in a local
        /// first so the company is closed before the method returns.
        /// </summary>
        public DataSet GetOne(string chave)
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Distritos",
                Metodo = "GetOne",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "chave:" + chave
            });

            appADO.SaveChanges();

            MotorIIObj.Permissao Permissao = new MotorIIObj.Permissao();
            Permissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            Permissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            Permissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorDistritos.MotorPRI = new ErpBS100.ErpBS();
                MotorDistritos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);

                DataSet distritosDS = MotorDistritos.GetOne(chave, Permissao);
                MotorDistritos.MotorPRI.FechaEmpresaTrabalho();
                return distritosDS;
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Distritos",
                    Metodo = "GetOne",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception:" + ex.Message
                });
                appADO.SaveChanges();
                MotorDistritos.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Only the first table of the engine's DataSet is returned. If that DataSet has no tables,
        /// Tables[0] throws inside the try, and the error is logged and rethrown like any engine
        /// failure.
        /// </summary>
        public DataTable GetAll()
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Distritos",
                Metodo = "GetAll",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = ""
            });

            appADO.SaveChanges();

            MotorIIObj.Permissao Permissao = new MotorIIObj.Permissao();
            Permissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            Permissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            Permissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorDistritos.MotorPRI = new ErpBS100.ErpBS();
                MotorDistritos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);

                DataTable distritosDT = MotorDistritos.GetAll(Permissao).Tables[0];
                MotorDistritos.MotorPRI.FechaEmpresaTrabalho();
                return distritosDT;
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Distritos",
                    Metodo = "GetAll",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + ex.Message
                });
                appADO.SaveChanges();
                MotorDistritos.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(ex.Message);
            }
        }
        #endregion
    }
}
