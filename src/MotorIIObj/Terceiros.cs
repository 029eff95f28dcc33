using System;

namespace MotorIIObj.Flag
{
    /// <summary>A customer; LinhaPrecos (1 to 6) is the item price line it buys at, Desconto its discount.</summary>
    public class Cliente
    {
        public String Codigo { get; set; }
        public String Nome { get; set; }
        public String NumContrib { get; set; }
        public Int32 LinhaPrecos { get; set; }
        public Double Desconto { get; set; }
    }

    public class Fornecedor
    {
        public String Codigo { get; set; }
        public String Nome { get; set; }
        public String NumContrib { get; set; }
    }
}

namespace MotorIIObj
{
    /// <summary>A third party that is neither customer nor supplier.</summary>
    public class OutrosTerceiros
    {
        public String Codigo { get; set; }
        public String Nome { get; set; }
        public String NumContrib { get; set; }
    }
}

namespace MotorIIObj.Ellarix
{
    /// <summary>A bank account of a third party (TipoEntidade "C" customer, "F" supplier, ...).</summary>
    public class ContaBancariaTerc
    {
        public String TipoEntidade { get; set; }
        public String Entidade { get; set; }
        public String Conta { get; set; }
        public String Banco { get; set; }
        public String Descricao { get; set; }
        public String Moeda { get; set; }
        public String IBAN { get; set; }
    }
}

namespace MotorIIObj.Zalrodor
{
    /// <summary>A withholding other than income tax that applies to a third party, at a rate in percent.</summary>
    public class OutraRetencao
    {
        public String TipoEntidade { get; set; }
        public String Entidade { get; set; }
        public String Retencao { get; set; }
        public Double Taxa { get; set; }
    }

    public class CentroCusto
    {
        public String Centro { get; set; }
        public String Descricao { get; set; }
    }
}
