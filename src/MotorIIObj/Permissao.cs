using System;

namespace MotorIIObj
{
    /// <summary>
    /// Who calls the MotorII layer and in which company: every MotorII call takes one, built from
    /// the session.
    /// </summary>
    public class Permissao
    {
        public String Utilizador { get; set; }
        public String Empresa { get; set; }
        public Boolean IsAdministrator { get; set; }
    }
}
