/*
 * WCF contract for Distrito records keyed by one string: add, delete, read one as a DataSet and
 * list all as a DataTable.
 */
using System.ServiceModel;
using System.Data;
using System.Web;
using System.ServiceModel.Activation;

namespace WcfService.Services.Distritos
{
    [ServiceContract]
    public interface IDistritos
    {


        [OperationContract]
        void Add(MotorIIObj.Distrito obj);

        [OperationContract]
        void Delete(string chave);

        [OperationContract]
        DataSet GetOne(string chave);

        [OperationContract]
        DataTable GetAll();
    }
}
