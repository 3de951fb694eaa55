using System;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;

namespace PelnoDex.PDV.Forms.Data
{
    public partial class FrmDataSync : FrmDialog
    {
        /// <summary>
        /// Progress text of the running receive or send; RunTask gives it the loader's message.
        /// </summary>
        private Action<string> taskAtual;

        /// <summary>
        /// A receive rewrites the local registers: it waits for a sync still running, needs the back
        /// office online and no sale in progress.
        /// </summary>
        private bool PodeReceberDados()
        {
            if (!PodeSincronizar("Recebimento"))
                return false;

            if (!AcbrEcfExtension.IsEstadoLivre(Global.EstadoVenda))
            {
                ShowWarning("Recebimento de dados não permitido com venda em andamento.");
                return false;
            }

            return true;
        }

        private bool PodeEnviarDados() => PodeSincronizar("Envio");

        private bool PodeSincronizar(string operacao)
        {
            if (FrmMain.IsSincronizandoDados())
            {
                ShowWarning($"{operacao} de dados não permitido: sincronia com o Sistema Gestor em andamento.");
                return false;
            }

            if (!FrmMain.IsOnline())
            {
                ShowWarning($"{operacao} de dados não permitido: Sistema Gestor fora de alcance.");
                return false;
            }

            return true;
        }
    }
}
