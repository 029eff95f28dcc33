/*
 * Serves lookup lists, single records and account-code strings by turning the caller's ASP.NET
 * session into a MotorIIObj.Permissao. That permission object, together with any request
 * arguments, goes to a newly created MotorIIServ object, and its result is returned unchanged. The
 * only state shared between calls is the process-wide AppDomain.AssemblyResolve event. Each
 * endpoint unsubscribes and then resubscribes the static handler, so repeated requests do not pile
 * up extra subscriptions. When the runtime cannot locate an assembly, the handler looks for a
 * same-named DLL in a folder read from environment variables. Nothing is cached and no exception
 * is caught, so failures in session reads, assembly loading or the service classes reach the WCF
 * caller as thrown.
 */
using System;
using System.Data;
using System.Web;
using MotorIIObj;
using MotorIIServ;

namespace WcfService.Services.TabelasRelacionamento
{
    /// <summary>
    /// Service implementation for the lookup-table endpoints. Every method follows the same
    /// sequence: attach the assembly resolver, build a Permissao from the ASP.NET session, then
    /// delegate to a MotorIIServ class. The session must hold "Username", "Empresa" and
    /// "isAdministrator" before any call. A missing key makes ToString throw
    /// NullReferenceException. A missing or non-bool isAdministrator makes the unboxing cast throw.
    /// </summary>
    public class TabelasRelacionamento : ITabelasRelacionamento
    {
        /// <summary>
        /// Returns CondPagamentos.GetAll for the session's user and company. There are no
        /// arguments, so the rows depend only on the session values and the data behind the service
        /// class.
        /// </summary>
        public DataSet GetAllCondPag()
        {
            // The resolver is attached, once, before any MotorIIServ type is touched, so platform
            // assemblies that load during the call can be found in the platform folder.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            // A new Permissao is built on every call rather than kept in a field, so each request
            // carries its own session's user, company and administrator flag, and a change to the
            // session is seen on the next call. Outside an ASP.NET request with session state,
            // HttpContext.Current or its Session is null and this line throws before any lookup
            // runs.
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            // The service object lives only for this call. Nothing here catches its exceptions, so
            // they go straight back to the WCF caller.
            return new CondPagamentos().GetAll(oPermissao);
        }
        /// <summary>
        /// Same sequence as GetAllCondPag, served by ModosPag.GetAll with no filter arguments.
        /// </summary>
        public DataSet GetAllModPag()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new ModosPag().GetAll(oPermissao);
        }
        /// <summary>
        /// Returns the full country list from Paises.GetAll for the session's company context.
        /// </summary>
        public DataSet GetAllPaises()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            // The namespace-qualified name fixes this call to MotorIIServ.Paises, regardless of
            // what the two using directives bring into scope.
            return new MotorIIServ.Paises().GetAll(oPermissao);
        }
        /// <summary>
        /// Looks up one country by key. chave is forwarded unchecked, so a null, empty or unknown
        /// key is handled entirely by Paises.GetOne, and the result is still a DataSet rather than
        /// a single object.
        /// </summary>
        public DataSet GetOnePaises(string chave)
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new MotorIIServ.Paises().GetOne(chave, oPermissao);
        }
        /// <summary>
        /// Lists all item families through FamiliasArtigos.GetAll, with no filter beyond the
        /// session permission.
        /// </summary>
        public DataSet GetAllFamiliasArtigos()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new FamiliasArtigos().GetAll(oPermissao);
        }
        /// <summary>
        /// Unlike most endpoints, this returns a Familia object from GetOneObj instead of a
        /// DataSet. Callers get a typed record for the given familia code, and whatever GetOneObj
        /// returns for a missing code is passed through as is.
        /// </summary>
        public Familia GetOneFamiliasArtigos(string familia)
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new FamiliasArtigos().GetOneObj(familia, oPermissao);
        }
        /// <summary>
        /// Sub-families are scoped by the familia argument, which is handed unchanged to
        /// SubFamiliasArtigos.GetAll, so the same sub-family code can appear under different
        /// families.
        /// </summary>
        public DataSet GetAllSubFamiliasArtigos(string familia)
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new SubFamiliasArtigos().GetAll(familia, oPermissao);
        }
        /// <summary>
        /// Fetches a single sub-family as a SubFamilia object. It needs both parts of its key, and
        /// the familia-then-subFamilia order must match GetOneObj's parameters, because swapping
        /// them would look up a different record.
        /// </summary>
        public SubFamilia GetOneSubFamiliasArtigos(string familia, string subFamilia)
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new SubFamiliasArtigos().GetOneObj(familia, subFamilia, oPermissao);
        }
        /// <summary>
        /// Lists item types via TipoArtigos.GetAll. There are no parameters, so only the session
        /// decides the scope.
        /// </summary>
        public DataSet GetAllTiposArtigos()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new TipoArtigos().GetAll(oPermissao);
        }
        /// <summary>
        /// Lists item brands via ArtigosMarcas.GetAll.
        /// </summary>
        public DataSet GetAllArtigosMarcas()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new ArtigosMarcas().GetAll(oPermissao);
        }
        /// <summary>
        /// Lists item models via ArtigosModelos.GetAll. Nothing here links models to a brand, so
        /// the full list is returned.
        /// </summary>
        public DataSet GetAllArtigosModelos()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new ArtigosModelos().GetAll(oPermissao);
        }
        /// <summary>
        /// Lists absence types via TiposFaltas.GetAll, following the same session-to-permission
        /// sequence.
        /// </summary>
        public DataSet GetAllTipoFaltas()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];
            return new TiposFaltas().GetAll(oPermissao);
        }
        /// <summary>
        /// Lists third-party types via TipoTerceiros.GetAll.
        /// </summary>
        public DataSet GetAllTipoTerceiro()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new TipoTerceiros().GetAll(oPermissao);
        }
        /// <summary>
        /// Lists the sales document types via TipoDocumentosVenda.GetAll.
        /// </summary>
        public DataSet GetAllTipoDocumentosVenda()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new TipoDocumentosVenda().GetAll(oPermissao);
        }
        /// <summary>
        /// The four filters are forwarded as received. Clientes and OutrosDevedores are plain
        /// bools, so they always carry a value, and Natureza and TipoDocumento may arrive null or
        /// empty, with no check made here.
        /// </summary>
        public DataSet GetAllTipoDocumentosCCT(string Natureza, string TipoDocumento, bool Clientes, bool OutrosDevedores)
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);            

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            // Unlike the other GetAll calls, this one takes the permission first and the filters
            // after it, in the same order as this method's parameters.
            return new TipoDocumentosCCT().GetAll(oPermissao, Natureza, TipoDocumento, Clientes, OutrosDevedores);
        }
        /// <summary>
        /// Lists purchase document types via TipoDocumentosCompra.GetAll.
        /// </summary>
        public DataSet GetAllTipoDocumentosCompra()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new TipoDocumentosCompra().GetAll(oPermissao);
        }
        /// <summary>
        /// Uses the same TipoDocumentosCCT class as GetAllTipoDocumentosCCT, but asks for the
        /// series defined for one document type, given by tipoDoc.
        /// </summary>
        public DataSet GetAllSeriesTipoDocumentosCCT(string tipoDoc)
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new TipoDocumentosCCT().GetAllSeriesTipoDocumentosCCT(tipoDoc, oPermissao);
        }
        /// <summary>
        /// Returns the series of a sales document type. SeriesVendas.GetAll receives tipoDoc
        /// unchanged.
        /// </summary>
        public DataSet GetAllSeriesDocumentosVenda(string tipoDoc)
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);


            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new SeriesVendas().GetAll(tipoDoc, oPermissao);
        }
        /// <summary>
        /// Narrows to one series of one sales document type. Both parts of the key go to
        /// SeriesVendas.GetNumViasDoc in the same order they arrive.
        /// </summary>
        public DataSet GetNumViasDocSeriesDocumentosVenda(string tipoDoc, string serie)
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);


            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new SeriesVendas().GetNumViasDoc(tipoDoc, serie, oPermissao);
        }
        /// <summary>
        /// Purchase counterpart of GetAllSeriesDocumentosVenda, served by SeriesCompras.GetAll.
        /// </summary>
        public DataSet GetAllSeriesDocumentosCompra(string tipoDoc)
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new SeriesCompras().GetAll(tipoDoc, oPermissao);
        }
        /// <summary>
        /// Purchase counterpart of GetNumViasDocSeriesDocumentosVenda. tipoDoc and serie go to
        /// SeriesCompras.GetNumViasDoc in that order.
        /// </summary>
        public DataSet GetNumViasDocSeriesDocumentosCompra(string tipoDoc, string serie)
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);


            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new SeriesCompras().GetNumViasDoc(tipoDoc, serie, oPermissao);
        }
        /// <summary>
        /// Lists banks via Bancos.GetAll. A bank code from this list is what GetAllContasBancarias
        /// expects.
        /// </summary>
        public DataSet GetAllBancos()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new Bancos().GetAll(oPermissao);
        }
        /// <summary>
        /// Returns the accounts of the bank given by banco, passed unchanged to
        /// ContasBancarias.GetAll.
        /// </summary>
        public DataSet GetAllContasBancarias(string banco)
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new ContasBancarias().GetAll(banco, oPermissao);
        }
        /// <summary>
        /// Lists operating units via UnidadesExploracao.GetAll.
        /// </summary>
        public DataSet GetAllUnidadesExploracao()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);


            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new UnidadesExploracao().GetAll(oPermissao);
        }
        /// <summary>
        /// Although named GetOne, this calls the ArtigoMoedas.GetAll overload that takes artigo and
        /// returns a DataSet. The System-qualified names below resolve to the same members as the
        /// short forms used elsewhere, because System and System.Web are imported.
        /// </summary>
        public DataSet GetOneArtigosMoedas(string artigo)
        {
            System.AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            System.AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);


            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = System.Web.HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = System.Web.HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)System.Web.HttpContext.Current.Session["isAdministrator"];

            return new ArtigoMoedas().GetAll(artigo, oPermissao);
        }
        /// <summary>
        /// The list comes from the nested type ArtigoMoedas.Flag, not from ArtigoMoedas itself as
        /// in GetOneArtigosMoedas, so the two endpoints are served by different classes.
        /// </summary>
        public DataSet GetAllArtigosMoedas()
        {
            System.AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            System.AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = System.Web.HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = System.Web.HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)System.Web.HttpContext.Current.Session["isAdministrator"];

            return new ArtigoMoedas.Flag().GetAll(oPermissao);
        }
        /// <summary>
        /// Lists categories via Categorias.GetAll.
        /// </summary>
        public DataSet GetAllCategorias()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);


            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new Categorias().GetAll(oPermissao);
        }
        /// <summary>
        /// Lists departments via Departamentos.GetAll.
        /// </summary>
        public DataSet GetAllDepartamentos()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);


            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new Departamentos().GetAll(oPermissao);
        }
        /// <summary>
        /// Lists overtime types via TiposHoraExtra.GetAll.
        /// </summary>
        public DataSet GetAllTipoHoraExtra()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
           

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new TiposHoraExtra().GetAll(oPermissao);
        }
        /// <summary>
        /// Lists VAT rates via Ivas.GetAll, with no filter beyond the session permission.
        /// </summary>
        public DataSet GetAllIvas()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);


            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new Ivas().GetAll(oPermissao);
        }
        /// <summary>
        /// Lists warehouses via Armazens.GetAll.
        /// </summary>
        public DataSet GetAllArmazens()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new Armazens().GetAll(oPermissao);
        }
        /// <summary>
        /// Lists salespeople via Vendedores.GetAll.
        /// </summary>
        public DataSet GetAllVendedores()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);


            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new Vendedores().GetAll(oPermissao);
        }

        private static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName(args.Name);
            // If GetPathPlataforma returns null because neither variable is set, Path.Combine
            // throws ArgumentNullException inside the handler instead of the handler returning
            // null.
            string path = System.IO.Path.Combine(GetPathPlataforma(), assemblyName.Name + ".dll");
            // File.Exists answers false instead of throwing when the path is malformed or
            // unreadable, which falls through to the null return. Assembly.LoadFrom loads the file
            // from that exact path.
            if (System.IO.File.Exists(path)) return System.Reflection.Assembly.LoadFrom(path);

            return null;
        }
        /// <summary>
        /// PERCURSOSGP100 wins whenever it is set. Only null is tested, so an empty value is
        /// returned as is, and Path.Combine("", "Abc.dll") then yields the bare "Abc.dll", checked
        /// relative to the current directory.
        /// </summary>
        private static string GetPathPlataforma()
        {
            // This initial value is overwritten on both branches, so the method returns null, not
            // an empty string, when neither variable exists.
            string caminho = "";
            if (System.Environment.GetEnvironmentVariable("PERCURSOSGP100") != null)
            {
                caminho = System.Environment.GetEnvironmentVariable("PERCURSOSGP100");
            }
            else
            {
                caminho = System.Environment.GetEnvironmentVariable("PERCURSOSGE100");
            }

            return caminho;
        }
        /// <summary>
        /// Lists sales integration documents via DocVendasIntegracao.GetAll, with no document
        /// filter.
        /// </summary>
        public DataSet GetAllDocVendasIntegracao()
        {
            System.AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            System.AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            
            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = System.Web.HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = System.Web.HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)System.Web.HttpContext.Current.Session["isAdministrator"];

            return new DocVendasIntegracao().GetAll(oPermissao);
        }
        /// <summary>
        /// Same DocVendasIntegracao class as GetAllDocVendasIntegracao, but it calls GetAllArtigos
        /// for the item-level list.
        /// </summary>
        public DataSet GetAllDocVendasIntegracaoArtigos()
        {
            System.AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            System.AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = System.Web.HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = System.Web.HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)System.Web.HttpContext.Current.Session["isAdministrator"];

            return new DocVendasIntegracao().GetAllArtigos(oPermissao);
        }
        /// <summary>
        /// Cost-side counterpart of GetAllDocVendasIntegracaoArtigos, served by
        /// DocCustosIntegracao.GetAllArtigos.
        /// </summary>
        public DataSet GetAllDocCustosIntegracaoArtigos()
        {
            System.AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            System.AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = System.Web.HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = System.Web.HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)System.Web.HttpContext.Current.Session["isAdministrator"];

            return new DocCustosIntegracao().GetAllArtigos(oPermissao);
        }
        /// <summary>
        /// DocOrigemId picks the int overload of DocVendasIntegracao.GetAll. Being a value type, it
        /// is never null, and zero or negative ids are passed through without a check.
        /// </summary>
        public DataSet GetAllDocVendasIntegracaoByDocOrigemId(int DocOrigemId)
        {
            System.AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            System.AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = System.Web.HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = System.Web.HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)System.Web.HttpContext.Current.Session["isAdministrator"];

            return new DocVendasIntegracao().GetAll(DocOrigemId, oPermissao);
        }
        /// <summary>
        /// Cost-side counterpart of GetAllDocVendasIntegracao, served by
        /// DocCustosIntegracao.GetAll.
        /// </summary>
        public DataSet GetAllDocCustosIntegracao()
        {
            System.AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            System.AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            
            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = System.Web.HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = System.Web.HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)System.Web.HttpContext.Current.Session["isAdministrator"];

            return new DocCustosIntegracao().GetAll(oPermissao);
        }
        /// <summary>
        /// Returns a plain string, not a DataSet. The five strings are forwarded positionally, so
        /// their order here must stay in step with ContaCBL.GetContaCBL's parameters, or values
        /// land in the wrong slots without any compile error.
        /// </summary>
        public string GetContaCBL(string Tabela, string Ano, string Plano, string Entidade, string Coluna)
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new ContaCBL().GetContaCBL(Tabela, Ano, Plano, Entidade, Coluna, oPermissao);
        }
        /// <summary>
        /// Takes the same five arguments in the same order as GetContaCBL and returns the string
        /// produced by ContaCBL.SetContaCBLAutomatica unchanged.
        /// </summary>
        public string SetContaCBLAutomatica(string Tabela, string Ano, string Plano, string Entidade, string Coluna)
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new ContaCBL().SetContaCBLAutomatica(Tabela, Ano, Plano, Entidade, Coluna, oPermissao);
        }
        /// <summary>
        /// Same argument list as the other two ContaCBL endpoints, forwarded in order to
        /// GetContaCBLAutomatica, whose string result is returned as is.
        /// </summary>
        public string GetContaCBLAutomatica(string Tabela, string Ano, string Plano, string Entidade, string Coluna)
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new ContaCBL().GetContaCBLAutomatica(Tabela, Ano, Plano, Entidade, Coluna, oPermissao);
        }
        /// <summary>
        /// Served by DocVendasIntegracao, the class behind the sales integration endpoints, through
        /// its GetAllTransformacoesDocs method.
        /// </summary>
        public DataSet GetAllTransformacoesDocs()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //Get User/Company
            MotorIIObj.Permissao oPermissao = new MotorIIObj.Permissao();
            oPermissao.Utilizador = HttpContext.Current.Session["Username"].ToString();
            oPermissao.Empresa = HttpContext.Current.Session["Empresa"].ToString();
            oPermissao.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

            return new DocVendasIntegracao().GetAllTransformacoesDocs(oPermissao);
        }
    }
}
