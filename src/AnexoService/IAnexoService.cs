/*
 * WCF contract exposing attachment registration and plain file storage as two service operations.
 */
using System.ServiceModel;

namespace WcfService.Services.AnexoService
{
    [ServiceContract]
    public interface IAnexoService
    {
        [OperationContract]
        bool AddAnexo(Anexo anexo);

        [OperationContract]
        bool CopyFile(Anexo anexo);
    }
}
