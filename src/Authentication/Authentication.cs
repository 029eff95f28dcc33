/*
 * Stores a caller's credentials and company in the ASP.NET session, logs the call through AppADO,
 * then checks the credentials by opening the company, either through ErpBS with the NomeEmpresa
 * app setting or through StdPlatBS with a company the caller names. The CentrosCusto and Clientes
 * services read these same session keys on every call, so one of the two authenticate methods must
 * succeed earlier in the same session. IsAlive runs the platform check alone, with no session or
 * log. Each public method first attaches CurrentDomain_AssemblyResolve.
 */
using System;
using System.Web;
using ErpBS100;
using StdBE100;
using StdPlatBS100;
using System.Reflection;
using System.IO;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web.SessionState;

namespace WcfService.Services.Authentication
{
    /// <summary>
    /// Required compatibility runs the service inside the ASP.NET pipeline, which is what gives
    /// HttpContext.Current and its Session a value in these calls.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class Authentication : IAuthentication
    {
        public static StdPlatBS Platform { get; private set; }
        public static ErpBS Engine { get; private set; }
        public static bool EngineStatus { get; private set; }


        /// <summary>
        /// Returns nothing and leaves no company open on success; the lasting effects are the
        /// session values and the log row. If opening the company throws, the session is cleared
        /// and the original exception reaches the caller.
        /// </summary>
        public void Authenticate(string username, string password)
        {
            if (HttpContext.Current?.Session == null)
            {
                throw new Exception("Session is NULL");
            }
            // Removing before adding keeps a single subscription however often this runs, since
            // two delegates over the same static method compare equal.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            // Written before the credentials are checked, so the catch below has to clear them
            // again on failure.
            HttpContext.Current.Session["Username"] = username;
            HttpContext.Current.Session["Password"] = password;
            HttpContext.Current.Session["Empresa"] = ConfigurationManager.AppSettings["NomeEmpresa"];
            HttpContext.Current.Session["isAdministrator"] = true;

            // The log row is saved before the check, so failed attempts are recorded too; the
            // password appears only as *** in the arguments text.
            AppADO appADO = new AppADO();
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Authentication",
                Metodo = "Authenticate",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "username: " + username + ", password: ***"
            });
            appADO.SaveChanges();
            
            ErpBS engine = new ErpBS();
            try
            {
                engine.AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma.tpEmpresarial, ConfigurationManager.AppSettings["NomeEmpresa"], username, password, null, "DEFAULT", true);
            }
            catch
            {
                HttpContext.Current.Session.Clear();
                throw;
            }
            engine.FechaEmpresaTrabalho();
        }

        /// <summary>
        /// Same session and logging steps as Authenticate, but the company name comes from the
        /// caller and the check goes through StdPlatBS with a StdBSConfApl built from the
        /// credentials.
        /// </summary>
        public void AuthenticateByEmpresa(string NomeEmpresa, string username, string password)
        {
            if (HttpContext.Current?.Session == null)
            {
                throw new Exception("Session is NULL");
            }

            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            StdBSConfApl AplConf = new StdBSConfApl();
            StdPlatBS Plataforma = new StdPlatBS();
            AplConf.Instancia = "Default";
            AplConf.AbvtApl = "ERP";
            AplConf.Utilizador = username;
            AplConf.PwdUtilizador = password;
            AplConf.LicVersaoMinima = "10.00";
            StdBETransaccao pSSP = new StdBETransaccao();

            HttpContext.Current.Session["Username"] = username;
            HttpContext.Current.Session["Password"] = password;
            HttpContext.Current.Session["Empresa"] = NomeEmpresa;
            HttpContext.Current.Session["isAdministrator"] = true;

            AppADO appADO = new AppADO();
            appADO.Registos.Add(new L_Registo
            {
                SessionId = HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "Authentication",
                Metodo = "AuthenticateByEmpresa",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "username: " + username + ", password: ***, NomeEmpresa: " + NomeEmpresa
            });
            appADO.SaveChanges();

            try
            {
                Plataforma.AbrePlataformaEmpresa(NomeEmpresa, pSSP, AplConf, StdBETipos.EnumTipoPlataforma.tpEmpresarial);
            }
            catch
            {
                // Emptying the session here means later service calls find no stored credentials
                // from a failed attempt.
                HttpContext.Current.Session.Clear();
                throw;
            }
        }

        /// <summary>
        /// Opens the platform for the given company and returns its Inicializada flag; it reads no
        /// session and writes no log, so it needs no prior authentication.
        /// </summary>
        public bool IsAlive(string nomeEmpresa, string user, string password)
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            StdBSConfApl AplConf = new StdBSConfApl();
            StdPlatBS Plataforma = new StdPlatBS();
            StdBETipos.EnumTipoPlataforma TipoPlataforma = StdBETipos.EnumTipoPlataforma.tpEmpresarial;
            AplConf.Instancia = "Default";
            AplConf.AbvtApl = "ERP";
            AplConf.PwdUtilizador = password;
            AplConf.Utilizador = user;
            AplConf.LicVersaoMinima = "10.00";

            StdBETransaccao pSSP = new StdBETransaccao();

            try
            {
                Plataforma.AbrePlataformaEmpresa(nomeEmpresa, pSSP, AplConf, TipoPlataforma);
            }
            catch (Exception exc)
            {
                throw (exc);
            }

            return Plataforma.Inicializada;
        }

        /// <summary>
        /// Called by the runtime only after normal probing fails. Only the simple name is kept, so
        /// a request for "StdPlatBS100, Version=..., Culture=neutral" looks for StdPlatBS100.dll in
        /// the platform folder whatever version it asks for; returning null lets the load fail as
        /// usual.
        /// </summary>
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            AssemblyName myAssemblyName = new AssemblyName(args.Name);
            string dllName = myAssemblyName.Name + ".dll";
            // If neither environment variable is set the path is null and Path.Combine throws
            // ArgumentNullException inside the handler.
            string dllPath = Path.Combine(GetPathPlataforma(), dllName);

            if (File.Exists(dllPath)) return Assembly.LoadFrom(dllPath);

            return null;
        }

        /// <summary>
        /// PERCURSOSGP100 takes precedence whenever it is set; otherwise PERCURSOSGE100 is
        /// returned, which is null when that one is unset too.
        /// </summary>
        private static string GetPathPlataforma()
        {
            string path;

            if (Environment.GetEnvironmentVariable("PERCURSOSGP100") != null)
            {
                path = Environment.GetEnvironmentVariable("PERCURSOSGP100");
            }
            else
            {
                path = Environment.GetEnvironmentVariable("PERCURSOSGE100");
            }

            return path;
        }
    }

}
