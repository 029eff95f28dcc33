/*
 * Saves an entity's bank account in the ERP as an upsert: it looks the account up by entity,
 * account and entity type, adds it when absent, and edits it only when the stored value differs
 * from the IBAN. Each call saves an entry record to the AppADO Registos log before the ERP work,
 * and a second record with the exception message if that work throws. The ERP company is opened
 * from session credentials on every call and closed on both the success and failure paths.
 */
using System;
using MotorIIServ.ContasBancariasTERC;
using MotorIIObj;
using StdBE100;
using StdPlatBS100;
using System.Data;
using System.Data.SqlClient;
using MotorIIObj.Ellarix;
using System.Web;
using System.ServiceModel.Activation;


namespace WcfService.Services.ContasBancariasTerc
{
    public class ContasBancariasTerc : IContasBancariasTerc
    {

        #region Variables

        /// <summary>
        /// Kept for the life of the service instance, but its MotorPRI is replaced with a fresh
        /// ErpBS on every Add call.
        /// </summary>
        Ellarix MotorContasBancariasTerc = new MotorIIServ.ContasBancariasTERC.Ellarix();
        AppADO appADO = new AppADO();

        #endregion

        #region Funcoes

        public bool Add(MotorIIObj.Ellarix.ContaBancariaTerc obj)
        {
            appADO.Registos.Add(new L_Registo()
            {
                SessionId = System.Web.HttpContext.Current.Session.SessionID,
                Data = DateTime.Now,
                Classe = "ContasBancariasTerc",
                Metodo = "Add",
                Utilizador = HttpContext.Current.Session["Username"].ToString(),
                Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                Argumentos = "Obj: " + obj?.ToString()
            });
            appADO.SaveChanges();

            try
            {
                
                Permissao perm = new Permissao();
                perm.Utilizador = HttpContext.Current.Session["Username"].ToString();
                perm.Empresa = HttpContext.Current.Session["Empresa"].ToString();
                perm.IsAdministrator = (bool)HttpContext.Current.Session["isAdministrator"];

                MotorContasBancariasTerc.MotorPRI = new ErpBS100.ErpBS();
                MotorContasBancariasTerc.MotorPRI.AbreEmpresaTrabalho(StdBETipos.EnumTipoPlataforma.tpProfissional,
                HttpContext.Current.Session["Empresa"].ToString(),
                HttpContext.Current.Session["Username"].ToString(),
                HttpContext.Current.Session["Password"].ToString());

                DataSet dataSet = MotorContasBancariasTerc.GetOne(obj.Entidade, obj.Conta, obj.TipoEntidade, perm);

                // && binds tighter than ||, so this adds when the lookup returned null or its
                // first table has no rows; a found row goes on to the IBAN check.
                if (dataSet == null || dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count == 0)
                    MotorContasBancariasTerc.Add(obj, perm);
                else
                {
                    // The value at column index 6 of the first row is compared with object.Equals,
                    // so a DBNull value never matches a string IBAN and leads to Edit.
                    if(!Equals(dataSet.Tables[0].Rows[0][6], obj.IBAN))
                    {
                        MotorContasBancariasTerc.Edit(obj, perm);
                    }

                }


                MotorContasBancariasTerc.MotorPRI.FechaEmpresaTrabalho();

                return true;
            }
            catch (Exception err)
            {
                appADO.Registos.Add(new L_Registo()
                {
                    SessionId = System.Web.HttpContext.Current.Session.SessionID,
                    Data = DateTime.Now,
                    Classe = "ContasBancariasTerc",
                    Metodo = "Add",
                    Utilizador = HttpContext.Current.Session["Username"].ToString(),
                    Empresa = HttpContext.Current.Session["Empresa"].ToString(),
                    Argumentos = "Exception: " + err.Message
                });
                appADO.SaveChanges();

                MotorContasBancariasTerc.MotorPRI.FechaEmpresaTrabalho();
                // Callers get a plain Exception with only the original message; the log record
                // above keeps that same message.
                throw new Exception(err.Message);
            }

        }

        #endregion

    }
}
