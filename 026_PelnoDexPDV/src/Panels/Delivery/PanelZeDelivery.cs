/*
 * Adapts the shared delivery panel to ZeDelivery. The constructor gives the base a new
 * ZeDeliveryService. The overrides provide ZeDelivery-prefixed section name strings, and read
 * acceptance, refresh interval and query permission from AppConfig.ZeDelivery.
 */
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Delivery.Panels;
using PelnoDex.PDV.Delivery.Services;
using PelnoDex.PDV.Helpers;
using System;

namespace PelnoDex.PDV.Panels.Delivery
{
    public class PanelZeDelivery : PanelDeliveryBase
    {
        protected override string CONSULTA_AUTOMATICA_SECTION => "ZeDeliveryConsultaAutomatica";
        protected override string SOMENTE_DATA_ATUAL_SECTION => "ZeDeliverySomenteDataAtual";
        protected override string CHECKED_STATUS_SECTION => "ZeDeliveryStatusChecados";
        protected override string CHECKED_TIPOS_SECTION => "ZeDeliveryTiposChecados";
        protected override bool IsAceiteAutomatico => AppConfig.ZeDelivery.IsAceiteAutomatico;
        protected override int TempoAtualizarPedidos => AppConfig.ZeDelivery.TempoAtualizarPedidos;
        protected override bool IsPodeConsultarPedidos => AppConfig.ZeDelivery.IsPodeConsultarPedidos;

        public PanelZeDelivery() : base(new ZeDeliveryService())
        {
            // Whenever the base raises ChecaModuloDelivery, the handler below runs
            // SistemaHelper.ChecarModeloZeDelivery; each new instance subscribes it once, here in
            // the constructor.
            ChecaModuloDelivery += new EventHandler(PanelZeDelivery_ChecarModeloZeDelivery);
        }

        private void PanelZeDelivery_ChecarModeloZeDelivery(object sender, EventArgs e)
        {
            SistemaHelper.ChecarModeloZeDelivery();
        }
    }
}
