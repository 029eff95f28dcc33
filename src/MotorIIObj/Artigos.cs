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

namespace MotorIIObj.Flag
{
    /// <summary>An item: its family, its base unit and whether it is cancelled.</summary>
    public class Artigo
    {
        public String Codigo { get; set; }
        public String Descricao { get; set; }
        public String Familia { get; set; }
        public String Unidade { get; set; }
        public Boolean Anulado { get; set; }
    }
}
