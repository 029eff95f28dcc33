/*
 * Runs CentroCusto operations for the authenticated session. Each method writes an AppADO log row,
 * builds a Permissao from the session values that authentication stored, opens a fresh ErpBS
 * company with the stored company, username and password, assigns it to the shared Zalrodor's
 * MotorPRI, delegates to the matching Zalrodor method and closes the company before returning.
 * When the work inside the try throws, it logs the message as a second row, closes the company and
 * throws a new Exception carrying only that message.
 */
using System;
using System.Web;
using ErpBS100;
using StdBE100;
using StdPlatBS100;
using MotorIIObj;
using MotorIIObj.Zalrodor;
using MotorIIServ.CentrosCusto;

using MotorIIServ;
using System.Data;

namespace WcfService.Services.CentrosCusto
{
    public class CentrosCusto : ICentrosCusto
    {
        /// <summary>
        /// Created once per service object; every method replaces MotorPRI with a new ErpBS before
        /// delegating, so no engine is reused across calls.
        /// </summary>
        Zalrodor MotorCentrosCusto = new Zalrodor();
        /// <summary>
        /// Each Add on this object is followed at once by SaveChanges, so every log row is
        /// committed on its own.
        /// </summary>
        private AppADO appADO = new AppADO();

        /// <summary>
        /// Requires the session keys Username, Empresa, Password and isAdministrator; a missing one
        /// makes ToString throw NullReferenceException. The object enters the log through its
        /// ToString, and a null obj gives just "CentroCusto: " because string concatenation treats
        /// null as empty.
        /// </summary>
        public void Add(MotorIIObj.Zalrodor.CentroCusto obj)
        {
            //Grava registo do SP Add
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "CentrosCusto", Metodo = "Add", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "CentroCusto: " + obj });
            // Saved before the work starts, so the call is on record even when it fails.
            appADO.SaveChanges();

            try
            {
                // In Add and Edit the Permissao is built inside the try, so a non-bool
                // isAdministrator reaches the catch and is logged; GetOne, GetOneObj and GetAll
                // build it outside and let the cast error through unlogged.
                MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
                perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
                perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

                MotorCentrosCusto.MotorPRI = new ErpBS100.ErpBS();
                // Same argument list as Authenticate uses, with the company and credentials read
                // back from the session, so the call runs as the authenticated user.
                MotorCentrosCusto.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                MotorCentrosCusto.Add(obj, perm);
                // Closed only after Zalrodor.Add returns; on failure the catch closes it instead.
                MotorCentrosCusto.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception e)
            {
                // A failed call therefore leaves two rows with the same SessionId, Classe and
                // Metodo: the call itself and the exception message.
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "CentrosCusto", Metodo = "Add", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: " + e.Message });
                appADO.SaveChanges();
                MotorCentrosCusto.MotorPRI.FechaEmpresaTrabalho();
                // Only the message survives; the caller sees a base Exception with no inner
                // exception, original type or stack trace.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Same flow as Add, delegating to Zalrodor.Edit; the log text comes from obj's ToString.
        /// </summary>
        public void Edit(MotorIIObj.Zalrodor.CentroCusto obj)
        {
            //Grava registo do SP Edit
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "CentrosCusto", Metodo = "Edit", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "CentroCusto: " + obj });
            appADO.SaveChanges();

            try
            {
                MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
                perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
                perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

                MotorCentrosCusto.MotorPRI = new ErpBS100.ErpBS();
                MotorCentrosCusto.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                MotorCentrosCusto.Edit(obj, perm);
                MotorCentrosCusto.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "CentrosCusto", Metodo = "Edit", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: " + e.Message });
                appADO.SaveChanges();
                MotorCentrosCusto.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the DataSet that Zalrodor.GetOne builds for the key; the key is logged as
        /// "Chave: " followed by its value.
        /// </summary>
        public DataSet GetOne(string chave)
        {
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "CentrosCusto", Metodo = "GetOne", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Chave: " + chave });
            appADO.SaveChanges();

            // Built before the try, so a missing or non-bool session value escapes without an
            // exception row or a close call.
            MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {

                MotorCentrosCusto.MotorPRI = new ErpBS100.ErpBS();
                MotorCentrosCusto.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                DataSet ds = MotorCentrosCusto.GetOne(chave, perm);
                // The DataSet is held in ds so the company can be closed before it is returned.
                MotorCentrosCusto.MotorPRI.FechaEmpresaTrabalho();
                return ds;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "CentrosCusto", Metodo = "GetOne", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: " + e.Message });
                appADO.SaveChanges();
                MotorCentrosCusto.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Unlike GetOne, this passes a CentroCusto object to the Zalrodor.GetOne overload that
        /// takes one and returns an object instead of a DataSet; the argument is logged through its
        /// ToString.
        /// </summary>
        public MotorIIObj.Zalrodor.CentroCusto GetOneObj(CentroCusto centroCusto)
        {
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "CentrosCusto", Metodo = "GetOneObj", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "CentroCusto: " + centroCusto });
            appADO.SaveChanges();

            MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {

                MotorCentrosCusto.MotorPRI = new ErpBS100.ErpBS();
                MotorCentrosCusto.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                MotorIIObj.Zalrodor.CentroCusto cc = MotorCentrosCusto.GetOne(centroCusto, perm);
                MotorCentrosCusto.MotorPRI.FechaEmpresaTrabalho();
                return cc;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "CentrosCusto", Metodo = "GetOneObj", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: " + e.Message });
                appADO.SaveChanges();
                MotorCentrosCusto.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Takes no filters, so the log row carries an empty Argumentos; the result comes from
        /// Zalrodor.GetAll with the session's Permissao.
        /// </summary>
        public DataSet GetAll()
        {
            //Grava registo do SP GetAll
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "CentrosCusto", Metodo = "GetAll", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "" });
            appADO.SaveChanges();

            MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {

                MotorCentrosCusto.MotorPRI = new ErpBS100.ErpBS();
                MotorCentrosCusto.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                DataSet ds = MotorCentrosCusto.GetAll(perm);
                MotorCentrosCusto.MotorPRI.FechaEmpresaTrabalho();
                return ds;
            }
            catch (Exception e)
            {
                // Metodo stays GetAll so this exception row pairs with the call row logged above.
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "CentrosCusto", Metodo = "GetAll", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: " + e.Message });
                appADO.SaveChanges();
                MotorCentrosCusto.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }
    }
}
