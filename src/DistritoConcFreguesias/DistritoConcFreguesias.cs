/*
 * Service for DistritoConcFreguesia records keyed by Distrito, Concelho and Freguesia strings,
 * with the caller read from the ASP.NET session. Every method follows one sequence: save an audit
 * row through appADO, build a Permissao from the session, and give the shared engine a new ErpBS
 * opened on the session company with the session user and password. It then runs the engine call,
 * closes the company and returns. On an exception inside the try, a second audit row records the
 * message, the company is closed and a plain Exception with the same message is thrown. GetOne
 * returns the engine's DataSet, and GetAll returns only its first table.
 */
using MotorIIObj;
using MotorIIServ;
using System;
using System.Web;

namespace WcfService.Services.DistritoConcFreguesias
{
    public class DistritoConcFreguesias : IDistritoConcFreguesias
    {
        /// <summary>
        /// Engine shared by all four methods; each sets MotorPRI to its own opened ErpBS before
        /// calling it, and the engine methods take no handle argument, so they reach the ERP
        /// through that property.
        /// </summary>
        MotorIIServ.DistritosConcFreguesia MotorDistritoConcFreguesias = new MotorIIServ.DistritosConcFreguesia();
        /// <summary>
        /// Audit store: each Registos.Add is followed at once by SaveChanges, so every entry is
        /// written by the time the next step runs.
        /// </summary>
        private AppADO appADO = new AppADO();
        public void Add(DistritoConcFreguesia obj)
        {
            // Saved before the try, so the call is recorded even if it fails; a missing Username
            // or Empresa in the session throws here, before any ERP work.
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DistritoConcFreguesias", Metodo = "Add", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "obj: " + obj });
            appADO.SaveChanges();
            try
            {
                // Built inside the try, so a missing or non-bool isAdministrator sends Add to the
                // failure path.
                MotorIIObj.Permissao utilizador = new MotorIIObj.Permissao
                {
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"]
                };

                MotorDistritoConcFreguesias.MotorPRI = new ErpBS100.ErpBS();
                MotorDistritoConcFreguesias.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpProfissional, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // MotorPRI must be opened before this call, since the engine is given only the
                // object and the permission.
                this.MotorDistritoConcFreguesias.Add(obj, utilizador);
                // Closing after success releases the company opened above; on failure the catch
                // closes it instead.
                MotorDistritoConcFreguesias.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DistritoConcFreguesias", Metodo = "Add", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: " + ex.Message });
                appADO.SaveChanges();
                MotorDistritoConcFreguesias.MotorPRI.FechaEmpresaTrabalho();
                // Only the message survives: the original exception type and stack are not passed
                // to the caller.
                throw new Exception(ex.Message);
            }
        }

        public void Delete(string Distrito, string Concelho, string Freguesia)
        {
            // Keys are recorded as labelled text: Distrito "01", Concelho "03", Freguesia "05"
            // gives "Distrito: 01, Concelho: 03, Freguesia: 05".
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DistritoConcFreguesias", Metodo = "Delete", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Distrito: " + Distrito + ", Concelho: " + Concelho + ", Freguesia: " + Freguesia });
            appADO.SaveChanges();
            try
            {
                MotorIIObj.Permissao utilizador = new MotorIIObj.Permissao
                {
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"]
                };

                MotorDistritoConcFreguesias.MotorPRI = new ErpBS100.ErpBS();
                MotorDistritoConcFreguesias.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpProfissional, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // Keys go to the engine in the same Distrito, Concelho, Freguesia order, followed
                // by the permission.
                this.MotorDistritoConcFreguesias.Delete(Distrito, Concelho, Freguesia, utilizador);
                MotorDistritoConcFreguesias.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DistritoConcFreguesias", Metodo = "Delete", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: " + ex.Message });
                appADO.SaveChanges();
                MotorDistritoConcFreguesias.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(ex.Message);
            }
        }

        public System.Data.DataSet GetOne(string Distrito, string Concelho, string Freguesia)
        {
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DistritoConcFreguesias", Metodo = "GetOne", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Distrito: " + Distrito + ", Concelho: " + Concelho + ", Freguesia: " + Freguesia });
            appADO.SaveChanges();
            // Built before the try, unlike in Add and Delete: a missing session entry here throws
            // without the failure audit row or the close.
            Permissao utilizador = new Permissao
            {
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"]
            };
            try
            {
                MotorDistritoConcFreguesias.MotorPRI = new ErpBS100.ErpBS();
                MotorDistritoConcFreguesias.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpProfissional, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                var distritoObj = MotorDistritoConcFreguesias.GetOne(Distrito, Concelho, Freguesia, utilizador);
                // A DataSet holds its data in memory, so closing the company before returning it
                // leaves the result readable.
                MotorDistritoConcFreguesias.MotorPRI.FechaEmpresaTrabalho();
                return distritoObj;
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DistritoConcFreguesias", Metodo = "GetOne", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exeption: " + ex.Message });
                appADO.SaveChanges();
                MotorDistritoConcFreguesias.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Returns only the first table of the engine's DataSet; any other tables are dropped.
        /// </summary>
        public System.Data.DataTable GetAll()
        {
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DistritoConcFreguesias", Metodo = "GetAll", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "" });
            appADO.SaveChanges();
            // As in GetOne, this sits outside the try, so a session failure here skips the failure
            // audit row.
            MotorIIObj.Permissao utilizador = new MotorIIObj.Permissao
            {
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"]
            };
            try
            {
                MotorDistritoConcFreguesias.MotorPRI = new ErpBS100.ErpBS();
                MotorDistritoConcFreguesias.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpProfissional, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // If the DataSet has no tables, Tables[0] throws, and the catch path records and
                // rethrows it.
                System.Data.DataTable distritos = MotorDistritoConcFreguesias.GetAll(utilizador).Tables[0];
                MotorDistritoConcFreguesias.MotorPRI.FechaEmpresaTrabalho();
                return distritos;
            }
            catch (Exception ex)
            {
                // The failure row carries only ex.Message, not the arguments, which the earlier
                // row already holds.
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DistritoConcFreguesias", Metodo = "GetAll", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: " + ex.Message });
                appADO.SaveChanges();
                MotorDistritoConcFreguesias.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(ex.Message);
            }
        }
    }
}
