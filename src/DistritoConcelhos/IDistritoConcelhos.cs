/*
 * WCF contract for DistritoConcelho records: Delete and GetOne identify a record by Distrito plus
 * Concelho, GetOne returns a DataSet and GetAll a DataTable.
 */
using System.ServiceModel;
using System.Data;
using System.Web;
using System.ServiceModel.Activation;

namespace WcfService.Services.DistritoConcelhos
{
    [ServiceContract]
    public interface IDistritoConcelhos
    {
        [OperationContract]
        void Add(MotorIIObj.DistritoConcelho obj);

        [OperationContract]
        void Delete(string Distrito, string Concelho);

        [OperationContract]
        DataSet GetOne(string Distrito, string Concelho);

        [OperationContract]
        DataTable GetAll();
    }
}
