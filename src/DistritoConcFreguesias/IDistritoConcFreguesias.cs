/*
 * WCF contract for DistritoConcFreguesia records: Add takes the object, while Delete and GetOne
 * take Distrito, Concelho and Freguesia together as the key; GetAll returns a DataTable.
 */
using System.ServiceModel;
using System.Data;
using System.Web;
using System.ServiceModel.Activation;

namespace WcfService.Services.DistritoConcFreguesias
{
    [ServiceContract]
    public interface IDistritoConcFreguesias
    {
        [OperationContract]
        void Add(MotorIIObj.DistritoConcFreguesia obj);

        [OperationContract]
        void Delete(string Distrito, string Concelho, string Freguesia);

        [OperationContract]
        DataSet GetOne(string Distrito, string Concelho, string Freguesia);

        [OperationContract]
        DataTable GetAll();
    }
}
