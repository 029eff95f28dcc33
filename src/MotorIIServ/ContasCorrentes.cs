using System;
using ErpBS100;
using MotorIIObj;

namespace MotorIIServ
{
    /// <summary>The current-account documents of third parties.</summary>
    public class ContasCorrentes : Motor
    {
        /// <summary>Whether the entity already has a document of that type, dated in that year, with that external number.</summary>
        public bool CheckNumDocExterno(Permissao perm, string entidade, string numDocExterno, string tipoDoc, int ano)
        {
            return Consulta(perm, "SELECT 1 FROM contascorrentes WHERE entidade = @p0 AND numdocexterno = @p1 AND tipodoc = @p2 AND EXTRACT(YEAR FROM data) = @p3",
                entidade, numDocExterno, tipoDoc, ano).Tables[0].Rows.Count > 0;
        }

        public class Zalrodor : Motor
        {
            /// <summary>Posts the document, on the engine given, under the next number of its type and series, and returns that number.</summary>
            public int Add(MotorIIObj.Zalrodor.ContasCorrentes documento, Permissao perm, ErpBS motor)
            {
                MotorPRI = motor;
                return Convert.ToInt32(Consulta(perm, "INSERT INTO contascorrentes (tipodoc, serie, numdoc, entidade, numdocexterno, data, valor)"
                    + " SELECT @p0, @p1, COALESCE(MAX(numdoc), 0) + 1, @p2, @p3, @p4, @p5 FROM contascorrentes WHERE tipodoc = @p0 AND serie = @p1 RETURNING numdoc",
                    documento.TipoDoc, documento.Serie, documento.Entidade, documento.NumDocExterno, documento.Data, documento.Valor).Tables[0].Rows[0][0]);
            }
        }

        public class Flag : Motor
        {
            /// <summary>Records an attachment against an existing current-account document.</summary>
            public void AddAnexo(Permissao perm, Anexo anexo)
            {
                if (Consulta(perm, "SELECT 1 FROM contascorrentes WHERE tipodoc = @p0 AND serie = @p1 AND numdoc = @p2", anexo.TipoDoc, anexo.Serie, anexo.NumDoc).Tables[0].Rows.Count == 0)
                {
                    throw new Exception("The current-account document " + anexo.TipoDoc + " " + anexo.Serie + "/" + anexo.NumDoc + " does not exist.");
                }
                Executa(perm, "INSERT INTO anexos (modulo, tipodoc, serie, numdoc, nome, extensao, conteudo) VALUES ('M', @p0, @p1, @p2, @p3, @p4, @p5)",
                    anexo.TipoDoc, anexo.Serie, anexo.NumDoc, anexo.FileName, anexo.Extension, anexo.FilePath);
            }
        }
    }
}
