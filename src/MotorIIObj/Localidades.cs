/*
 * Plain data holders for place codes. Countries and districts have a code and a description, and
 * municipalities and parishes are keyed by the codes of the levels above them.
 */
using System;

namespace MotorIIObj
{
    public class Pais
    {
        public String Codigo { get; set; }
        public String Descricao { get; set; }
    }

    public class Distrito
    {
        public String Codigo { get; set; }
        public String Descricao { get; set; }
    }

    /// <summary>A municipality of a district.</summary>
    public class DistritoConcelho
    {
        /// <summary>
        /// Holds a district code, so a municipality is identified by the pair of district and
        /// municipality codes.
        /// </summary>
        public String Distrito { get; set; }
        public String Concelho { get; set; }
        public String Descricao { get; set; }
    }

    /// <summary>A parish of a municipality of a district.</summary>
    public class DistritoConcFreguesia
    {
        public String Distrito { get; set; }
        public String Concelho { get; set; }
        public String Freguesia { get; set; }
        public String Descricao { get; set; }
    }
}
