/*
 * Declares a WCF service contract through which clients read lookup and reference tables of the
 * ERP back end. Most operations return a DataSet, some filtered by a key, document type, series or
 * bank. Two return the ERP's own Familia and SubFamilia objects, and three return a single string
 * for a table, year, plan, entity and column combination. The operations take no shared session
 * arguments, and the contract sets no call order among them.
 */
using System.Data;
using System.Data.SqlTypes;
using System.ServiceModel;
using ErpBS100;
using MotorIIObj;

namespace WcfService.Services.TabelasRelacionamento
{
    /// <summary>
    /// ServiceContract lets WCF expose the interface, and only members carrying OperationContract
    /// become callable operations, so a new member without that attribute is invisible to clients.
    /// </summary>
    [ServiceContract]
    public interface ITabelasRelacionamento
    {
        [OperationContract]
        DataSet GetAllCondPag();

        [OperationContract]
        DataSet GetAllModPag();

        [OperationContract]
        DataSet GetAllPaises();

        [OperationContract]
        DataSet GetOnePaises(string chave);

        [OperationContract]
        DataSet GetAllFamiliasArtigos();

        /// <summary>
        /// This returns an ERP object rather than a DataSet, so WCF must be able to serialize
        /// Familia for the call to reach the client.
        /// </summary>
        [OperationContract]
        Familia GetOneFamiliasArtigos(string familia);

        [OperationContract]
        DataSet GetAllSubFamiliasArtigos(string familia);

        /// <summary>
        /// The subfamily is looked up together with its parent family, so both keys are required.
        /// </summary>
        [OperationContract]
        SubFamilia GetOneSubFamiliasArtigos(string familia, string subFamilia);

        [OperationContract]
        DataSet GetAllTiposArtigos();

        [OperationContract]
        DataSet GetAllArtigosMarcas();

        [OperationContract]
        DataSet GetAllArtigosModelos();

        [OperationContract]
        DataSet GetAllTipoFaltas();

        [OperationContract]
        DataSet GetAllTipoTerceiro();

        [OperationContract]
        DataSet GetAllTipoDocumentosVenda();

        [OperationContract]
        DataSet GetAllTipoDocumentosCCT(string Natureza, string TipoDocumento, bool Clientes, bool OutrosDevedores);

        [OperationContract]
        DataSet GetAllTipoDocumentosCompra();

        [OperationContract]
        DataSet GetAllSeriesTipoDocumentosCCT(string tipoDoc);

        [OperationContract]
        DataSet GetAllSeriesDocumentosVenda(string tipoDoc);

        /// <summary>
        /// This is narrowed by both document type and series, unlike the series listing above,
        /// which takes only the type.
        /// </summary>
        [OperationContract]
        DataSet GetNumViasDocSeriesDocumentosVenda(string tipoDoc, string serie);

        [OperationContract]
        DataSet GetAllSeriesDocumentosCompra(string tipoDoc);

        [OperationContract]
        DataSet GetNumViasDocSeriesDocumentosCompra(string tipoDoc, string serie);

        [OperationContract]
        DataSet GetAllBancos();

        [OperationContract]
        DataSet GetAllContasBancarias(string banco);

        [OperationContract]
        DataSet GetAllUnidadesExploracao();

        [OperationContract]
        DataSet GetOneArtigosMoedas(string artigo);

        [OperationContract]
        DataSet GetAllArtigosMoedas();

        [OperationContract]
        DataSet GetAllCategorias();

        [OperationContract]
        DataSet GetAllDepartamentos();

        [OperationContract]
        DataSet GetAllTipoHoraExtra();

        [OperationContract]
        DataSet GetAllIvas();

        [OperationContract]
        DataSet GetAllArmazens();

        [OperationContract]
        DataSet GetAllVendedores();

        [OperationContract]
        DataSet GetAllDocVendasIntegracao();

        [OperationContract]
        DataSet GetAllDocVendasIntegracaoArtigos();

        [OperationContract]
        DataSet GetAllDocCustosIntegracaoArtigos();

        [OperationContract]
        DataSet GetAllDocVendasIntegracaoByDocOrigemId(int DocOrigemId);

        [OperationContract]
        DataSet GetAllDocCustosIntegracao();

        /// <summary>
        /// These three operations share one five-argument signature and each returns a plain
        /// string, including the Set variant.
        /// </summary>
        [OperationContract]
        string GetContaCBL(string Tabela, string Ano, string Plano, string Entidade, string Coluna);

        [OperationContract]
        string GetContaCBLAutomatica(string Tabela, string Ano, string Plano, string Entidade, string Coluna);

        [OperationContract]
        string SetContaCBLAutomatica(string Tabela, string Ano, string Plano, string Entidade, string Coluna);

        [OperationContract]
        DataSet GetAllTransformacoesDocs();
    }
}
