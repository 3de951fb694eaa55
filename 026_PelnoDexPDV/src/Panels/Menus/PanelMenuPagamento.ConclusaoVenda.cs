using System.Reflection;
using System.Threading.Tasks;
using PelnoDex.PDV.Business.Operacoes.Venda;

namespace PelnoDex.PDV.Panels.Menus
{
    public partial class PanelMenuPagamento : PelnoDex.PDV.Gui.Panels.PanelGenericoVenda
    {
        /// <summary>
        /// A sale reaches payment only with at least one item sold; its subtotal (items, discount,
        /// surcharge and freight) is then stored as the total the payments must cover.
        /// </summary>
        private bool ValidarVendaTask()
        {
            if (VendaBusiness.ContemItemVendido(this.Venda))
            {
                VendaBusiness.SubTotalizarVenda(this.Venda);
                return true;
            }

            this.ShowWarning(MethodBase.GetCurrentMethod(), "Venda não contém item(ns) vendido(s).");
            return false;
        }

        /// <summary>
        /// The conclusion steps in order; the first one that fails stops the rest. A fiscal sale
        /// prints its document and opens the drawer while it is issued; any other sale opens the
        /// drawer here and prints its receipt once concluded.
        /// </summary>
        private async Task<bool> ConcluirVendaTask()
        {
            if (!await this.ExecutarEtapaAsync(this.PrepararFinalizacaoVendaTask).ConfigureAwait(false))
                return false;

            if (!this.ExecutarEtapa(this.EfetuarVendaEpharma))
                return false;

            var isDocumentoFiscal = this.IsDocumentoFiscal(this.Venda);
            if (!isDocumentoFiscal && !this.ExecutarEtapa(this.EnviarComandoAbrirGaveta))
                return false;

            if (!this.ExecutarEtapa(this.GerarChamadaSenhaAtendimento)
                || !this.ExecutarEtapa(this.EfetuarAtendimentoPedidoFastFood)
                || !this.ExecutarEtapa(this.ConcluirPedidoDelivery)
                || !this.ExecutarEtapa(this.ConcluirFinalizacaoVenda, GetMsgFalhaConcluirFinalizacaoVenda))
                return false;

            if (!isDocumentoFiscal)
                this.ImprimirCupomVendaConcluida();

            return true;
        }
    }
}
