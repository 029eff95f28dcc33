/*
 * WCF contract for OutraRetencao records: add one, read one by entity and entity type as a
 * DataSet, and list all.
 */
using System;
using System.ServiceModel;
using System.Data;
using MotorIIObj;
using MotorIIObj.Zalrodor;
using MotorIIObj.Ellarix;

namespace WcfService.Services.OutrasRetencoes
{
    [ServiceContract]
    public interface IOutrasRetencoes
    {
        
        [OperationContract]
        void Add(MotorIIObj.Zalrodor.OutraRetencao obj);

        [OperationContract]
        DataSet GetOne(String entidade, String tipoEntidade);

        [OperationContract]
        DataSet GetAll();
    }
}
