/*
 * Service for DistritoConcelho records keyed by a Distrito and Concelho pair, with the caller
 * taken from the ASP.NET session. Each method saves an audit row through appADO, builds a
 * Permissao from the session and assigns a new ErpBS to the engine's MotorPRI. It opens the
 * session company with the session user and password, runs one engine call and closes the company.
 * Any exception inside the try is recorded as a second audit row with its message, followed by the
 * close and a plain Exception rethrown with that message. GetOne hands back the engine's DataSet
 * whole, while GetAll keeps only its first table.
 */
using MotorIIObj;
using MotorIIServ;
using System;
using System.Web;

namespace WcfService.Services.DistritoConcelhos
{
    public class DistritoConcelhos : IDistritoConcelhos
    {
        /// <summary>
        /// Engine used by every method through its MotorPRI property, which each call replaces with
        /// a freshly opened ErpBS and closes again before leaving.
        /// </summary>
        MotorIIServ.DistritosConcelho MotorDistritoConcelhos = new MotorIIServ.DistritosConcelho();
        /// <summary>
        /// Audit context; the Registos entries it saves record class, method, session user,
        /// company, session id, time and arguments.
        /// </summary>
        private AppADO appADO = new AppADO();
        public void Add(DistritoConcelho obj)
        {
            // Saved outside the try so the attempt is logged even when the insert fails; missing
            // session values throw here first.
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DistritoConcelhos", Metodo = "Add", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Obj: " + obj });
            appADO.SaveChanges();
            try
            {
                MotorIIObj.Permissao utilizador = new MotorIIObj.Permissao
                {
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"]
                };

                // A new ErpBS is created per call, and the close below ends its company session on
                // success.
                MotorDistritoConcelhos.MotorPRI = new ErpBS100.ErpBS();
                MotorDistritoConcelhos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpProfissional, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // The engine sees only obj and the permission, and it depends on MotorPRI having
                // been opened just above.
                this.MotorDistritoConcelhos.Add(obj, utilizador);
                MotorDistritoConcelhos.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DistritoConcelhos", Metodo = "Add", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: " + ex.Message });
                appADO.SaveChanges();
                MotorDistritoConcelhos.MotorPRI.FechaEmpresaTrabalho();
                // Rethrowing a new Exception keeps the message but not the original type or stack.
                throw new Exception(ex.Message);
            }
        }

        public void Delete(string Distrito, string Concelho)
        {
            // For Distrito "01" and Concelho "03", the stored arguments read "Distrito: 01,
            // Concelho: 03".
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DistritoConcelhos", Metodo = "Delete", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Distrito: " + Distrito + ", Concelho: " + Concelho });
            appADO.SaveChanges();
            try
            {
                MotorIIObj.Permissao utilizador = new MotorIIObj.Permissao
                {
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"]
                };

                MotorDistritoConcelhos.MotorPRI = new ErpBS100.ErpBS();
                MotorDistritoConcelhos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpProfissional, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // The pair is passed in Distrito, Concelho order, then the permission.
                this.MotorDistritoConcelhos.Delete(Distrito, Concelho, utilizador);
                MotorDistritoConcelhos.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DistritoConcelhos", Metodo = "Delete", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: " + ex.Message });
                appADO.SaveChanges();
                MotorDistritoConcelhos.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(ex.Message);
            }
        }

        public System.Data.DataSet GetOne(string Distrito, string Concelho)
        {
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DistritoConcelhos", Metodo = "GetOne", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Distrito: " + Distrito + ", Concelho: " + Concelho });
            appADO.SaveChanges();
            // Outside the try here, so a missing session value raises an exception with no failure
            // audit row and no close.
            Permissao utilizador = new Permissao
            {
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"]
            };
            try
            {
                MotorDistritoConcelhos.MotorPRI = new ErpBS100.ErpBS();
                MotorDistritoConcelhos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpProfissional, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // Whatever DataSet the engine returns, including one with no rows, is passed
                // through unchanged.
                var distritoObj = MotorDistritoConcelhos.GetOne(Distrito, Concelho, utilizador);
                // Closing before the return works because the DataSet holds its data in memory.
                MotorDistritoConcelhos.MotorPRI.FechaEmpresaTrabalho();
                return distritoObj;
            }
            catch (Exception ex)
            {
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DistritoConcelhos", Metodo = "GetOne", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: " + ex.Message });
                appADO.SaveChanges();
                MotorDistritoConcelhos.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Same pattern as GetOne, but the caller receives one DataTable, not the whole DataSet.
        /// </summary>
        public System.Data.DataTable GetAll()
        {
            appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DistritoConcelhos", Metodo = "GetAll", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "" });
            appADO.SaveChanges();
            // Built before the try, as in GetOne, so session errors here bypass the catch.
            MotorIIObj.Permissao utilizador = new MotorIIObj.Permissao
            {
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"]
            };
            
            try
            {
               
                MotorDistritoConcelhos.MotorPRI = new ErpBS100.ErpBS();
                MotorDistritoConcelhos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpProfissional, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // Tables[0] keeps the first table only; a DataSet with no tables makes this index
                // throw, which the catch records.
                System.Data.DataTable distritos = MotorDistritoConcelhos.GetAll(utilizador).Tables[0];
                MotorDistritoConcelhos.MotorPRI.FechaEmpresaTrabalho();
                return distritos;
            }
            catch (Exception ex)
            {
                // The failure row stores only the message; the argument-free audit row above
                // already marks the call.
                appADO.Registos.Add(new L_Registo { SessionId = HttpContext.Current.Session.SessionID, Data = DateTime.Now, Classe = "DistritoConcelhos", Metodo = "GetAll", Utilizador = HttpContext.Current.Session["Username"].ToString(), Empresa = HttpContext.Current.Session["Empresa"].ToString(), Argumentos = "Exception: " + ex.Message });
                appADO.SaveChanges();
                MotorDistritoConcelhos.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(ex.Message);
            }
        }
    }
}
