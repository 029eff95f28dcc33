/*
 * WCF contract for the article catalogue: adding, editing and reading articles, listing them by
 * filters, and querying stock and prices, returned as DataSets or typed objects.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ServiceModel;
using MotorIIObj.Flag;
using MotorIIObj;


namespace WcfService.Services.Artigos
{
    [ServiceContract]
    public interface IArtigos
    {
        [OperationContract]
        void Add(Artigo artigo);

        [OperationContract]
        void Edit(Artigo artigo);

        [OperationContract]
        Artigo GetOne(string chave);

        /// <summary>
        /// Anulado is a nullable bool, so a client can pass null as well as true or false.
        /// </summary>
        [OperationContract]
        DataSet GetAll(string Descricao, string Familia, Nullable<bool> Anulado);


        [OperationContract]
        DataSet GetStock(string Artigo);

        [OperationContract]
        DataSet GetPrecos(string Artigo);

        [OperationContract]
        double GetPrecoArtigo(string codArtigo, string moeda, string unidade, string LinhaPrecos);

        [OperationContract]
        ArtigoAUX GetPrecoSugerido(string codArtigo, string moeda, string unidade, string codCliente, double preco, int quantidade);

        /// <summary>
        /// Batch form of the price lookup: takes a list of article codes and returns an ArtigoAUX
        /// list for the given client, currency, unit and price line.
        /// </summary>
        [OperationContract]
        List<ArtigoAUX> GetPrecosTotalList(List<string> listaCodArtigos, string codCliente, string moeda, string unidade, string LinhaPrecos);

        [OperationContract]
        void AbreEmpresa(string empresa, string utilizador, string password);

        [OperationContract]
        void FechaEmpresa();
       
    }
}
