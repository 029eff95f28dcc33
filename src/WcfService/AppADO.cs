/*
 * Entity Framework context whose only set, Registos, stores the L_Registo audit rows written by
 * the service methods.
 */
using System;
using System.Web;
using System.Configuration;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WcfService
{
    public class AppADO : DbContext
    {
        static AppADO()
        {
            // A null initializer stops Entity Framework from creating or changing the database, so
            // the schema must already exist.
            Database.SetInitializer<AppADO>(null);
        }

        /// <summary>
        /// The NomeEmpresa app setting names the connection string to use. A missing setting or
        /// name makes construction throw.
        /// </summary>
        public AppADO() : base(ConfigurationManager.ConnectionStrings[ConfigurationManager.AppSettings["NomeEmpresa"].ToString()].ConnectionString) { }

        //Declared table
        public DbSet<L_Registo> Registos { get; set; }

        
    }

    public class L_Registo
    {
        /// <summary>
        /// Filled in by the database identity column when a row is saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Int32 Id { get; set; }
        public String SessionId { get; set; }
        public DateTime Data { get; set; }
        public String Utilizador { get; set; }
        public String Empresa { get; set; }
        public String Classe { get; set; }
        public String Metodo { get; set; }
        public String Argumentos { get; set; }
    }
}
