/*
 * Exposes current-account operations as a service whose caller identity (user name, company,
 * administrator flag, password) is read from HttpContext.Current.Session on every call. Add saves
 * an audit row through appADO, then opens the session company on a fresh ErpBS held by the
 * Zalrodor engine. It runs the engine's Add, closes the company and returns the engine's code.
 * CheckNumDocExterno passes the session permission to a separate MotorIIServ.ContasCorrentes
 * instance without opening a company.
 */
using System;
using System.ServiceModel.Web;
using System.Web;
using ErpBS100;
using StdBE100;
using StdPlatBS100;
using MotorIIObj;
using MotorIIServ;

namespace WcfService.Services.ContasCorrentes
{
    public class ContasCorrentes : IContasCorrentes
    {
        /// <summary>
        /// Engine whose MotorPRI is replaced by a new ErpBS at the start of each Add, so the handle
        /// it holds belongs to the call in progress.
        /// </summary>
        private MotorIIServ.ContasCorrentes.Zalrodor MotorContasCorrentes = new MotorIIServ.ContasCorrentes.Zalrodor();
        private AppADO appADO = new AppADO();
        public int Add(MotorIIObj.Zalrodor.ContasCorrentes obj)
        {
            Logs.InsereLog(obj.TipoDoc + "_" + obj.Serie + "_" + obj.Entidade + " -  Add Inicio ");
            // Saved before the try, so the attempt stays recorded even if the operation fails; the
            // argument text is "Obj: " followed by whatever obj.ToString returns.
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "ContasCorrentes", Metodo = "Add", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Obj: " + obj });
            appADO.SaveChanges();
            try
            {
                // A missing Username or Empresa makes ToString throw NullReferenceException, and a
                // missing isAdministrator makes the bool unboxing throw; inside the try these land
                // in the catch.
                Permissao utilizador = new Permissao
                {
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"]
                };

                MotorContasCorrentes.MotorPRI = new ErpBS100.ErpBS();
                MotorContasCorrentes.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpProfissional, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);

                Logs.InsereLog(obj.TipoDoc + "_" + obj.Serie + "_" + obj.Entidade + " -  MotorContasCorrentes.Add ");
                // This engine call receives the opened ERP handle as an explicit argument as well
                // as the permission.
                int codigoRetorno = MotorContasCorrentes.Add(obj, utilizador, MotorContasCorrentes.MotorPRI);
                // The return code is captured first so the company can be closed before returning.
                MotorContasCorrentes.MotorPRI.FechaEmpresaTrabalho();

                return codigoRetorno;
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "ContasCorrentes", Metodo = "Add", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: " + ex.Message });
                appADO.SaveChanges();
                MotorContasCorrentes.MotorPRI.FechaEmpresaTrabalho();
                // The caller gets a new plain Exception carrying only the message, after the
                // failure audit row and the close.
                throw new Exception(ex.Message);
            }
        }


        public bool AddAnexo(MotorIIObj.Anexo anexo)
        {
            Permissao utilizador = new Permissao
            {
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"]
            };

            return true;
        }

        /// <summary>
        /// No audit row, no ERP company and no try/catch here, so engine exceptions reach the
        /// caller unchanged.
        /// </summary>
        public bool CheckNumDocExterno(string Entidade, string NumDocExterno, string TipoDoc, int Ano)
        {
            Permissao utilizador = new Permissao
            {
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"]
            };
            MotorIIServ.ContasCorrentes motor = new MotorIIServ.ContasCorrentes();
            return motor.CheckNumDocExterno(utilizador, Entidade, NumDocExterno, TipoDoc, Ano);
        }
    }
}
