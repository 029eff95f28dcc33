/*
 * WCF contract with two sign-in operations, one taking only credentials and one also naming the
 * company by NomeEmpresa.
 */
using System.ServiceModel;

namespace WcfService.Services.Authentication
{
    [ServiceContract]
    public interface IAuthentication
    {

        [OperationContract]
        void Authenticate(string username , string password);

        [OperationContract]
        void AuthenticateByEmpresa (string NomeEmpresa, string username, string password);

    }
}
