/*
 * Maintains four place tables: countries and districts keyed by one code, municipalities by
 * district and municipality code, and parishes by all three codes. Each class inserts a row,
 * deletes by key and throws when nothing was deleted, and returns one row or all rows as a DataSet
 * sorted by the key.
 */
using System;
using System.Data;
using MotorIIObj;

namespace MotorIIServ
{
    public class Paises : Motor
    {
        public void Add(Pais pais, Permissao perm)
        {
            // A null description is stored as NULL, since Motor passes null values as DBNull.
            Executa(perm, "INSERT INTO paises (codigo, descricao) VALUES (@p0, @p1)", pais.Codigo, pais.Descricao);
        }

        public void Delete(string pais, Permissao perm)
        {
            // Executa returns the number of rows deleted, so zero means no country had that code,
            // and the exception reports it.
            if (Executa(perm, "DELETE FROM paises WHERE codigo = @p0", pais) == 0)
            {
                throw new Exception("The country '" + pais + "' does not exist.");
            }
        }

        public DataSet GetOne(string pais, Permissao perm)
        {
            // An unknown code gives a DataSet whose one table has no rows, not null.
            return Consulta(perm, "SELECT * FROM paises WHERE codigo = @p0", pais);
        }

        public DataSet GetAll(Permissao perm)
        {
            return Consulta(perm, "SELECT * FROM paises ORDER BY codigo");
        }
    }

    public class Distritos : Motor
    {
        public void Add(Distrito distrito, Permissao perm)
        {
            Executa(perm, "INSERT INTO distritos (codigo, descricao) VALUES (@p0, @p1)", distrito.Codigo, distrito.Descricao);
        }

        public void Delete(string distrito, Permissao perm)
        {
            // As with countries, deleting an unknown district throws instead of passing silently.
            if (Executa(perm, "DELETE FROM distritos WHERE codigo = @p0", distrito) == 0)
            {
                throw new Exception("The district '" + distrito + "' does not exist.");
            }
        }

        public DataSet GetOne(string distrito, Permissao perm)
        {
            return Consulta(perm, "SELECT * FROM distritos WHERE codigo = @p0", distrito);
        }

        public DataSet GetAll(Permissao perm)
        {
            return Consulta(perm, "SELECT * FROM distritos ORDER BY codigo");
        }
    }

    public class DistritosConcelho : Motor
    {
        public void Add(DistritoConcelho concelho, Permissao perm)
        {
            // A municipality is stored under its district, and each lookup and delete below needs
            // both codes.
            Executa(perm, "INSERT INTO distritoconcelhos (distrito, concelho, descricao) VALUES (@p0, @p1, @p2)", concelho.Distrito, concelho.Concelho, concelho.Descricao);
        }

        public void Delete(string distrito, string concelho, Permissao perm)
        {
            // Both codes must match; the same municipality code under another district is left
            // alone.
            if (Executa(perm, "DELETE FROM distritoconcelhos WHERE distrito = @p0 AND concelho = @p1", distrito, concelho) == 0)
            {
                throw new Exception("The municipality '" + concelho + "' of district '" + distrito + "' does not exist.");
            }
        }

        public DataSet GetOne(string distrito, string concelho, Permissao perm)
        {
            return Consulta(perm, "SELECT * FROM distritoconcelhos WHERE distrito = @p0 AND concelho = @p1", distrito, concelho);
        }

        public DataSet GetAll(Permissao perm)
        {
            // Sorted by district first, so each district's municipalities come together.
            return Consulta(perm, "SELECT * FROM distritoconcelhos ORDER BY distrito, concelho");
        }
    }

    public class DistritosConcFreguesia : Motor
    {
        public void Add(DistritoConcFreguesia freguesia, Permissao perm)
        {
            // A parish row carries its district and municipality codes as well as its own.
            Executa(perm, "INSERT INTO distritoconcfreguesias (distrito, concelho, freguesia, descricao) VALUES (@p0, @p1, @p2, @p3)",
                freguesia.Distrito, freguesia.Concelho, freguesia.Freguesia, freguesia.Descricao);
        }

        public void Delete(string distrito, string concelho, string freguesia, Permissao perm)
        {
            // All three codes must match for the delete to count.
            if (Executa(perm, "DELETE FROM distritoconcfreguesias WHERE distrito = @p0 AND concelho = @p1 AND freguesia = @p2", distrito, concelho, freguesia) == 0)
            {
                throw new Exception("The parish '" + freguesia + "' of '" + distrito + "/" + concelho + "' does not exist.");
            }
        }

        public DataSet GetOne(string distrito, string concelho, string freguesia, Permissao perm)
        {
            return Consulta(perm, "SELECT * FROM distritoconcfreguesias WHERE distrito = @p0 AND concelho = @p1 AND freguesia = @p2", distrito, concelho, freguesia);
        }

        public DataSet GetAll(Permissao perm)
        {
            // Sorting by the three codes groups parishes under their municipality and district.
            return Consulta(perm, "SELECT * FROM distritoconcfreguesias ORDER BY distrito, concelho, freguesia");
        }
    }
}
