/*
 * Stores and reads sales and purchase documents with their lines, keeping each module apart by a
 * module code that every query binds as @p0. Add takes the next number in the document's type and
 * series inside the header insert, then writes the lines under that number. Reads go through
 * Lista, which loads the headers and then each document's lines with a further query. GetDocPdf
 * and AddAnexo look the document up through GetOne first and throw when it is absent, and the two
 * Flag subclasses only fix the module code and expose the protected queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using MotorIIObj;
using MotorIIObj.Flag;

namespace MotorIIServ
{
    /// <summary>
    /// The documents of one module ("V" sales, "C" purchases): each is numbered within its type and
    /// series, and its lines are stored with it.
    /// </summary>
    public abstract class Documentos<TDocumento, TLinha> : Motor
        where TDocumento : Documento<TLinha>, new()
        where TLinha : LinhaDocumento, new()
    {
        private readonly string modulo;

        protected Documentos(string modulo)
        {
            this.modulo = modulo;
        }

        /// <summary>Stores the document under the next number of its type and series and returns that number.</summary>
        public int Add(TDocumento documento, Permissao perm)
        {
            // All lines are checked before anything is written, so a document with an item-less
            // line stores neither header nor lines; the message counts lines from 1.
            for (int i = 0; i < documento.Linhas.Count; i++)
            {
                if (string.IsNullOrEmpty(documento.Linhas[i].Artigo))
                {
                    throw new Exception("Line " + (i + 1) + " of the " + documento.TipoDoc + " document of '" + documento.Entidade + "' has no item.");
                }
            }
            // The number is computed inside the insert: with documents 1 to 7 in that type and
            // series the new one gets 8, and with none COALESCE gives 1; RETURNING hands it back
            // as a one-row result.
            int numero = Convert.ToInt32(Consulta(perm, "INSERT INTO documentos (modulo, tipodoc, serie, numdoc, entidade, data)"
                + " SELECT @p0, @p1, @p2, COALESCE(MAX(numdoc), 0) + 1, @p3, @p4 FROM documentos WHERE modulo = @p0 AND tipodoc = @p1 AND serie = @p2 RETURNING numdoc",
                modulo, documento.TipoDoc, documento.Serie, documento.Entidade, documento.Data).Tables[0].Rows[0][0]);
            for (int i = 0; i < documento.Linhas.Count; i++)
            {
                TLinha linha = documento.Linhas[i];
                // Lines are numbered from 1 in list order. Header and lines are separate
                // statements and share a transaction only when MotorPRI supplies one.
                Executa(perm, "INSERT INTO linhasdocumentos (modulo, tipodoc, serie, numdoc, linha, artigo, descricao, quantidade, precounitario)"
                    + " VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                    modulo, documento.TipoDoc, documento.Serie, numero, i + 1, linha.Artigo, linha.Descricao, linha.Quantidade, linha.PrecoUnitario);
            }
            return numero;
        }

        public List<int> AddArr(TDocumento[] documentos, Permissao perm)
        {
            // Documents are added one at a time in array order and their numbers come back in that
            // order; an exception ends the call without a list, and the documents added before it
            // are not undone here.
            return documentos.Select(documento => Add(documento, perm)).ToList();
        }

        /// <summary>The document with its lines, or null.</summary>
        public TDocumento GetOne(string tipoDoc, string serie, int numDoc, Permissao perm)
        {
            // Lista binds the module as @p0, so these values start at @p1; FirstOrDefault yields
            // null when nothing matches.
            return Lista(perm, "tipodoc = @p1 AND serie = @p2 AND numdoc = @p3", tipoDoc, serie, numDoc).FirstOrDefault();
        }

        /// <summary>The documents of one entity dated from dataInicial to dataFinal, of one type unless tipoDoc is empty.</summary>
        protected List<TDocumento> GetAllByEntidade(string entidade, string tipoDoc, DateTime dataInicial, DateTime dataFinal, Permissao perm)
        {
            // A null tipoDoc becomes "", which the condition treats as any type; both dates lose
            // their time of day and BETWEEN includes both ends.
            return Lista(perm, "entidade = @p1 AND (@p2 = '' OR tipodoc = @p2) AND data BETWEEN @p3 AND @p4", entidade, tipoDoc ?? "", dataInicial.Date, dataFinal.Date);
        }

        /// <summary>The documents of this module that meet the condition, whose values start at @p1.</summary>
        protected List<TDocumento> Lista(Permissao perm, string condicao, params object[] valores)
        {
            // The caller's values shift one place so the module is @p0, which is why every
            // condicao numbers its parameters from @p1.
            object[] todos = new object[] { modulo }.Concat(valores).ToArray();
            // condicao goes into the SQL as text. Objeto fills each document by matching column
            // names to properties, ignoring case and leaving NULL columns at their defaults.
            List<TDocumento> lista = Consulta(perm, "SELECT * FROM documentos WHERE modulo = @p0 AND " + condicao + " ORDER BY data, tipodoc, serie, numdoc", todos)
                .Tables[0].Rows.Cast<DataRow>().Select(Objeto<TDocumento>).ToList();
            foreach (TDocumento documento in lista)
            {
                // One extra query per document loads its lines in line order, replacing whatever
                // Linhas the new object held.
                documento.Linhas = Consulta(perm, "SELECT * FROM linhasdocumentos WHERE modulo = @p0 AND tipodoc = @p1 AND serie = @p2 AND numdoc = @p3 ORDER BY linha",
                    modulo, documento.TipoDoc, documento.Serie, documento.NumDoc).Tables[0].Rows.Cast<DataRow>().Select(Objeto<TLinha>).ToList();
            }
            return lista;
        }

        /// <summary>The document printed as PDF by the ERP's report engine: Crystal when crystal is true.</summary>
        public byte[] GetDocPdf(string tipoDoc, int numDoc, string serie, MotorIIObj.Mapa.ViaDocumento numVia, Permissao perm, bool crystal)
        {
            // The parameters here run tipoDoc, numDoc, serie, while GetOne takes tipoDoc, serie,
            // numDoc.
            TDocumento documento = GetOne(tipoDoc, serie, numDoc, perm);
            if (documento == null)
            {
                throw new Exception("The document " + tipoDoc + " " + serie + "/" + numDoc + " does not exist.");
            }
            // Numbers use the pt-PT culture, so a line of 2.5 at 3 prints "2,5 x 3,00 = 7,50".
            CultureInfo pt = CultureInfo.GetCultureInfo("pt-PT");
            List<string> linhas = new List<string>
            {
                "Company: " + perm.Empresa,
                "Document: " + tipoDoc + " " + serie + "/" + numDoc,
                "Copy: " + numVia,
                "Entity: " + documento.Entidade,
                "Date: " + documento.Data.ToString("yyyy-MM-dd"),
            };
            linhas.AddRange(documento.Linhas.Select(l => l.Artigo + "  " + l.Descricao + "  " + l.Quantidade.ToString(pt) + " x " + l.PrecoUnitario.ToString("0.00", pt)
                + " = " + (l.Quantidade * l.PrecoUnitario).ToString("0.00", pt)));
            // The total sums the same quantity-times-price products and is rounded only when
            // formatted.
            linhas.Add("Total: " + documento.Linhas.Sum(l => l.Quantidade * l.PrecoUnitario).ToString("0.00", pt));
            return ErpBS100.Mapas.ImprimePdf(crystal ? "Crystal" : "Standard", linhas);
        }

        /// <summary>Records an attachment against an existing document of this module.</summary>
        public void AddAnexo(Permissao perm, Anexo anexo)
        {
            // GetOne also loads every line of the document just to confirm it exists.
            if (GetOne(anexo.TipoDoc, anexo.Serie, anexo.NumDoc, perm) == null)
            {
                throw new Exception("The document " + anexo.TipoDoc + " " + anexo.Serie + "/" + anexo.NumDoc + " does not exist.");
            }
            Executa(perm, "INSERT INTO anexos (modulo, tipodoc, serie, numdoc, nome, extensao, conteudo) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                modulo, anexo.TipoDoc, anexo.Serie, anexo.NumDoc, anexo.FileName, anexo.Extension, anexo.FilePath);
        }
    }
}

namespace MotorIIServ.DocumentoVendas
{
    /// <summary>
    /// Sales documents under module "V"; GetAllByCliente passes the customer code as the entity.
    /// </summary>
    public class Flag : Documentos<DocumentoVenda, LinhaDocumentoVenda>
    {
        public Flag() : base("V") { }

        public List<DocumentoVenda> GetAllByCliente(string cliente, string tipoDoc, DateTime dataInicial, DateTime dataFinal, Permissao perm)
        {
            return GetAllByEntidade(cliente, tipoDoc, dataInicial, dataFinal, perm);
        }
    }
}

namespace MotorIIServ.DocumentoCompras
{
    public class Flag : Documentos<DocumentoCompra, LinhaDocumentoCompra>
    {
        public Flag() : base("C") { }

        public List<DocumentoCompra> GetAll(Permissao perm)
        {
            // "TRUE" leaves only the module filter, so every purchase document is returned with
            // its lines.
            return Lista(perm, "TRUE");
        }

        public List<DocumentoCompra> GetAllByFornecedor(string fornecedor, string tipoDoc, DateTime dataInicial, DateTime dataFinal, Permissao perm)
        {
            return GetAllByEntidade(fornecedor, tipoDoc, dataInicial, dataFinal, perm);
        }
    }
}
