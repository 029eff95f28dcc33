using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using ErpBS100;
using MotorIIObj;

namespace MotorIIServ
{
    /// <summary>
    /// Runs the MotorII layer's SQL on the company's database: on MotorPRI's open connection and
    /// transaction when a company is open there, otherwise on a connection of its own to the company
    /// named in perm.Empresa. Values are passed as parameters @p0, @p1, ... in their order.
    /// </summary>
    public abstract class Motor
    {
        public ErpBS MotorPRI { get; set; }

        /// <summary>The rows of a query, as a DataSet with one table.</summary>
        protected DataSet Consulta(Permissao perm, string sql, params object[] valores)
        {
            DataSet dataSet = new DataSet();
            Corre(perm, sql, valores, comando =>
            {
                using (DbDataReader leitor = comando.ExecuteReader())
                {
                    DataTable tabela = new DataTable("Tabela");
                    tabela.Load(leitor);
                    dataSet.Tables.Add(tabela);
                }
            });
            return dataSet;
        }

        /// <summary>Runs a statement and returns the number of rows it changed.</summary>
        protected int Executa(Permissao perm, string sql, params object[] valores)
        {
            int linhas = 0;
            Corre(perm, sql, valores, comando => linhas = comando.ExecuteNonQuery());
            return linhas;
        }

        /// <summary>The first row of a query as a T whose properties take the columns of the same name, or null.</summary>
        protected T Objeto<T>(Permissao perm, string sql, params object[] valores) where T : class, new()
        {
            DataTable tabela = Consulta(perm, sql, valores).Tables[0];
            return tabela.Rows.Count == 0 ? null : Objeto<T>(tabela.Rows[0]);
        }

        protected static T Objeto<T>(DataRow linha) where T : new()
        {
            T objeto = new T();
            foreach (DataColumn coluna in linha.Table.Columns)
            {
                PropertyInfo propriedade = typeof(T).GetProperty(coluna.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (propriedade != null && linha[coluna] != DBNull.Value)
                {
                    Type tipo = Nullable.GetUnderlyingType(propriedade.PropertyType) ?? propriedade.PropertyType;
                    propriedade.SetValue(objeto, Convert.ChangeType(linha[coluna], tipo), null);
                }
            }
            return objeto;
        }

        private void Corre(Permissao perm, string sql, object[] valores, Action<DbCommand> accao)
        {
            bool propria = MotorPRI?.Ligacao == null;
            DbConnection ligacao = propria ? ErpBS.AbreLigacao(perm.Empresa) : MotorPRI.Ligacao;
            try
            {
                using (DbCommand comando = ligacao.CreateCommand())
                {
                    comando.CommandText = sql;
                    comando.Transaction = propria ? null : MotorPRI.Transaccao;
                    for (int i = 0; i < valores.Length; i++)
                    {
                        DbParameter parametro = comando.CreateParameter();
                        parametro.ParameterName = "p" + i;
                        parametro.Value = valores[i] ?? DBNull.Value;
                        comando.Parameters.Add(parametro);
                    }
                    accao(comando);
                }
            }
            finally
            {
                if (propria)
                {
                    ligacao.Dispose();
                }
            }
        }
    }
}
