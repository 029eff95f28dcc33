/*
 * WCF contract for cost centres: add, edit, list all, and read one by code as a DataSet.
 */
using System.ServiceModel;
using System.Data;
using System.Runtime.Versioning;


namespace WcfService.Services.CentrosCusto
{
    [ServiceContract]
    public interface ICentrosCusto
    {

        
        [OperationContract]
        void Add(MotorIIObj.Zalrodor.CentroCusto obj);

        [OperationContract]
        void Edit(MotorIIObj.Zalrodor.CentroCusto obj);

        [OperationContract]
        DataSet GetOne(string centro);

        /// <summary>
        /// GetOneObj takes a CentroCusto object rather than a code string as its lookup argument.
        /// </summary>
        [OperationContract]
        MotorIIObj.Zalrodor.CentroCusto GetOneObj(MotorIIObj.Zalrodor.CentroCusto centro);

        [OperationContract]
        DataSet GetAll();

    }
}
