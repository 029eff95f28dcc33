/*
 * Maintains third-party records: customers, suppliers, other third parties, their bank accounts,
 * withholdings and cost centres. Add inserts one row; Edit updates the row with the object's key
 * and throws when no row changed. GetOneObj and GetOneObjByNIF map the first matching row onto an
 * object through Objeto, or return null. Some lists narrow themselves by optional text filters,
 * where empty or null means no filter.
 */
using System;
using System.Data;
using MotorIIObj;

namespace MotorIIServ.Clientes
{
    public class Flag : Motor
    {
        public void Add(MotorIIObj.Flag.Cliente cliente, Permissao perm)
        {
            // Null properties are written as NULL, since Motor turns null values into DBNull.
            Executa(perm, "INSERT INTO clientes (codigo, nome, numcontrib, linhaprecos, desconto) VALUES (@p0, @p1, @p2, @p3, @p4)",
                cliente.Codigo, cliente.Nome, cliente.NumContrib, cliente.LinhaPrecos, cliente.Desconto);
        }

        public void Edit(MotorIIObj.Flag.Cliente cliente, Permissao perm)
        {
            // The code at @p0 only selects the row; every other column is overwritten from the
            // object, with NULL where a property is null.
            if (Executa(perm, "UPDATE clientes SET nome = @p1, numcontrib = @p2, linhaprecos = @p3, desconto = @p4 WHERE codigo = @p0",
                cliente.Codigo, cliente.Nome, cliente.NumContrib, cliente.LinhaPrecos, cliente.Desconto) == 0)
            {
                // Zero updated rows means no customer had that code.
                throw new Exception("The customer '" + cliente.Codigo + "' does not exist.");
            }
        }

        public MotorIIObj.Flag.Cliente GetOneObj(string chave, Permissao perm)
        {
            // Null when no customer has that code.
            return Objeto<MotorIIObj.Flag.Cliente>(perm, "SELECT * FROM clientes WHERE codigo = @p0", chave);
        }

        public MotorIIObj.Flag.Cliente GetOneObjByNIF(string numContribuinte, Permissao perm)
        {
            // Ordered by code, so when customers share a taxpayer number the lowest code wins:
            // "C002" before "C010".
            return Objeto<MotorIIObj.Flag.Cliente>(perm, "SELECT * FROM clientes WHERE numcontrib = @p0 ORDER BY codigo", numContribuinte);
        }

        /// <summary>The customers, narrowed by each filter that is not empty: code, part of the name, taxpayer number.</summary>
        public DataSet GetAll(string codigo, string nome, string numContribuinte, Permissao perm)
        {
            // Null filters become "" and are ignored. A name filter of "silva" matches any name
            // containing it in any case, since ILIKE ignores case; % and _ in the filter still act
            // as wildcards.
            return Consulta(perm, "SELECT * FROM clientes WHERE (@p0 = '' OR codigo = @p0) AND (@p1 = '' OR nome ILIKE '%' || @p1 || '%')"
                + " AND (@p2 = '' OR numcontrib = @p2) ORDER BY codigo", codigo ?? "", nome ?? "", numContribuinte ?? "");
        }
    }
}

namespace MotorIIServ.Fornecedores
{
    public class Flag : Motor
    {
        public void Add(MotorIIObj.Flag.Fornecedor fornecedor, Permissao perm)
        {
            // Suppliers carry only code, name and taxpayer number here.
            Executa(perm, "INSERT INTO fornecedores (codigo, nome, numcontrib) VALUES (@p0, @p1, @p2)", fornecedor.Codigo, fornecedor.Nome, fornecedor.NumContrib);
        }

        public void Edit(MotorIIObj.Flag.Fornecedor fornecedor, Permissao perm)
        {
            // As for customers, the code picks the row and an unknown code throws.
            if (Executa(perm, "UPDATE fornecedores SET nome = @p1, numcontrib = @p2 WHERE codigo = @p0", fornecedor.Codigo, fornecedor.Nome, fornecedor.NumContrib) == 0)
            {
                throw new Exception("The supplier '" + fornecedor.Codigo + "' does not exist.");
            }
        }

        public MotorIIObj.Flag.Fornecedor GetOneObj(string chave, Permissao perm)
        {
            return Objeto<MotorIIObj.Flag.Fornecedor>(perm, "SELECT * FROM fornecedores WHERE codigo = @p0", chave);
        }

        public MotorIIObj.Flag.Fornecedor GetOneObjByNIF(string numContribuinte, Permissao perm)
        {
            // Lowest code first when a taxpayer number is shared.
            return Objeto<MotorIIObj.Flag.Fornecedor>(perm, "SELECT * FROM fornecedores WHERE numcontrib = @p0 ORDER BY codigo", numContribuinte);
        }

        public DataSet GetAll(Permissao perm)
        {
            return Consulta(perm, "SELECT * FROM fornecedores ORDER BY codigo");
        }
    }
}

namespace MotorIIServ
{
    public class OutrosTerceiros : Motor
    {
        public void Add(MotorIIObj.OutrosTerceiros terceiro, Permissao perm)
        {
            Executa(perm, "INSERT INTO outrosterceiros (codigo, nome, numcontrib) VALUES (@p0, @p1, @p2)", terceiro.Codigo, terceiro.Nome, terceiro.NumContrib);
        }

        public void Edit(MotorIIObj.OutrosTerceiros terceiro, Permissao perm)
        {
            if (Executa(perm, "UPDATE outrosterceiros SET nome = @p1, numcontrib = @p2 WHERE codigo = @p0", terceiro.Codigo, terceiro.Nome, terceiro.NumContrib) == 0)
            {
                throw new Exception("The third party '" + terceiro.Codigo + "' does not exist.");
            }
        }

        public MotorIIObj.OutrosTerceiros GetOneObj(string chave, Permissao perm)
        {
            return Objeto<MotorIIObj.OutrosTerceiros>(perm, "SELECT * FROM outrosterceiros WHERE codigo = @p0", chave);
        }

        public MotorIIObj.OutrosTerceiros GetOneObjByNIF(string numContribuinte, Permissao perm)
        {
            // Lowest code wins on a shared taxpayer number, as for customers.
            return Objeto<MotorIIObj.OutrosTerceiros>(perm, "SELECT * FROM outrosterceiros WHERE numcontrib = @p0 ORDER BY codigo", numContribuinte);
        }

        /// <summary>The other third parties, narrowed by each filter that is not empty: code, part of the name, taxpayer number.</summary>
        public DataSet GetAll(string codigo, string nome, string numContribuinte, Permissao perm)
        {
            // Same filters as the customer list: empty or null is ignored and the name matches as
            // a case-insensitive substring.
            return Consulta(perm, "SELECT * FROM outrosterceiros WHERE (@p0 = '' OR codigo = @p0) AND (@p1 = '' OR nome ILIKE '%' || @p1 || '%')"
                + " AND (@p2 = '' OR numcontrib = @p2) ORDER BY codigo", codigo ?? "", nome ?? "", numContribuinte ?? "");
        }
    }
}

namespace MotorIIServ.ContasBancariasTERC
{
    public class Ellarix : Motor
    {
        /// <summary>The third party's account: one row whose column 6 is the IBAN, or none.</summary>
        public DataSet GetOne(string entidade, string conta, string tipoEntidade, Permissao perm)
        {
            // An account is identified by entity, account code and entity type together, so the
            // same codes under another entity type are another row.
            return Consulta(perm, "SELECT * FROM contasbancariasterc WHERE entidade = @p0 AND conta = @p1 AND tipoentidade = @p2", entidade, conta, tipoEntidade);
        }

        public void Add(MotorIIObj.Ellarix.ContaBancariaTerc conta, Permissao perm)
        {
            Executa(perm, "INSERT INTO contasbancariasterc (tipoentidade, entidade, conta, banco, descricao, moeda, iban) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                conta.TipoEntidade, conta.Entidade, conta.Conta, conta.Banco, conta.Descricao, conta.Moeda, conta.IBAN);
        }

        public void Edit(MotorIIObj.Ellarix.ContaBancariaTerc conta, Permissao perm)
        {
            // The first three values form the key in WHERE; bank, description, currency and IBAN
            // are replaced.
            if (Executa(perm, "UPDATE contasbancariasterc SET banco = @p3, descricao = @p4, moeda = @p5, iban = @p6 WHERE tipoentidade = @p0 AND entidade = @p1 AND conta = @p2",
                conta.TipoEntidade, conta.Entidade, conta.Conta, conta.Banco, conta.Descricao, conta.Moeda, conta.IBAN) == 0)
            {
                // Zero rows updated means no account with that entity type, entity and code.
                throw new Exception("The bank account '" + conta.Conta + "' of '" + conta.Entidade + "' does not exist.");
            }
        }
    }
}

namespace MotorIIServ.OutrasRetencoes
{
    public class Zalrodor : Motor
    {
        public void Add(MotorIIObj.Zalrodor.OutraRetencao retencao, Permissao perm)
        {
            // Each row ties one withholding and its rate to one entity of one type.
            Executa(perm, "INSERT INTO outrasretencoes (tipoentidade, entidade, retencao, taxa) VALUES (@p0, @p1, @p2, @p3)",
                retencao.TipoEntidade, retencao.Entidade, retencao.Retencao, retencao.Taxa);
        }

        /// <summary>The withholdings of one third party.</summary>
        public DataSet GetOne(string entidade, string tipoEntidade, Permissao perm)
        {
            // Returns every withholding of the entity, possibly several rows, sorted by
            // withholding.
            return Consulta(perm, "SELECT * FROM outrasretencoes WHERE entidade = @p0 AND tipoentidade = @p1 ORDER BY retencao", entidade, tipoEntidade);
        }

        public DataSet GetAll(Permissao perm)
        {
            // Sorted so each entity's withholdings come together.
            return Consulta(perm, "SELECT * FROM outrasretencoes ORDER BY tipoentidade, entidade, retencao");
        }
    }
}

namespace MotorIIServ.CentrosCusto
{
    public class Zalrodor : Motor
    {
        public void Add(MotorIIObj.Zalrodor.CentroCusto centro, Permissao perm)
        {
            Executa(perm, "INSERT INTO centroscusto (centro, descricao) VALUES (@p0, @p1)", centro.Centro, centro.Descricao);
        }

        public void Edit(MotorIIObj.Zalrodor.CentroCusto centro, Permissao perm)
        {
            // Only the description can change; the centre code is the key.
            if (Executa(perm, "UPDATE centroscusto SET descricao = @p1 WHERE centro = @p0", centro.Centro, centro.Descricao) == 0)
            {
                throw new Exception("The cost centre '" + centro.Centro + "' does not exist.");
            }
        }

        public DataSet GetOne(string centro, Permissao perm)
        {
            return Consulta(perm, "SELECT * FROM centroscusto WHERE centro = @p0", centro);
        }

        /// <summary>The stored cost centre with the given one's key, or null.</summary>
        public MotorIIObj.Zalrodor.CentroCusto GetOne(MotorIIObj.Zalrodor.CentroCusto centro, Permissao perm)
        {
            // Only the key of the given object is read; the result is a new object filled from the
            // stored row, or null.
            return Objeto<MotorIIObj.Zalrodor.CentroCusto>(perm, "SELECT * FROM centroscusto WHERE centro = @p0", centro.Centro);
        }

        public DataSet GetAll(Permissao perm)
        {
            return Consulta(perm, "SELECT * FROM centroscusto ORDER BY centro");
        }
    }
}
