/*
 * WCF contract for OutrosTerceiros records: add and edit, fetch one by key or by tax number, and
 * list by code, name and tax-number filters as a DataSet.
 */
using MotorIIObj.Flag;
using System.Data;
using System.ServiceModel;

namespace WcfService.Services.OutrosTerceiros
{
    [ServiceContract]
    public interface IOutrosTerceiros
    {
        [OperationContract]
        void Add(MotorIIObj.OutrosTerceiros obj);

        [OperationContract]
        void Edit(MotorIIObj.OutrosTerceiros obj);

        [OperationContract]
        MotorIIObj.OutrosTerceiros GetOne(string chave);

        [OperationContract]
        MotorIIObj.OutrosTerceiros GetOneByNIF(string chave);

        [OperationContract]
        DataSet GetAll(string codigoCli, string NomeCli, string NumContrib);

    }
}
