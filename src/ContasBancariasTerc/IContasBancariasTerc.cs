/*
 * WCF contract with one operation saving an entity's bank account.
 */
using System.ServiceModel;

namespace WcfService.Services.ContasBancariasTerc
{
    [ServiceContract]
    public interface IContasBancariasTerc
    {
        [OperationContract]
        bool Add(MotorIIObj.Ellarix.ContaBancariaTerc obj);
    }
}
