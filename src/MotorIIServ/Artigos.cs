/*
 * Runs the item operations on the company database through the Motor base helpers Executa,
 * Consulta and Objeto. Values bind to @p0, @p1 and so on in the order they are passed. Price
 * lookups pick one of six price columns by name. The suggested-price methods pair a price with the
 * price on the customer's own line and the customer's discount. GetPrecos and the customer lookup
 * build other MotorII handlers that share this handler's MotorPRI, so they run on the company the
 * caller already opened.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MotorIIObj;
using WcfService;

namespace MotorIIServ.Artigos
{
    public class Flag : Motor
    {
        /// <summary>The price lines an item has in each currency and unit, by name.</summary>
        private static readonly string[] LinhasPrecos = { "PVP1", "PVP2", "PVP3", "PVP4", "PVP5", "PVP6" };

        public void Add(MotorIIObj.Flag.Artigo artigo, Permissao perm)
        {
            Executa(perm, "INSERT INTO artigos (codigo, descricao, familia, unidade, anulado) VALUES (@p0, @p1, @p2, @p3, @p4)",
                artigo.Codigo, artigo.Descricao, artigo.Familia, artigo.Unidade, artigo.Anulado);
        }

        public void Edit(MotorIIObj.Flag.Artigo artigo, Permissao perm)
        {
            // A result of 0 from Executa is taken to mean no item has that code, since the code
            // appears only in the WHERE clause.
            if (Executa(perm, "UPDATE artigos SET descricao = @p1, familia = @p2, unidade = @p3, anulado = @p4 WHERE codigo = @p0",
                artigo.Codigo, artigo.Descricao, artigo.Familia, artigo.Unidade, artigo.Anulado) == 0)
            {
                throw new Exception("The item '" + artigo.Codigo + "' does not exist.");
            }
        }

        public MotorIIObj.Flag.Artigo GetOne(string chave, Permissao perm)
        {
            return Objeto<MotorIIObj.Flag.Artigo>(perm, "SELECT * FROM artigos WHERE codigo = @p0", chave);
        }

        /// <summary>The items, narrowed by part of the description, the family and the cancelled flag when given.</summary>
        public DataSet GetAll(string descricao, string familia, bool? anulado, Permissao perm)
        {
            // Empty strings turn off the description and family filters, and a null anulado turns
            // off the last one; null text arguments are made empty first. With descricao "par",
            // ILIKE matches "Parafuso" without regard to case.
            return Consulta(perm, "SELECT * FROM artigos WHERE (@p0 = '' OR descricao ILIKE '%' || @p0 || '%') AND (@p1 = '' OR familia = @p1)"
                + " AND (@p2::boolean IS NULL OR anulado = @p2::boolean) ORDER BY codigo", descricao ?? "", familia ?? "", anulado);
        }

        /// <summary>The item's stock in each warehouse.</summary>
        public DataSet GetStock(string artigo, Permissao perm)
        {
            return Consulta(perm, "SELECT armazem, stock FROM artigosarmazens WHERE artigo = @p0 ORDER BY armazem", artigo);
        }

        public DataSet GetPrecos(string artigo, Permissao perm)
        {
            return new ArtigoMoedas { MotorPRI = MotorPRI }.GetAll(artigo, perm);
        }

        /// <summary>The item's price on that price line (PVP1 to PVP6) in that currency and unit; 0 when it has none there.</summary>
        public double GetPrecoArtigo(string codArtigo, string moeda, string unidade, string linhaPrecos, Permissao perm)
        {
            // Upper-cased before the lookup, so "pvp3" gives index 2. A null name becomes an empty
            // string and is not found.
            int linha = Array.IndexOf(LinhasPrecos, (linhaPrecos ?? "").ToUpperInvariant());
            if (linha < 0)
            {
                throw new Exception("The price line '" + linhaPrecos + "' does not exist: use PVP1 to PVP6.");
            }
            DataTable precos = Consulta(perm, "SELECT pvp1, pvp2, pvp3, pvp4, pvp5, pvp6 FROM artigomoedas WHERE artigo = @p0 AND moeda = @p1 AND unidade = @p2",
                codArtigo, moeda, unidade).Tables[0];
            // The index picks the matching column because the SELECT lists pvp1 to pvp6 in array
            // order. When several rows match, only the first is read.
            return precos.Rows.Count == 0 ? 0 : Convert.ToDouble(precos.Rows[0][linha]);
        }

        /// <summary>The price given, with the price of the customer's price line and the customer's discount.</summary>
        public ArtigoAUX GetPrecoSugerido(string codArtigo, string moeda, string unidade, string codCliente, double preco, int quantidade, Permissao perm)
        {
            return PrecoSugerido(codArtigo, moeda, unidade, Cliente(codCliente, perm), preco, perm);
        }

        /// <summary>For each item, its price on linhaPrecos, with the price of the customer's price line and the customer's discount.</summary>
        public List<ArtigoAUX> GetPrecosTotalList(List<string> codigos, string codCliente, string moeda, string unidade, string linhaPrecos, Permissao perm)
        {
            MotorIIObj.Flag.Cliente cliente = Cliente(codCliente, perm);
            // The customer is fetched once for the whole list. Each code then needs two price
            // queries, one on linhaPrecos and one on the customer's line.
            return codigos.Select(codigo => PrecoSugerido(codigo, moeda, unidade, cliente, GetPrecoArtigo(codigo, moeda, unidade, linhaPrecos, perm), perm)).ToList();
        }

        private ArtigoAUX PrecoSugerido(string codArtigo, string moeda, string unidade, MotorIIObj.Flag.Cliente cliente, double preco, Permissao perm)
        {
            // The customer's LinhaPrecos becomes the line name, so 2 gives "PVP2". A value outside
            // 1 to 6 makes GetPrecoArtigo throw.
            return new ArtigoAUX
            {
                CodArtigo = codArtigo,
                Unidade = unidade,
                Preco = preco,
                PrecoSugerido = GetPrecoArtigo(codArtigo, moeda, unidade, "PVP" + cliente.LinhaPrecos, perm),
                Desconto = cliente.Desconto
            };
        }

        private MotorIIObj.Flag.Cliente Cliente(string codCliente, Permissao perm)
        {
            // Shares MotorPRI so the customer is read from the company already opened.
            MotorIIObj.Flag.Cliente cliente = new MotorIIServ.Clientes.Flag { MotorPRI = MotorPRI }.GetOneObj(codCliente, perm);
            if (cliente == null)
            {
                throw new Exception("The customer '" + codCliente + "' does not exist.");
            }
            return cliente;
        }
    }
}
