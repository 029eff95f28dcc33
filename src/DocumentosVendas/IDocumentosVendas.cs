/*
 * WCF contract for sales documents: single and array adds returning Int32 values, a PDF as bytes,
 * one document by type, series and number, and a client's documents in a date range.
 */
using MotorIIObj.Flag;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace WcfService.Services.DocumentosVendas
{
    [ServiceContract]
    public interface IDocumentosVendas
    {
        [OperationContract]
        Int32 Add(DocumentoVenda obj);

        [OperationContract]
        List<Int32> AddArr(DocumentoVenda[] obj);

        [OperationContract]
        byte[] GetDocPdf(String tipoDoc, Int32 numDoc, String serie, MotorIIObj.Mapa.ViaDocumento numVia);

        [OperationContract]
        DocumentoVenda GetOne(String tipoDoc, String serie, Int32 numDoc);

        [OperationContract]
        List<DocumentoVenda> GetAllByCliente(String cliente, String tipoDoc, DateTime dataInicial, DateTime dataFinal);
    }
}
