// Stand-in for an EF6 provider for PostgreSQL (none is served): a connection factory, the provider
// services with their manifest, and the SQL of the insert commands that SaveChanges sends, which is
// all that AppADO asks of it. Registered in Web.config under entityFramework.
using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Npgsql;

namespace Stubs
{
    public class NpgsqlConnectionFactory : IDbConnectionFactory
    {
        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            return new NpgsqlConnection(nameOrConnectionString);
        }
    }

    public class NpgsqlServices : DbProviderServices
    {
        public static readonly NpgsqlServices Instance = new NpgsqlServices();

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "PostgreSQL";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new NpgsqlManifest();
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest manifest, DbCommandTree commandTree)
        {
            DbInsertCommandTree insert = commandTree as DbInsertCommandTree;
            // A full EF6 provider also builds queries, updates, deletes and function calls. This
            // one throws for every tree that is not an insert.
            if (insert == null)
            {
                throw new NotSupportedException("Only inserts are supported: " + commandTree.CommandTreeKind);
            }
            EntitySetBase table = ((DbScanExpression)insert.Target.Expression).Target;
            NpgsqlCommand command = new NpgsqlCommand();
            List<string> columns = new List<string>();
            List<string> values = new List<string>();
            foreach (DbSetClause set in insert.SetClauses.Cast<DbSetClause>())
            {
                columns.Add(Quote(((DbPropertyExpression)set.Property).Property.Name));
                DbConstantExpression constant = set.Value as DbConstantExpression;
                // A value that is not a constant expression is sent as DBNull. A full provider
                // would translate the expression instead.
                command.Parameters.AddWithValue("p" + values.Count, constant == null ? DBNull.Value : constant.Value);
                values.Add("@p" + values.Count);
            }
            command.CommandText = "INSERT INTO " + Quote(table.Schema ?? "dbo") + "." + Quote(table.Table ?? table.Name)
                + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", values) + ")";
            DbNewInstanceExpression returning = insert.Returning as DbNewInstanceExpression;
            if (returning != null)
            {
                command.CommandText += " RETURNING " + string.Join(", ", returning.Arguments.Select(a => Quote(((DbPropertyExpression)a).Property.Name)));
            }
            return CreateCommandDefinition(command);
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }

    public class NpgsqlManifest : DbXmlEnabledProviderManifest
    {
        /// <summary>
        /// Only int4, text and timestamp are declared, so GetStoreType throws for every other
        /// primitive kind, which a full provider maps.
        /// </summary>
        private const string Xml =
            "<ProviderManifest Namespace=\"Npgsql\" xmlns=\"http://schemas.microsoft.com/ado/2006/04/edm/providermanifest\"><Types>" +
            "<Type Name=\"int4\" PrimitiveTypeKind=\"Int32\" />" +
            "<Type Name=\"text\" PrimitiveTypeKind=\"String\"><FacetDescriptions>" +
            "<MaxLength DefaultValue=\"1073741823\" Constant=\"true\" />" +
            "<Unicode DefaultValue=\"true\" Constant=\"true\" /><FixedLength DefaultValue=\"false\" Constant=\"true\" /></FacetDescriptions></Type>" +
            "<Type Name=\"timestamp\" PrimitiveTypeKind=\"DateTime\"><FacetDescriptions>" +
            "<Precision Minimum=\"0\" Maximum=\"6\" DefaultValue=\"6\" Constant=\"false\" /></FacetDescriptions></Type>" +
            "</Types><Functions /></ProviderManifest>";

        public NpgsqlManifest() : base(XmlReader.Create(new StringReader(Xml))) { }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            PrimitiveTypeKind kind = ((PrimitiveType)storeType.EdmType).PrimitiveTypeKind;
            return TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(kind));
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            PrimitiveTypeKind kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            PrimitiveType store = GetStoreTypes().FirstOrDefault(t => t.PrimitiveTypeKind == kind);
            if (store == null)
            {
                throw new NotSupportedException("No PostgreSQL type for " + kind);
            }
            return TypeUsage.CreateDefaultTypeUsage(store);
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            // A full provider returns its store schema information here; this one throws for every
            // request.
            throw new NotSupportedException(informationType);
        }
    }
}
