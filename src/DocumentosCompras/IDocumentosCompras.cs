/*
 * WCF contract for purchase documents: add one or an array with Int32 results, read one, list them
 * by supplier and date range, and render a document as bytes.
 */
using MotorIIObj.Flag;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace WcfService.Services.DocumentosCompras
{
    [ServiceContract]
    public interface IDocumentosCompras
    {
        [OperationContract]
        Int32 Add(DocumentoCompra obj);

        [OperationContract]
        List<Int32> AddArr(DocumentoCompra[] obj);

        [OperationContract]
        DocumentoCompra GetOne(String TipoDoc, String Serie, Int32 NumDoc);

        [OperationContract]
        List<DocumentoCompra> GetAll();

        [OperationContract]
        List<DocumentoCompra> GetAllByFornecedor(String fornecedor , String tipoDoc , DateTime dataInicial , DateTime dataFinal);

        /// <summary>
        /// Unlike GetOne, the number comes before the series here, so arguments cannot be passed in
        /// GetOne's order.
        /// </summary>
        [OperationContract]
        byte[] GetDocPdf(String TipoDoc, Int32 numDoc, String serie , MotorIIObj.Mapa.ViaDocumento numVia);

        [OperationContract]
        byte[] GetDocCrystal(String TipoDoc, Int32 numDoc, String serie, MotorIIObj.Mapa.ViaDocumento numVia); 

    }
}
