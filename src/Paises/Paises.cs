/*
 * Exposes Pais record operations as a service, following the same per-call sequence as the other
 * services. It saves a request row to Registos, builds a Permissao from session values, opens the
 * session's ERP company on a new ErpBS, calls the MotorPaises engine and closes the company. Any
 * exception inside the try is recorded with its message, the company is closed, and a new
 * Exception holding only the message is thrown. GetOne returns the engine's DataSet, while GetAll
 * returns only the first DataTable of the engine's result.
 */
using System;
using System.Web;
using MotorIIObj;
using MotorIIServ;
using System.Data;
using System.Data.Entity;
using MotorIIObj.Zalrodor;

namespace WcfService.Services.Paises
{
    /// <summary>
    /// Implements IPaises. The two fields below are the only state, and every method of the same
    /// instance reuses them.
    /// </summary>
    public class Paises : IPaises
    {
        /// <summary>
        /// Engine whose MotorPRI is replaced by a new ErpBS and opened at the start of each call,
        /// then closed before the call returns or rethrows.
        /// </summary>
        MotorIIServ.Paises MotorPaises = new MotorIIServ.Paises();
        /// <summary>
        /// Audit context for this instance. Every Add to Registos is saved immediately, so rows are
        /// not held pending across calls.
        /// </summary>
        AppADO appADO = new AppADO();

        /// <summary>
        /// Adds obj through the engine with the caller's permissions. Session reads happen inside
        /// the try, so a missing isAdministrator is logged as an exception row.
        /// </summary>
        public void Add(MotorIIObj.Pais obj)
        {
            // Argumentos is "obj" with obj.ToString() appended and no separator; a null obj leaves
            // just "obj".
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Paises",
                Metodo = "Add",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "obj" + obj
            });
            // Saved before the ERP work starts, so a failed Add still leaves its request row
            // followed by an exception row.
            appADO.SaveChanges();

            try
            {
                Permissao Perm = new Permissao();
                Perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
                Perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                Perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];
                MotorPaises.MotorPRI = new ErpBS100.ErpBS();
                MotorPaises.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);

                MotorPaises.Add(obj, Perm);

                MotorPaises.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Paises",
                    Metodo = "Add",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();
                // The close comes after the failure row is saved, so the record is written first.
                MotorPaises.MotorPRI.FechaEmpresaTrabalho();

                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Deletes the record with key chave through the engine. Like Add, it builds the Permissao
        /// inside the try so that session errors are logged and rethrown.
        /// </summary>
        public void Delete(string chave)
        {
            // The prefix is capitalised and has no separator, so chave "P1" is logged as
            // "ChaveP1". The supplier service writes "chave" instead.
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Paises",
                Metodo = "Delete",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "Chave" + chave
            });
            appADO.SaveChanges();


            try
            {
                Permissao Perm = new Permissao();
                Perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
                Perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                Perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];
                MotorPaises.MotorPRI = new ErpBS100.ErpBS();
                MotorPaises.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);

                // Deletion is left to the engine, which decides what happens when chave matches no
                // record. Nothing is returned here.
                MotorPaises.Delete(chave, Perm);

                MotorPaises.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Paises",
                    Metodo = "Delete",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();

                MotorPaises.MotorPRI.FechaEmpresaTrabalho();

                // The caller receives a new Exception with only the message; the original type and
                // stack trace are not kept.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the engine's DataSet for chave as is, rather than a typed object like the
        /// supplier service's GetOne.
        /// </summary>
        public DataSet GetOne(string chave)
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Paises",
                Metodo = "GetOne",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "Chave" + chave,
            });
            appADO.SaveChanges();

            // Built before the try, so a missing or non-bool session value throws without an
            // exception row and before any company is opened.
            Permissao Perm = new Permissao();
            Perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            Perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            Perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorPaises.MotorPRI = new ErpBS100.ErpBS();
                MotorPaises.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // Held in a local so the company is closed before returning.
                DataSet pais = MotorPaises.GetOne(chave, Perm);

                MotorPaises.MotorPRI.FechaEmpresaTrabalho();
                return pais;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Paises",
                    Metodo = "GetOne",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();

                MotorPaises.MotorPRI.FechaEmpresaTrabalho();

                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns a single DataTable rather than a DataSet, taken from the engine's GetAll result.
        /// </summary>
        public DataTable GetAll()
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Paises",
                Metodo = "GetAll",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = ""
            });
            appADO.SaveChanges();

            // Read outside the try, so session errors here escape with only the request row
            // written.
            Permissao Perm = new Permissao();
            Perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            Perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            Perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {

                MotorPaises.MotorPRI = new ErpBS100.ErpBS();
                MotorPaises.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // Only the first table is returned, and any further tables in the engine's DataSet
                // are dropped. If the DataSet has no tables, Tables[0] throws
                // IndexOutOfRangeException, which the catch logs and rethrows as a plain
                // Exception. The returned table still belongs to its DataSet.
                DataTable paises = MotorPaises.GetAll(Perm).Tables[0];

                MotorPaises.MotorPRI.FechaEmpresaTrabalho();
                return paises;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Paises",
                    Metodo = "GetAll",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();

                // Closes the company after the failure row is saved and before the rethrow,
                // matching the other methods.
                MotorPaises.MotorPRI.FechaEmpresaTrabalho();

                throw new Exception(e.Message);
            }
        }
    }
}
