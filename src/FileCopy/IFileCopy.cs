/*
 * WCF contract exposing the single file-storing operation.
 */
using System.ServiceModel;

namespace WcfService.Services.FileCopy
{
    [ServiceContract]
    public interface IFileCopy
    {
        [OperationContract]
        bool CopyFile(Anexo anexo);
    }
}
