/*
 * WCF contract for Pais records keyed by one string, with add, delete, a DataSet lookup and a
 * DataTable listing.
 */
using System.ServiceModel;
using System.Data;

namespace WcfService.Services.Paises
{
    [ServiceContract]
    public interface IPaises
    {
        [OperationContract]
        void Add(MotorIIObj.Pais obj);

        [OperationContract]
        void Delete(string chave);

        [OperationContract]
        DataSet GetOne(string chave);

        [OperationContract]
        DataTable GetAll();
    }
}
