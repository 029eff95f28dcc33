/*
 * WCF contract for current-account entries: add one, returning an Int32, and check an external
 * document number by entity, type and year.
 */
using System;
using System.ServiceModel;
using MotorIIObj;
using MotorIIObj.Zalrodor;

namespace WcfService.Services.ContasCorrentes
{
    [ServiceContract]
    public interface IContasCorrentes
    {
        /// <summary>
        /// Função para adicionar um contasCorrente
        /// </summary>
        /// <param name="obj"></param>
        [OperationContract]
        Int32 Add(MotorIIObj.Zalrodor.ContasCorrentes obj);

        [OperationContract]
        Boolean CheckNumDocExterno(String Entidade, String NumDocExterno, String TipoDoc, Int32 Ano);

        /// <summary>
        /// Lacking [OperationContract], this method is left out of the service contract that
        /// clients see.
        /// </summary>
        Boolean AddAnexo(MotorIIObj.Anexo anexo);

    }




}
