/*
 * WCF contract for clients: add and edit, fetch one by key or by tax number, and list those
 * matching code, name and tax-number filters as a DataSet.
 */
using MotorIIObj.Flag;
using System.Data;
using System.ServiceModel;

namespace WcfService.Services.Clientes
{
    [ServiceContract]
    public interface IClientes
    {
        [OperationContract]
        void Add(Cliente obj);

        [OperationContract]
        void Edit(Cliente obj);

        [OperationContract]
        Cliente GetOne(string chave);

        [OperationContract]
        Cliente GetOneByNIF(string chave);

        [OperationContract]
        DataSet GetAll(string codigoCli, string NomeCli, string NumContrib);

    }
}
