/*
 * Runs Cliente operations for the authenticated session over a shared Flag instance. Every method
 * logs the call through AppADO, builds a Permissao from the session, opens a new ErpBS company
 * with the stored company name and credentials, puts it in Flag.MotorPRI, delegates to Flag and
 * closes the company. Lookups go by key, by numContribuinte, or through GetAll with three filters.
 * When the work inside the try fails, the method logs the exception message, closes the company
 * and rethrows it as a new Exception holding only the message.
 */
using System;
using System.Web;
using ErpBS100;
using StdBE100;
using StdPlatBS100;
using MotorIIObj;
using MotorIIServ.Clientes;

using MotorIIServ;
using System.Web.SessionState;

namespace WcfService.Services.Clientes
{
    public class Clientes : IClientes
    {
        /// <summary>
        /// MotorPRI on this Flag is overwritten at the start of every method, so each call works
        /// with its own freshly opened engine.
        /// </summary>
        Flag MotorClientes = new Flag();
        /// <summary>
        /// Log rows are queued here and committed by the SaveChanges call that follows each Add.
        /// </summary>
        private AppADO appADO = new AppADO();

        /// <summary>
        /// Expects Authenticate or AuthenticateByEmpresa to have filled Username, Empresa, Password
        /// and isAdministrator in this session; reading a missing key ends in
        /// NullReferenceException before anything is logged.
        /// </summary>
        public void Add(MotorIIObj.Flag.Cliente obj)
        {
            //Grava registo do SP Add
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Clientes",
                Metodo = "Add",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "obj: " + obj
            });
            // Committed before the ERP work so the attempt is on record even if it fails.
            appADO.SaveChanges();

            // The Permissao is built outside the try, so a bad session value throws directly
            // without an exception row or a close call.
            MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                // A fresh engine each call; the arguments match those Authenticate uses, with the
                // values read back from the session.
                MotorClientes.MotorPRI = new ErpBS100.ErpBS();
                MotorClientes.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                MotorClientes.Add(obj, perm);
                // Reached only if Flag.Add returned; a failure skips it and the catch closes the
                // company instead.
                MotorClientes.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception e)
            {
                // A second row for the same call, carrying the exception message so the failure
                // can be matched to the call row by SessionId and Metodo.
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Clientes",
                    Metodo = "Add",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();
                MotorClientes.MotorPRI.FechaEmpresaTrabalho();
                // The rethrow keeps only the message; the original exception type, stack trace and
                // inner exception are dropped.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Mirrors Add but delegates to Flag.Edit; obj reaches the log through string
        /// concatenation, so null shows as "obj: ".
        /// </summary>
        public void Edit(MotorIIObj.Flag.Cliente obj)
        {
            //Grava registo do SP Edit
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Clientes",
                Metodo = "Edit",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "obj: " + obj
            });
            appADO.SaveChanges();

            MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                // Edit opens the company exactly as Add does; only the Flag method and the Metodo
                // text differ.
                MotorClientes.MotorPRI = new ErpBS100.ErpBS();
                MotorClientes.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                MotorClientes.Edit(obj, perm);
                MotorClientes.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Clientes",
                    Metodo = "Edit",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();
                MotorClientes.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Named GetOne here but calls Flag.GetOneObj, returning a Cliente object rather than a
        /// DataSet.
        /// </summary>
        public MotorIIObj.Flag.Cliente GetOne(string chave)
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Clientes",
                Metodo = "GetOne",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "chave: " + chave
            });
            appADO.SaveChanges();

            MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                // GetOne and GetOneByNIF open the company the same way and return whatever Flag
                // hands back.
                MotorClientes.MotorPRI = new ErpBS100.ErpBS();
                MotorClientes.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                MotorIIObj.Flag.Cliente cliente = MotorClientes.GetOneObj(chave, perm);
                // The result is kept in cliente so the company is closed before it is returned.
                MotorClientes.MotorPRI.FechaEmpresaTrabalho();
                return cliente;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Clientes",
                    Metodo = "GetOne",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();
                MotorClientes.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Looks a Cliente up by numContribuinte through Flag.GetOneObjByNIF. The log text uses the
        /// "chave: " label, so a value of ABC is stored as "chave: ABC" and reads the same as a
        /// GetOne key; only Metodo tells them apart.
        /// </summary>
        public MotorIIObj.Flag.Cliente GetOneByNIF(string numContribuinte)
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Clientes",
                Metodo = "GetOneByNIF",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "chave: " + numContribuinte
            });
            appADO.SaveChanges();

            // Outside the try as in every Clientes method, so a missing or non-bool
            // isAdministrator throws here directly.
            MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                // The company is opened before GetOneObjByNIF runs and closed right after it
                // returns.
                MotorClientes.MotorPRI = new ErpBS100.ErpBS();
                MotorClientes.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                MotorIIObj.Flag.Cliente cliente = MotorClientes.GetOneObjByNIF(numContribuinte, perm);
                MotorClientes.MotorPRI.FechaEmpresaTrabalho();
                return cliente;
            }
            catch (Exception error)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Clientes",
                    Metodo = "GetOneByNIF",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + error.Message
                });
                appADO.SaveChanges();
                MotorClientes.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(error.Message);
            }
        }
        /// <summary>
        /// Passes the three filters to Flag.GetAll unchanged and returns its DataSet. Null filters
        /// become empty text in the log: codigoCli "C1" with the other two null gives "CodigoCli:
        /// C1, NomeCli: , NumContrib: ".
        /// </summary>
        public System.Data.DataSet GetAll(string codigoCli, string NomeCli, string NumContrib)
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Clientes",
                Metodo = "GetAll",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "CodigoCli: " + codigoCli + ", NomeCli: " + NomeCli + ", NumContrib: " + NumContrib
            });
            appADO.SaveChanges();

            MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorClientes.MotorPRI = new ErpBS100.ErpBS();
                MotorClientes.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // Argument order is codigoCli, NomeCli, NumContrib and then the Permissao, the
                // same order as this method's parameters.
                System.Data.DataSet ds = MotorClientes.GetAll(codigoCli,NomeCli,NumContrib, perm);
                MotorClientes.MotorPRI.FechaEmpresaTrabalho();
                return ds;
            }
            catch (Exception e)
            {
                // Logged under Metodo GetAll so it pairs with the call row written above.
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Clientes",
                    Metodo = "GetAll",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();
                MotorClientes.MotorPRI.FechaEmpresaTrabalho();
                // As in the other methods, the caller receives a new base Exception, so catch
                // handlers expecting the original type will not match.
                throw new Exception(e.Message);
            }
        }
    }
}
