/*
 * Extension methods that configure an ACBrBAL scale from explicit values or from
 * AppConfig.Balanca, and that switch it on or off without letting exceptions escape.
 */
using ACBrFramework;
using ACBrFramework.BAL;
using PelnoDex.PDV.Config;

namespace PelnoDex.PDV.Helpers
{
    public static class AcbrBalHelper
    {
        /// <summary>
        /// Because this is an extension method it can be called on a null reference; a new instance
        /// is created then, so callers must keep the returned object.
        /// </summary>
        public static ACBrBAL GetAcbrBal(this ACBrBAL acbrBal, ModeloBal modelo, string porta, int velocidadePorta)
        {
            if (acbrBal == null)
            {
                acbrBal = new ACBrBAL();
            }

            acbrBal.Modelo = modelo;
            acbrBal.Porta = porta;
            acbrBal.Device.Baud = velocidadePorta;
            return acbrBal;
        }

        public static ACBrBAL GetAcbrBal(this ACBrBAL acbrBal)
        {
            return acbrBal.GetAcbrBal(AppConfig.Balanca.Modelo, AppConfig.Balanca.Porta, AppConfig.Balanca.VelocidadePorta);
        }

        /// <summary>
        /// Reports activation failure as false and discards the exception details.
        /// </summary>
        public static bool AtivarBalanca(this ACBrBAL acbrBal)
        {
            try
            {
                acbrBal.Ativar();
                return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Accepts null and ignores errors while deactivating.
        /// </summary>
        public static void DesativarBalanca(this ACBrBAL acbrBal)
        {
            try
            {
                acbrBal?.Desativar();
            }
            catch
            {
            }
        }
    }
}
