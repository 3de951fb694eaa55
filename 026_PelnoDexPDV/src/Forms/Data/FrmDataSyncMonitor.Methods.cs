/*
 * Supplies the two data helpers the monitor form uses: fetching the operator list through
 * ReceiveData, and turning the current checkbox states into a load request for one operator.
 */
using System;
using System.Threading.Tasks;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Model.Models.Cadastros.Operador;

namespace PelnoDex.PDV.Forms.Data
{
    public partial class FrmDataSyncMonitor
    {
        /// <summary>
        /// The handler rethrows any error that the receiver reports through SyncDataError; the
        /// awaited list is returned as is.
        /// </summary>
        internal static async Task<System.Collections.Generic.IList<Operador>> GetOperadoresAsync()
        {
            var receive = new ReceiveData();
            receive.SyncDataError += (senderReceive, eReceive) => { throw eReceive.Error; };            

            return await receive.ReceiveOperadoresCargaAsync();
        }

        /// <summary>
        /// Reads the four checkboxes when called, so every request built in one send carries the
        /// same options.
        /// </summary>
        private OperadorCarga ObterConfiguracoesCarga(double operadorId)
        {
            return new OperadorCarga
            {
                OperadorId = operadorId,
                IsReceberConfiguracoes = chkConfiguracoes.Checked,
                IsReceberProdutos = chkProdutos.Checked,
                IsReceberClientes = chkClientes.Checked,
                IsRecebimentoParcial = chkIsRecebimentoParcial.Checked
            };
        }
    }
}
