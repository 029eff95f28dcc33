/*
 * WCF contract for suppliers: add, edit, fetch one by code or by tax number, and list all as a
 * DataSet.
 */
using System;
using System.ServiceModel;
using System.Data;
using MotorIIObj.Flag;

namespace WcfService.Services.Fornecedores
{
    [ServiceContract]
    public interface IFornecedores
    {
        [OperationContract]
        void Add(Fornecedor obj);

        [OperationContract]
        void Edit(Fornecedor obj);

        [OperationContract]
        Fornecedor GetOne(String Fornecedor);

        [OperationContract]
        Fornecedor GetOneByNIF(String chave);

        [OperationContract]
        DataSet GetAll();
    }
}
