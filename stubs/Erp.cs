// Stand-in for the ERP engine (ErpBS100, StdBE100, StdPlatBS100): only the members the services
// call. A company is the database named by the connection string of the same name in Web.config;
// users and passwords are not checked, since sign-in is not rebuilt here.
using System;
using System.Configuration;
using System.Data.Common;

namespace StdBE100
{
    public static class StdBETipos
    {
        public enum EnumTipoPlataforma { tpEmpresarial, tpProfissional }
    }

    public class StdBETransaccao { }
}

namespace StdPlatBS100
{
    public class StdBSConfApl
    {
        public string Instancia { get; set; }
        public string AbvtApl { get; set; }
        public string Utilizador { get; set; }
        public string PwdUtilizador { get; set; }
        public string LicVersaoMinima { get; set; }
    }

    public class StdPlatBS
    {
        public bool Inicializada { get; private set; }

        public void AbrePlataformaEmpresa(string empresa, StdBE100.StdBETransaccao transaccao, StdBSConfApl conf, StdBE100.StdBETipos.EnumTipoPlataforma tipo)
        {
            ErpBS100.ErpBS motor = new ErpBS100.ErpBS();
            motor.AbreEmpresaTrabalho(tipo, empresa, conf.Utilizador, conf.PwdUtilizador);
            motor.FechaEmpresaTrabalho();
            Inicializada = true;
        }
    }
}

namespace ErpBS100
{
    public class ErpBS
    {
        /// <summary>The open company's connection, or null when no company is open.</summary>
        public DbConnection Ligacao { get; private set; }
        /// <summary>The transaction begun by IniciaTransaccao, or null.</summary>
        public DbTransaction Transaccao { get; private set; }

        public void AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma tipo, string empresa, string utilizador, string password)
        {
            AbreEmpresaTrabalho(tipo, empresa, utilizador, password, null, "DEFAULT", false);
        }

        public void AbreEmpresaTrabalho(StdBE100.StdBETipos.EnumTipoPlataforma tipo, string empresa, string utilizador, string password, StdBE100.StdBETransaccao transaccao, string instancia, bool exclusivo)
        {
            Ligacao = AbreLigacao(empresa);
        }

        public void FechaEmpresaTrabalho()
        {
            Transaccao?.Dispose();
            Transaccao = null;
            Ligacao?.Dispose();
            Ligacao = null;
        }

        public void IniciaTransaccao()
        {
            Transaccao = Ligacao.BeginTransaction();
        }

        public void TerminaTransaccao()
        {
            Transaccao?.Commit();
            Transaccao = null;
        }

        public void DesfazTransaccao()
        {
            Transaccao?.Rollback();
            Transaccao = null;
        }

        /// <summary>Opens a new connection to the company's database.</summary>
        public static DbConnection AbreLigacao(string empresa)
        {
            ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings[empresa ?? ""];
            if (cs == null)
            {
                throw new Exception("The company '" + empresa + "' does not exist.");
            }
            DbConnection ligacao = DbProviderFactories.GetFactory(cs.ProviderName).CreateConnection();
            ligacao.ConnectionString = cs.ConnectionString;
            ligacao.Open();
            return ligacao;
        }
    }
}
