/*
 * Forwards OutrosTerceiros requests to the MotorIIServ.OutrosTerceiros engine, wrapping every call
 * in the same sequence. The call and its arguments are logged to AppADO Registos and a Permissao
 * is built from the ASP.NET session. The ERP company is opened with the session's Empresa,
 * Username and Password, one engine method runs, the company is closed and the result is returned.
 * If anything inside the try throws, a second log record with the exception message is saved, the
 * company is closed and a new Exception carrying only that message is thrown. All five methods
 * share the two instance fields.
 */
using System;
using MotorIIServ;
using MotorIIObj;
using StdBE100;
using StdPlatBS100;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.ServiceModel.Activation;

namespace WcfService.Services.OutrosTerceiros
{
    public class OutrosTerceiros : IOutrosTerceiros
    {
        #region Variables

        /// <summary>
        /// Engine shared by all methods of this instance; each method gives it a new ErpBS as
        /// MotorPRI before opening the company.
        /// </summary>
        MotorIIServ.OutrosTerceiros MotorOutrosTerceiros = new MotorIIServ.OutrosTerceiros();
        /// <summary>
        /// Log context whose Registos set receives one L_Registo per call, plus one more per
        /// failure, with SaveChanges called right after each Add.
        /// </summary>
        AppADO appADO = new AppADO();

        #endregion

        #region Functions

        /// <summary>
        /// Função para adicionar um terceiro
        /// </summary>
        /// <param name="obj"></param>
        public void Add(MotorIIObj.OutrosTerceiros obj)
        {
            // The entry record is saved before any ERP work, so a call that later fails still
            // leaves it; a null obj is logged as 'obj: ' because obj?.ToString() yields null.
            appADO.Registos.Add(new L_Registo()
            {
                SessionId = System.Web.HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "OutrosTerceiros",
                Metodo = "Add",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "obj: " + obj?.ToString()
            });
            // Commits the entry record on its own, apart from the ERP operation that follows.
            appADO.SaveChanges();

            // These session reads sit outside the try, so a missing key throws straight to the
            // caller without an exception record or a company close.
            var perm = new Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                // A new ErpBS per call; the company opened on it is closed below on both the
                // success and failure paths.
                MotorOutrosTerceiros.MotorPRI = new ErpBS100.ErpBS();
                // Uses the tpProfissional platform type and the company and credentials stored in
                // the session.
                MotorOutrosTerceiros.MotorPRI.AbreEmpresaTrabalho(StdBETipos.EnumTipoPlataforma.tpProfissional,
                HttpContext.Current.Session["Empresa"].ToString(),
                HttpContext.Current.Session["Username"].ToString(),
                HttpContext.Current.Session["Password"].ToString());

                MotorOutrosTerceiros.Add(obj, perm);

                // Closed before the method ends, so a successful call leaves no company open on
                // this engine.
                MotorOutrosTerceiros.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception err)
            {
                // Second log record for the failure, keeping only the exception message, not its
                // type or stack.
                appADO.Registos.Add(new L_Registo()
                {
                    SessionId = System.Web.HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "OutrosTerceiros",
                    Metodo = "Add",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + err.Message
                });
                appADO.SaveChanges();
                // Runs even when AbreEmpresaTrabalho itself was what threw.
                MotorOutrosTerceiros.MotorPRI.FechaEmpresaTrabalho();
                // The rethrown Exception carries only the message, so callers lose the original
                // exception type.
                throw new Exception(err.Message);
            }
        }


        /// <summary>
        /// Same sequence as Add, but calls the engine's Edit, and both log records use Metodo
        /// 'Edit'.
        /// </summary>
        public void Edit(MotorIIObj.OutrosTerceiros obj)
        {
            appADO.Registos.Add(new L_Registo()
            {
                SessionId = System.Web.HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "OutrosTerceiros",
                Metodo = "Edit",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "obj: " + obj?.ToString()
            });
            appADO.SaveChanges();

            var perm = new Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                // Assigning a fresh ErpBS here discards any MotorPRI left on this engine by an
                // earlier call.
                MotorOutrosTerceiros.MotorPRI = new ErpBS100.ErpBS();
                MotorOutrosTerceiros.MotorPRI.AbreEmpresaTrabalho(StdBETipos.EnumTipoPlataforma.tpProfissional,
                HttpContext.Current.Session["Empresa"].ToString(),
                HttpContext.Current.Session["Username"].ToString(),
                HttpContext.Current.Session["Password"].ToString());

                MotorOutrosTerceiros.Edit(obj, perm);

                MotorOutrosTerceiros.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception err)
            {
                appADO.Registos.Add(new L_Registo()
                {
                    SessionId = System.Web.HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "OutrosTerceiros",
                    Metodo = "Edit",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + err.Message
                });
                appADO.SaveChanges();
                MotorOutrosTerceiros.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(err.Message);
            }
        }

        /// <summary>
        /// Fetches one record by chave through the engine's GetOneObj and returns it unchanged
        /// after closing the company.
        /// </summary>
        public MotorIIObj.OutrosTerceiros GetOne(string chave)
        {
            // Logs the key as 'chave: ' followed by its value; a null key appends nothing.
            appADO.Registos.Add(new L_Registo()
            {
                SessionId = System.Web.HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "OutrosTerceiros",
                Metodo = "GetOne",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "chave: " + chave
            });
            appADO.SaveChanges();
            // Permission fields come from Username, Empresa and isAdministrator in the session;
            // isAdministrator must be a boxed bool or the cast throws.
            var perm = new Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorOutrosTerceiros.MotorPRI = new ErpBS100.ErpBS();
                MotorOutrosTerceiros.MotorPRI.AbreEmpresaTrabalho(StdBETipos.EnumTipoPlataforma.tpProfissional,
                HttpContext.Current.Session["Empresa"].ToString(),
                HttpContext.Current.Session["Username"].ToString(),
                HttpContext.Current.Session["Password"].ToString());

                // Held in a local so the company can be closed before the record is returned.
                var cli = MotorOutrosTerceiros.GetOneObj(chave, perm);

                MotorOutrosTerceiros.MotorPRI.FechaEmpresaTrabalho();

                return cli;
            }
            catch (Exception err)
            {
                appADO.Registos.Add(new L_Registo()
                {
                    SessionId = System.Web.HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "OutrosTerceiros",
                    Metodo = "GetOne",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + err.Message
                });
                appADO.SaveChanges();
                MotorOutrosTerceiros.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(err.Message);
            }

        }

        /// <summary>
        /// Same flow as GetOne but looks up by tax number through GetOneObjByNIF; its log entry
        /// still labels the argument 'chave'.
        /// </summary>
        public MotorIIObj.OutrosTerceiros GetOneByNIF(string numContribuinte)
        {
            appADO.Registos.Add(new L_Registo()
            {
                SessionId = System.Web.HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "OutrosTerceiros",
                Metodo = "GetOneByNIF",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "chave: " + numContribuinte
            });
            appADO.SaveChanges();
            var perm = new Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                // As in every method, the company is reopened for this call rather than reused.
                MotorOutrosTerceiros.MotorPRI = new ErpBS100.ErpBS();
                MotorOutrosTerceiros.MotorPRI.AbreEmpresaTrabalho(StdBETipos.EnumTipoPlataforma.tpProfissional,
                HttpContext.Current.Session["Empresa"].ToString(),
                HttpContext.Current.Session["Username"].ToString(),
                HttpContext.Current.Session["Password"].ToString());

                var cli = MotorOutrosTerceiros.GetOneObjByNIF(numContribuinte, perm);

                MotorOutrosTerceiros.MotorPRI.FechaEmpresaTrabalho();

                return cli;
            }
            catch (Exception err)
            {
                appADO.Registos.Add(new L_Registo()
                {
                    SessionId = System.Web.HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "OutrosTerceiros",
                    Metodo = "GetOneByNIF",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + err.Message
                });
                appADO.SaveChanges();
                MotorOutrosTerceiros.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(err.Message);
            }

        }

        /// <summary>
        /// Passes the three filters and the permission to the engine's GetAll and returns its
        /// DataSet; filter values go to the engine as received, including null.
        /// </summary>
        public DataSet GetAll(string codigoCli, string NomeCli, string NumContrib)
        {
            // The arguments are joined into one string; for example codigoCli 'C01', NomeCli null
            // and NumContrib '123' log 'CodigoCli: C01, NomeCli: , NumContrib: 123'.
            appADO.Registos.Add(new L_Registo()
            {
                SessionId = System.Web.HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "OutrosTerceiros",
                Metodo = "GetAll",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "CodigoCli: " + codigoCli + ", NomeCli: " + NomeCli + ", NumContrib: " + NumContrib
            });
            appADO.SaveChanges();

            var perm = new Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorOutrosTerceiros.MotorPRI = new ErpBS100.ErpBS();
                MotorOutrosTerceiros.MotorPRI.AbreEmpresaTrabalho(StdBETipos.EnumTipoPlataforma.tpProfissional,
                HttpContext.Current.Session["Empresa"].ToString(),
                HttpContext.Current.Session["Username"].ToString(),
                HttpContext.Current.Session["Password"].ToString());

                var dataSet = MotorOutrosTerceiros.GetAll(codigoCli, NomeCli, NumContrib, perm);

                // The DataSet is taken before the close, so closing the company does not affect
                // what is returned.
                MotorOutrosTerceiros.MotorPRI.FechaEmpresaTrabalho();

                return dataSet;
            }
            catch (Exception err)
            {
                // The failure record shares SessionId, Classe and Metodo with the entry record
                // above, differing only in time and Argumentos.
                appADO.Registos.Add(new L_Registo()
                {
                    SessionId = System.Web.HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "OutrosTerceiros",
                    Metodo = "GetAll",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + err.Message
                });
                appADO.SaveChanges();
                MotorOutrosTerceiros.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(err.Message);
            }

        }

        #endregion

    }

}
