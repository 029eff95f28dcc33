/*
 * Exposes OutrasRetencoes operations as a service, using the same per-call sequence as the
 * supplier service. It saves a request row to Registos, builds a Permissao from the session, opens
 * the session's ERP company on a new ErpBS, calls the MotorOutrasRetencoes engine, closes the
 * company and returns the result. A failure inside the try saves a row with the exception message,
 * closes the company and throws a new Exception carrying only that message. Add writes through the
 * engine, while GetOne and GetAll return the engine's DataSet without changing it.
 */
using System;
using System.Web;
using MotorIIObj;
using MotorIIServ;
using System.Data;
using System.Data.Entity;
using MotorIIObj.Zalrodor;
namespace WcfService.Services.OutrasRetencoes
{
    /// <summary>
    /// Implements IOutrasRetencoes. The engine and audit fields below are shared by every call on
    /// the same instance.
    /// </summary>
    public class OutrasRetencoes : IOutrasRetencoes
    {
        /// <summary>
        /// Engine field reused across calls. Each method replaces its MotorPRI with a new ErpBS and
        /// opens the company before calling the engine.
        /// </summary>
        MotorIIServ.OutrasRetencoes.Zalrodor MotorOutrasRetencoes = new MotorIIServ.OutrasRetencoes.Zalrodor();
        /// <summary>
        /// Audit context that receives both the request row and, on failure, the exception row of
        /// each call.
        /// </summary>
        AppADO appADO = new AppADO();

        /// <summary>
        /// Passes obj to the engine's Add with the caller's permissions. The Permissao is built
        /// inside the try, so a missing isAdministrator session value is logged as an exception row
        /// rather than escaping unlogged.
        /// </summary>
        public void Add(MotorIIObj.Zalrodor.OutraRetencao obj)
        {
            // Argumentos is "obj" followed directly by obj.ToString(), with no separator.
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "OutrasRetencoes",
                Metodo = "Add",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "obj" + obj
            });
            // Saved before the ERP work, so the request row exists even if the engine call fails.
            appADO.SaveChanges();

            try
            {
                Permissao Perm = new Permissao();
                Perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
                Perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                Perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];
                MotorOutrasRetencoes.MotorPRI = new ErpBS100.ErpBS();
                MotorOutrasRetencoes.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);

                MotorOutrasRetencoes.Add(obj, Perm);

                MotorOutrasRetencoes.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "OutrasRetencoes",
                    Metodo = "Add",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });

                // The failure row is saved before the company is closed, so it is kept even if
                // closing throws.
                appADO.SaveChanges();
                MotorOutrasRetencoes.MotorPRI.FechaEmpresaTrabalho();

                // Only the message survives the rethrow; the original exception type and stack are
                // not passed on.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the engine's DataSet for an entity and its type. Both strings are passed to the
        /// engine unchanged; this method combines them only in the log text.
        /// </summary>
        public DataSet GetOne(string entidade, string tipoEntidade)
        {
            // For entidade "X1" and tipoEntidade "Y", Argumentos is "EntidadeX1, TipoEntidade: Y".
            // The first label has no colon and no space before its value, while the second has
            // both.
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "OutrasRetencoes",
                Metodo = "GetOne",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "Entidade" + entidade + ", TipoEntidade: " + tipoEntidade
            });
            appADO.SaveChanges();

            // Built before the try, so a missing Username, Empresa or isAdministrator key throws
            // here with only the request row written and no ERP company opened.
            Permissao Perm = new Permissao();
            Perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            Perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            Perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];
            try
            {
                MotorOutrasRetencoes.MotorPRI = new ErpBS100.ErpBS();
                MotorOutrasRetencoes.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // Kept in a local so the company is closed before the DataSet is returned.
                DataSet retencoes = MotorOutrasRetencoes.GetOne(entidade, tipoEntidade, Perm);

                MotorOutrasRetencoes.MotorPRI.FechaEmpresaTrabalho();
                return retencoes;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "OutrasRetencoes",
                    Metodo = "GetOne",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();

                MotorOutrasRetencoes.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the engine's full DataSet. With no parameters, Argumentos is logged as an empty
        /// string.
        /// </summary>
        public DataSet GetAll()
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "OutrasRetencoes",
                Metodo = "GetAll",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = ""
            });
            appADO.SaveChanges();

            // As in GetOne, the session is read outside the try, so errors here are not written as
            // exception rows.
            Permissao Perm = new Permissao();
            Perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            Perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            Perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];
            try
            {
                MotorOutrasRetencoes.MotorPRI = new ErpBS100.ErpBS();
                MotorOutrasRetencoes.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                DataSet retencoes = MotorOutrasRetencoes.GetAll(Perm);

                MotorOutrasRetencoes.MotorPRI.FechaEmpresaTrabalho();
                return retencoes;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "OutrasRetencoes",
                    Metodo = "GetAll",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();

                // The company is closed only after the failure row is saved, then the message is
                // rethrown in a new Exception.
                MotorOutrasRetencoes.MotorPRI.FechaEmpresaTrabalho();

                throw new Exception(e.Message);
            }
        }
    }
}
