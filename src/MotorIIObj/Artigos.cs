using System;

namespace MotorIIObj
{
    /// <summary>A family of items.</summary>
    public class Familia
    {
        public String Codigo { get; set; }
        public String Descricao { get; set; }
    }

    /// <summary>A sub-family, whose code is unique within its family.</summary>
    public class SubFamilia
    {
        public String Familia { get; set; }
        public String Codigo { get; set; }
        public String Descricao { get; set; }
    }
}
