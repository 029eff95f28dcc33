/*
 * Exposes supplier operations as a service, and every method follows one sequence. It saves a
 * request row to the AppADO Registos set, builds a Permissao from the current HTTP session, and
 * opens an ERP company on a new ErpBS using the session's company, user name and password. It then
 * calls the matching MotorFornecedores engine method, closes the company and returns the engine's
 * result. On an exception inside the try, a second row holding only the message is saved, the
 * company is closed, and a new Exception with that message is thrown. The session keys Username,
 * Empresa, Password and isAdministrator must hold values on every call.
 */
using System;
using System.Web;
using MotorIIObj;
using MotorIIServ;
using System.Data;
using System.Data.Entity;
using MotorIIObj.Zalrodor;

namespace WcfService.Services.Fornecedores
{
    /// <summary>
    /// Implements IFornecedores. Its only state is the two fields below, which every method of the
    /// same instance reuses.
    /// </summary>
    public class Fornecedores : IFornecedores
    {
        /// <summary>
        /// The engine that does the supplier work. Each method assigns a fresh ErpBS to its
        /// MotorPRI and opens the company before the engine call, then closes it afterwards, so an
        /// engine call never runs on the previous call's ERP object.
        /// </summary>
        MotorIIServ.Fornecedores.Flag MotorFornecedores = new MotorIIServ.Fornecedores.Flag();

        /// <summary>
        /// One audit context per service object, used for both the request row and the exception
        /// row. Each Add to Registos is followed at once by SaveChanges, so the row is written
        /// before anything later can fail.
        /// </summary>
        AppADO appADO = new AppADO();
        /// <summary>
        /// Logs the request, then passes obj and the caller's permissions to the engine's Add
        /// inside an opened ERP company. Nothing is returned, so a failure shows up only as the
        /// rethrown exception.
        /// </summary>
        public void Add(MotorIIObj.Flag.Fornecedor obj)
        {
            // Argumentos joins the prefix directly to obj.ToString() with no separator, and a null
            // obj leaves just "obj". If Username or Empresa is missing from the session, the
            // indexer yields null and ToString throws here, outside the try, so no exception row
            // is written.
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Fornecedores",
                Metodo = "Add",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "obj" + obj
            });
            // Saving before the ERP work means the request is recorded even when the engine later
            // fails. A failed call therefore leaves two rows, the request and the exception, which
            // share SessionId and Metodo.
            appADO.SaveChanges();

            try
            {
                // In Add and Edit the Permissao is built inside the try. A missing or wrongly
                // typed isAdministrator value is therefore caught, logged and rethrown like an ERP
                // failure.
                Permissao Perm = new Permissao();
                Perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
                Perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                // The unboxing cast throws NullReferenceException when the key is absent and
                // InvalidCastException when it holds anything other than a bool.
                Perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];
                MotorFornecedores.MotorPRI = new ErpBS100.ErpBS();
                // Opens the company named in Session["Empresa"] as the session user with the
                // session password. It must come before the engine call, and FechaEmpresaTrabalho
                // must follow it on both the success and failure paths.
                MotorFornecedores.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);

                MotorFornecedores.Add(obj, Perm);

                // Closes the company on the success path. The catch closes it on failure, but only
                // after the failure row has been saved.
                MotorFornecedores.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception e)
            {
                // The exception row stores only e.Message, not the argument. To see what was sent,
                // match it with the preceding request row by SessionId and Metodo.
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Fornecedores",
                    Metodo = "Add",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                // Saved before closing the company, so the failure record is kept even if
                // FechaEmpresaTrabalho itself throws.
                appADO.SaveChanges();
                MotorFornecedores.MotorPRI.FechaEmpresaTrabalho();

                // Callers receive a plain Exception carrying only the message. The original
                // exception type, stack trace and inner exception are not passed on.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Same sequence as Add, but it delegates to the engine's Edit and logs Metodo as "Edit".
        /// Nothing is returned.
        /// </summary>
        public void Edit(MotorIIObj.Flag.Fornecedor obj)
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Fornecedores",
                Metodo = "Edit",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "obj" + obj
            });
            appADO.SaveChanges();

            try
            {
                Permissao Perm = new Permissao();
                Perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
                Perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                Perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];
                MotorFornecedores.MotorPRI = new ErpBS100.ErpBS();
                MotorFornecedores.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);

                MotorFornecedores.Edit(obj, Perm);

                MotorFornecedores.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Fornecedores",
                    Metodo = "Edit",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();
                MotorFornecedores.MotorPRI.FechaEmpresaTrabalho();

                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the supplier object the engine builds for chave. Unlike Add and Edit, the
        /// Permissao is built before the try, so a bad session value escapes uncaught with only the
        /// request row written.
        /// </summary>
        public MotorIIObj.Flag.Fornecedor GetOne(string chave)
        {
            // The key is appended with no separator, so chave "A1" is logged as "chaveA1".
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Fornecedores",
                Metodo = "GetOne",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "chave" + chave
            });
            appADO.SaveChanges();

            Permissao Perm = new Permissao();
            Perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            Perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            Perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorFornecedores.MotorPRI = new ErpBS100.ErpBS();
                MotorFornecedores.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // The result is held in a local so the company can be closed before it is
                // returned.
                MotorIIObj.Flag.Fornecedor fornecedor = MotorFornecedores.GetOneObj(chave, Perm);

                MotorFornecedores.MotorPRI.FechaEmpresaTrabalho();
                return fornecedor;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Fornecedores",
                    Metodo = "GetOne",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();

                MotorFornecedores.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Looks up a supplier by taxpayer number instead of by key. As in GetOne, failures here
        /// are rethrown.
        /// </summary>
        public MotorIIObj.Flag.Fornecedor GetOneByNIF(string numContribuinte)
        {
            // This prefix has a colon and a space, unlike GetOne, so numContribuinte "X9" is
            // logged as "chave: X9".
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Fornecedores",
                Metodo = "GetOneByNIF",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "chave: " + numContribuinte
            });
            appADO.SaveChanges();

            // Built outside the try, as in GetOne: a missing or non-bool session value throws here
            // without an exception row.
            Permissao Perm = new Permissao();
            Perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            Perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            Perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorFornecedores.MotorPRI = new ErpBS100.ErpBS();
                MotorFornecedores.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // Delegates to the engine's lookup by taxpayer number. What comes back when
                // nothing matches is decided by the engine, not here.
                MotorIIObj.Flag.Fornecedor fornecedor = MotorFornecedores.GetOneObjByNIF(numContribuinte, Perm);

                MotorFornecedores.MotorPRI.FechaEmpresaTrabalho();
                return fornecedor;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Fornecedores",
                    Metodo = "GetOneByNIF",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();

                MotorFornecedores.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the engine's DataSet unchanged, with every table it holds. The Paises service
        /// instead keeps only the first table.
        /// </summary>
        public DataSet GetAll()
        {
            // The method has no parameters, so Argumentos is logged as the empty string.
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Fornecedores",
                Metodo = "GetAll",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = ""
            });
            appADO.SaveChanges();

            Permissao Perm = new Permissao();
            Perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            Perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            Perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorFornecedores.MotorPRI = new ErpBS100.ErpBS();
                MotorFornecedores.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, HttpContext.Current.Session["Empresa"].ToString(), HttpContext.Current.Session["Username"].ToString(), HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                DataSet fornecedores = MotorFornecedores.GetAll(Perm);

                MotorFornecedores.MotorPRI.FechaEmpresaTrabalho();
                return fornecedores;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Fornecedores",
                    Metodo = "GetAll",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();


                // Runs after the failure row is saved, as in the other methods, and before the
                // rethrow.
                MotorFornecedores.MotorPRI.FechaEmpresaTrabalho();

                throw new Exception(e.Message);
            }
        }
    }
}
