/*
 * Exposes item operations as a service, and each item call follows the same pattern. It records
 * the request in the audit table through AppADO and builds a Permissao from the user, company and
 * administrator flag held in the HTTP session. It then opens that company in the ERP with the
 * session's password, hands the work to the MotorII item handler and closes the company again. The
 * item calls therefore need Username, Empresa, Password and isAdministrator in the session, which
 * AbreEmpresa stores and FechaEmpresa partly removes. On failure a method writes a second audit
 * row with the exception message, closes the company and throws a new Exception carrying only that
 * message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using ErpBS100;
using StdBE100;
using StdPlatBS100;
using MotorIIObj;
using MotorIIObj.Flag;

namespace WcfService.Services.Artigos
{
    /// <summary>
    /// Holds one MotorII item handler and one audit context for the life of the instance. Every
    /// method replaces the handler's ERP engine before using it, so no method depends on the engine
    /// left by an earlier call.
    /// </summary>
    public class Artigos : IArtigos
    {
        /// <summary>
        /// Shared by all methods of this instance. Each call puts a fresh ErpBS into MotorPRI, so
        /// the MotorII layer works on the engine opened earlier in the same call.
        /// </summary>
        MotorIIServ.Artigos.Flag MotorArtigos = new MotorIIServ.Artigos.Flag();
        /// <summary>
        /// Audit context. Each method adds an L_Registo row and saves it at once, so the row
        /// persists even when the ERP work that follows fails.
        /// </summary>
        private AppADO appADO = new AppADO();

        /// <summary>
        /// Inserts a new item. A failure in opening the company or in the insert ends in the catch
        /// block, which logs it and throws again.
        /// </summary>
        public void Add(Artigo artigo)
        {
            // Reading the session keys here throws if the client has not opened a company. That
            // throw happens outside the try, so no exception row is written. The artigo is
            // concatenated; since Artigo declares no ToString, Argumentos holds its type name, not
            // its fields.
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Artigos",
                Metodo = "Add",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "obj: " + artigo
            });
            // Saved on its own and before the try, so the request is recorded even when opening
            // the company or the insert fails.
            appADO.SaveChanges();

            // The Permissao is the caller's identity as the MotorII layer sees it. It is built
            // from the session, not from the request arguments.
            MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            // The unboxing cast needs a bool stored under isAdministrator; a missing key throws
            // here, still outside the try.
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                // A new engine for this call, replacing whatever the handler held from an earlier
                // call.
                MotorArtigos.MotorPRI = new ErpBS100.ErpBS();
                // Opens the session's company with the session's user and password. The MotorII
                // call below runs against this open company, so this open must come first.
                MotorArtigos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // Runs the INSERT built in MotorIIServ.Artigos.Flag.Add, with the item's code,
                // description, family, unit and cancelled flag.
                MotorArtigos.Add(artigo, perm);
                // Closes the company on the success path only; the catch block closes it when any
                // step above throws.
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception e)
            {
                // A second audit row for the same call, holding only the exception message, so one
                // failed request leaves two rows.
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Artigos",
                    Metodo = "Add",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();
                // Reached whether the open, the MotorII call or the close above threw, so this
                // close runs in each of those cases.
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
                // Callers receive a plain Exception with the same message. The original
                // exception's type, stack trace and inner exception are not carried over.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Same flow as Add, but the item must already exist. MotorII's Edit throws when no row has
        /// the code, and that reaches callers through this method's catch block.
        /// </summary>
        public void Edit(Artigo artigo)
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Artigos",
                Metodo = "Edit",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "obj: " + artigo
            });
            // Persisted before the update is tried, so an attempted edit of a missing item is
            // still on record.
            appADO.SaveChanges();

            MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorArtigos.MotorPRI = new ErpBS100.ErpBS();
                MotorArtigos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // Updates description, family, unit and cancelled flag; the code only selects the
                // row and is never changed.
                MotorArtigos.Edit(artigo, perm);
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Artigos",
                    Metodo = "Edit",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the item whose code equals chave, read through MotorII's Objeto helper, which
        /// decides what comes back when no row matches.
        /// </summary>
        public Artigo GetOne(string chave)
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Artigos",
                Metodo = "GetOne",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "chave: " + chave
            });
            // The key is logged as "chave: " followed by its value; a null chave logs as an empty
            // value.
            appADO.SaveChanges();

            MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorArtigos.MotorPRI = new ErpBS100.ErpBS();
                MotorArtigos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // Kept in a local so the company can be closed before the value is returned.
                Artigo artigo = MotorArtigos.GetOne(chave, perm);
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
                return artigo;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Artigos",
                    Metodo = "GetOne",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Lists items as a DataSet. The description, family and cancelled filters each apply only
        /// when given, as the MotorII query decides.
        /// </summary>
        public DataSet GetAll(string Descricao, string Familia, Nullable<bool> Anulado)
        {
            // A null Anulado concatenates as an empty string. For example, Descricao "par",
            // Familia "F1" and no Anulado log as "Descricao: par, Familia: F1, Anulado: ".
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Artigos",
                Metodo = "GetAll",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "Descricao: " + Descricao + ", Familia: " + Familia + ", Anulado: " + Anulado
            });
            appADO.SaveChanges();

            MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorArtigos.MotorPRI = new ErpBS100.ErpBS();
                MotorArtigos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // The nullable flag is passed through unchanged, so null reaches the query as null
                // and does not become false.
                DataSet ds = MotorArtigos.GetAll(Descricao, Familia, Anulado, perm);
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
                return ds;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Artigos",
                    Metodo = "GetAll",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the item's stock per warehouse, one row for each warehouse, ordered by
        /// warehouse.
        /// </summary>
        public DataSet GetStock(string Artigo)
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Artigos",
                Metodo = "GetStock",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "Artigo: " + Artigo
            });
            appADO.SaveChanges();

            MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorArtigos.MotorPRI = new ErpBS100.ErpBS();
                MotorArtigos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // The code is passed as given; an unknown code gives an empty table rather than an
                // error.
                DataSet ds = MotorArtigos.GetStock(Artigo, perm);
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
                return ds;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Artigos",
                    Metodo = "GetStock",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the item's price rows per currency and unit from the ArtigoMoedas handler, which
        /// works on the company opened here.
        /// </summary>
        public DataSet GetPrecos(string Artigo)
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Artigos",
                Metodo = "GetPrecos",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "Artigo: " + Artigo
            });
            appADO.SaveChanges();

            MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorArtigos.MotorPRI = new ErpBS100.ErpBS();
                MotorArtigos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // MotorII hands its own open engine to ArtigoMoedas, so a single open and close
                // covers both handlers.
                DataSet ds = MotorArtigos.GetPrecos(Artigo, perm);
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
                return ds;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Artigos",
                    Metodo = "GetPrecos",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns one price. An unknown price line such as "PVP7" throws inside MotorII and
        /// reaches callers through the catch block. An item with no price row for that currency and
        /// unit gives 0.
        /// </summary>
        public double GetPrecoArtigo(string codArtigo, string moeda, string unidade, string LinhaPrecos)
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Artigos",
                Metodo = "GetPrecoArtigo",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "codArtigo: " + codArtigo + ", moeda: " + moeda + ", unidade: " + unidade + ", LinhaPrecos: " + LinhaPrecos
            });
            appADO.SaveChanges();

            MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorArtigos.MotorPRI = new ErpBS100.ErpBS();
                MotorArtigos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // LinhaPrecos is matched without regard to case, so "pvp1" and "PVP1" give the
                // same price.
                double preco = MotorArtigos.GetPrecoArtigo(codArtigo, moeda, unidade, LinhaPrecos, perm);
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
                return preco;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Artigos",
                    Metodo = "GetPrecoArtigo",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the given preco together with the price on the customer's own price line and the
        /// customer's discount. An unknown customer throws inside MotorII.
        /// </summary>
        public ArtigoAUX GetPrecoSugerido(string codArtigo, string moeda, string unidade, string codCliente, double preco, int quantidade)
        {
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Artigos",
                Metodo = "GetPrecoSugerido",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "codArtigo: " + codArtigo + ", moeda: " + moeda + ", unidade: " + unidade + ", codCliente: " + codCliente + ", preco: " + preco + ", quantidade: " + quantidade
            });
            // Every argument is logged, including quantidade, so preco and quantidade appear in
            // the audit row as the caller sent them.
            appADO.SaveChanges();

            MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorArtigos.MotorPRI = new ErpBS100.ErpBS();
                MotorArtigos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // The customer is read and both prices are computed within this one open company.
                ArtigoAUX artigoAUX = MotorArtigos.GetPrecoSugerido(codArtigo, moeda, unidade, codCliente, preco, quantidade, perm);
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
                return artigoAUX;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Artigos",
                    Metodo = "GetPrecoSugerido",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Prices a whole list of codes for one customer. A single open and close of the company
        /// covers every code, because MotorII prices them all in one call.
        /// </summary>
        public List<ArtigoAUX> GetPrecosTotalList(List<string> listaCodArtigos, string codCliente, string moeda, string unidade, string LinhaPrecos)
        {
            // string.Join throws on a null list before the row is saved and outside the try. Codes
            // A1 and B2 log as "listaCodArtigos: A1;B2".
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Artigos",
                Metodo = "GetPrecosTotalList",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "listaCodArtigos: " + string.Join(";", listaCodArtigos) + ", codCliente: " + codCliente + ", moeda: " + moeda + ", unidade: " + unidade + ", LinhaPrecos: " + LinhaPrecos
            });
            appADO.SaveChanges();

            MotorIIObj.Permissao perm = new MotorIIObj.Permissao();
            perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
            perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            try
            {
                MotorArtigos.MotorPRI = new ErpBS100.ErpBS();
                MotorArtigos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial,
                    HttpContext.Current.Session["Empresa"].ToString(),
                    HttpContext.Current.Session["Username"].ToString(),
                    HttpContext.Current.Session["Password"].ToString(), null, "DEFAULT", true);
                // The returned list keeps the order of listaCodArtigos. One failing code makes the
                // whole call fail, and no partial list is returned.
                List<ArtigoAUX> lista = MotorArtigos.GetPrecosTotalList(listaCodArtigos, codCliente, moeda, unidade, LinhaPrecos, perm);
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
                return lista;
            }
            catch (Exception e)
            {
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Artigos",
                    Metodo = "GetPrecosTotalList",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Opens the company with the given credentials and, when it opens, keeps them in the
        /// session as Authentication does, so that the client's following calls work in it.
        /// </summary>
        public void AbreEmpresa(string empresa, string utilizador, string password)
        {
            // Logged from the arguments, not from the session, because the session may not hold a
            // user or company yet. The password is masked.
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Artigos",
                Metodo = "AbreEmpresa",
                Utilizador = utilizador,
                Empresa = empresa,
                Argumentos = "empresa: " + empresa + ", utilizador: " + utilizador + ", password: ***"
            });
            appADO.SaveChanges();

            try
            {
                MotorArtigos.MotorPRI = new ErpBS100.ErpBS();
                // Opening with the given credentials is the check itself: a wrong company, user or
                // password throws here, before the session is touched.
                MotorArtigos.MotorPRI.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, empresa, utilizador, password, null, "DEFAULT", true);
                // Closed at once, because each later item call reopens the company itself with the
                // credentials stored below.
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();

                // These assignments run only after the open and close succeeded; a throw above
                // skips all of them.
                HttpContext.Current.Session["Username"] = utilizador;
                HttpContext.Current.Session["Password"] = password;
                HttpContext.Current.Session["Empresa"] = empresa;
                // Set to true on every successful open through this method, and copied into each
                // later Permissao.
                HttpContext.Current.Session["isAdministrator"] = true;
            }
            catch (Exception e)
            {
                // Uses the arguments again, because the session may not hold these values on this
                // path.
                appADO.Registos.Add(new L_Registo
                {
                    SessionId = HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "Artigos",
                    Metodo = "AbreEmpresa",
                    Utilizador = utilizador,
                    Empresa = empresa,
                    Argumentos = "Exception: " + e.Message
                });
                appADO.SaveChanges();
                MotorArtigos.MotorPRI.FechaEmpresaTrabalho();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Takes the company, user and password out of the session again: the client's following
        /// calls fail until it authenticates or opens a company.
        /// </summary>
        public void FechaEmpresa()
        {
            // The log reads Username and Empresa from the session, so calling this without them
            // throws before anything is removed.
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Artigos",
                Metodo = "FechaEmpresa",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = ""
            });
            appADO.SaveChanges();

            // Each item call closes the company it opened, so only the session needs clearing
            // here.
            HttpContext.Current.Session.Remove("Username");
            HttpContext.Current.Session.Remove("Password");
            HttpContext.Current.Session.Remove("Empresa");
        }
    }
}
