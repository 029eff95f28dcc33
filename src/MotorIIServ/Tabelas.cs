/*
 * Gives read access to the company's reference tables. Tabela subclasses only bind a table name,
 * and its GetAll returns the whole table sorted by its first column; other classes add queries
 * narrowed by a parent key, such as an item's currencies or a family's subfamilies. Series
 * subclasses bind a module code the same way documents do. ContaCBL reads an entity's stored
 * ledger account, derives the automatic one from a configured root, and stores it.
 */
using System;
using System.Data;
using MotorIIObj;

namespace MotorIIServ
{
    /// <summary>A reference table of the company, listed whole by GetAll.</summary>
    public abstract class Tabela : Motor
    {
        /// <summary>
        /// Name of the table GetAll reads; each subclass passes it as a literal.
        /// </summary>
        private readonly string tabela;

        protected Tabela(string tabela)
        {
            this.tabela = tabela;
        }

        public DataSet GetAll(Permissao perm)
        {
            // ORDER BY 1 sorts by the first column whatever it is called, so one query serves
            // every table.
            return Consulta(perm, "SELECT * FROM " + tabela + " ORDER BY 1");
        }
    }

    /// <summary>
    /// Each of these classes differs only by the table it lists.
    /// </summary>
    public class CondPagamentos : Tabela { public CondPagamentos() : base("condpagamentos") { } }

    public class ModosPag : Tabela { public ModosPag() : base("modospag") { } }

    public class TipoArtigos : Tabela { public TipoArtigos() : base("tiposartigo") { } }

    public class ArtigosMarcas : Tabela { public ArtigosMarcas() : base("marcas") { } }

    public class ArtigosModelos : Tabela { public ArtigosModelos() : base("modelos") { } }

    public class TiposFaltas : Tabela { public TiposFaltas() : base("tiposfaltas") { } }

    public class TipoTerceiros : Tabela { public TipoTerceiros() : base("tiposterceiros") { } }

    public class TipoDocumentosVenda : Tabela { public TipoDocumentosVenda() : base("tiposdocumentosvenda") { } }

    public class TipoDocumentosCompra : Tabela { public TipoDocumentosCompra() : base("tiposdocumentoscompra") { } }

    public class Bancos : Tabela { public Bancos() : base("bancos") { } }

    public class UnidadesExploracao : Tabela { public UnidadesExploracao() : base("unidadesexploracao") { } }

    public class Categorias : Tabela { public Categorias() : base("categorias") { } }

    public class Departamentos : Tabela { public Departamentos() : base("departamentos") { } }

    public class TiposHoraExtra : Tabela { public TiposHoraExtra() : base("tiposhoraextra") { } }

    public class Ivas : Tabela { public Ivas() : base("ivas") { } }

    public class Armazens : Tabela { public Armazens() : base("armazens") { } }

    public class Vendedores : Tabela { public Vendedores() : base("vendedores") { } }

    public class FamiliasArtigos : Tabela
    {
        public FamiliasArtigos() : base("familias") { }

        public Familia GetOneObj(string familia, Permissao perm)
        {
            // The family with that code mapped onto Familia, or null when there is none.
            return Objeto<Familia>(perm, "SELECT * FROM familias WHERE codigo = @p0", familia);
        }
    }

    /// <summary>
    /// Derives from Motor rather than Tabela because its list is always narrowed to one family.
    /// </summary>
    public class SubFamiliasArtigos : Motor
    {
        public DataSet GetAll(string familia, Permissao perm)
        {
            return Consulta(perm, "SELECT * FROM subfamilias WHERE familia = @p0 ORDER BY codigo", familia);
        }

        public SubFamilia GetOneObj(string familia, string subFamilia, Permissao perm)
        {
            // A subfamily is found by its family and its own code together.
            return Objeto<SubFamilia>(perm, "SELECT * FROM subfamilias WHERE familia = @p0 AND codigo = @p1", familia, subFamilia);
        }
    }

    public class ContasBancarias : Motor
    {
        /// <summary>The company's accounts at one bank.</summary>
        public DataSet GetAll(string banco, Permissao perm)
        {
            return Consulta(perm, "SELECT * FROM contasbancarias WHERE banco = @p0 ORDER BY conta", banco);
        }
    }

    /// <summary>An item's prices in each currency and unit, on price lines pvp1 to pvp6.</summary>
    public class ArtigoMoedas : Motor
    {
        public DataSet GetAll(string artigo, Permissao perm)
        {
            return Consulta(perm, "SELECT * FROM artigomoedas WHERE artigo = @p0 ORDER BY moeda, unidade", artigo);
        }

        /// <summary>
        /// Lists the whole artigomoedas table through Tabela, while the outer GetAll returns one
        /// item's rows.
        /// </summary>
        public class Flag : Tabela { public Flag() : base("artigomoedas") { } }
    }

    /// <summary>The series of the documents of one module ("V" sales, "C" purchases, "M" current accounts).</summary>
    public abstract class Series : Motor
    {
        private readonly string modulo;

        protected Series(string modulo)
        {
            this.modulo = modulo;
        }

        public DataSet GetAll(string tipoDoc, Permissao perm)
        {
            // Only these four columns are returned, sorted by series.
            return Consulta(perm, "SELECT tipodoc, serie, descricao, numvias FROM series WHERE modulo = @p0 AND tipodoc = @p1 ORDER BY serie", modulo, tipoDoc);
        }

        /// <summary>How many copies a document of that type and series is printed in.</summary>
        public DataSet GetNumViasDoc(string tipoDoc, string serie, Permissao perm)
        {
            // Returns a DataSet rather than a number; an unknown type or series leaves its table
            // empty.
            return Consulta(perm, "SELECT numvias FROM series WHERE modulo = @p0 AND tipodoc = @p1 AND serie = @p2", modulo, tipoDoc, serie);
        }
    }

    public class SeriesVendas : Series { public SeriesVendas() : base("V") { } }

    public class SeriesCompras : Series { public SeriesCompras() : base("C") { } }

    /// <summary>The document types of current accounts.</summary>
    public class TipoDocumentosCCT : Motor
    {
        /// <summary>
        /// The types of that nature and document kind (when not empty); with clientes or
        /// outrosDevedores, only the types that apply to customers or to other debtors.
        /// </summary>
        public DataSet GetAll(Permissao perm, string natureza, string tipoDocumento, bool clientes, bool outrosDevedores)
        {
            // Empty or null text filters are ignored. With both flags false every type passes;
            // with clientes alone, only rows whose clientes column is true; with both, rows true
            // in either column.
            return Consulta(perm, "SELECT * FROM tiposdocumentoscct WHERE (@p0 = '' OR natureza = @p0) AND (@p1 = '' OR tipodocumento = @p1)"
                + " AND (NOT (@p2 OR @p3) OR (@p2 AND clientes) OR (@p3 AND outrosdevedores)) ORDER BY codigo",
                natureza ?? "", tipoDocumento ?? "", clientes, outrosDevedores);
        }

        public DataSet GetAllSeriesTipoDocumentosCCT(string tipoDoc, Permissao perm)
        {
            // A new instance on each call, which has no MotorPRI and so runs on a connection of
            // its own.
            return new SeriesContasCorrentes().GetAll(tipoDoc, perm);
        }

        /// <summary>
        /// Private, so "M" series are reached only through the method above.
        /// </summary>
        private class SeriesContasCorrentes : Series { public SeriesContasCorrentes() : base("M") { } }
    }

    /// <summary>Sales documents brought in from other systems, by the id of their origin document.</summary>
    public class DocVendasIntegracao : Tabela
    {
        public DocVendasIntegracao() : base("docvendasintegracao") { }

        public DataSet GetAll(int docOrigemId, Permissao perm)
        {
            // Overloads the inherited whole-table GetAll with the rows of one origin document.
            return Consulta(perm, "SELECT * FROM docvendasintegracao WHERE docorigemid = @p0 ORDER BY 1", docOrigemId);
        }

        public DataSet GetAllArtigos(Permissao perm)
        {
            return Consulta(perm, "SELECT * FROM docvendasintegracaoartigos ORDER BY 1");
        }

        /// <summary>Which document type each integrated document type becomes.</summary>
        public DataSet GetAllTransformacoesDocs(Permissao perm)
        {
            return Consulta(perm, "SELECT * FROM transformacoesdocs ORDER BY 1, 2");
        }
    }

    /// <summary>Cost documents brought in from other systems.</summary>
    public class DocCustosIntegracao : Tabela
    {
        public DocCustosIntegracao() : base("doccustosintegracao") { }

        public DataSet GetAllArtigos(Permissao perm)
        {
            return Consulta(perm, "SELECT * FROM doccustosintegracaoartigos ORDER BY 1");
        }
    }

    /// <summary>
    /// The ledger accounts of entities, kept by table and column of the entity, year and chart of
    /// accounts. The automatic account is the root account configured for those keys followed by
    /// the entity's code.
    /// </summary>
    public class ContaCBL : Motor
    {
        public string GetContaCBL(string tabela, string ano, string plano, string entidade, string coluna, Permissao perm)
        {
            DataTable contas = Consulta(perm, "SELECT conta FROM contascbl WHERE tabela = @p0 AND ano = @p1 AND plano = @p2 AND entidade = @p3 AND coluna = @p4",
                tabela, ano, plano, entidade, coluna).Tables[0];
            // Empty string when no account is stored; with several rows the first returned wins.
            return contas.Rows.Count == 0 ? "" : contas.Rows[0][0].ToString();
        }

        public string GetContaCBLAutomatica(string tabela, string ano, string plano, string entidade, string coluna, Permissao perm)
        {
            DataTable raiz = Consulta(perm, "SELECT conta FROM contascblraiz WHERE tabela = @p0 AND ano = @p1 AND plano = @p2 AND coluna = @p3",
                tabela, ano, plano, coluna).Tables[0];
            if (raiz.Rows.Count == 0)
            {
                // Without a root for these keys there is no automatic account, so the call fails
                // instead of returning a bare entity code.
                throw new Exception("No root account is configured for " + tabela + "." + coluna + " in " + ano + ", plan " + plano + ".");
            }
            // Root and entity code are joined as text: root "2111" and entity "0042" give
            // "21110042".
            return raiz.Rows[0][0] + entidade;
        }

        public string SetContaCBLAutomatica(string tabela, string ano, string plano, string entidade, string coluna, Permissao perm)
        {
            // Deriving first means a missing root throws before anything is written.
            string conta = GetContaCBLAutomatica(tabela, ano, plano, entidade, coluna, perm);
            // Inserts the account, or overwrites the stored one when a row exists for the same
            // five keys; ON CONFLICT needs a unique constraint on exactly those columns.
            Executa(perm, "INSERT INTO contascbl (tabela, ano, plano, entidade, coluna, conta) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)"
                + " ON CONFLICT (tabela, ano, plano, entidade, coluna) DO UPDATE SET conta = excluded.conta", tabela, ano, plano, entidade, coluna, conta);
            return conta;
        }
    }
}
