/*
 * Adapts the shared delivery panel to VipCommerce. The constructor passes a new VipCommerceService
 * to the base and attaches a model check to the base's ChecaModuloDelivery event. The overrides
 * supply the VipCommerce section name strings, plus the refresh interval and query permission from
 * AppConfig.VipCommerce.
 */
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Delivery.Panels;
using PelnoDex.PDV.Delivery.Services;
using PelnoDex.PDV.Helpers;
using System;

namespace PelnoDex.PDV.Panels.Delivery
{
    public class PanelVipCommerce : PanelDeliveryBase
    {
        protected override string CONSULTA_AUTOMATICA_SECTION => "VipCommerceConsultaAutomatica";
        protected override string SOMENTE_DATA_ATUAL_SECTION => "VipCommerceSomenteDataAtual";
        protected override string CHECKED_STATUS_SECTION => "VipCommerceStatusChecados";
        protected override string CHECKED_TIPOS_SECTION => "VipCommerceTiposChecados";
        /// <summary>
        /// Automatic acceptance is fixed to false here instead of being read from
        /// AppConfig.VipCommerce, unlike the two settings below.
        /// </summary>
        protected override bool IsAceiteAutomatico => false;
        protected override int TempoAtualizarPedidos => AppConfig.VipCommerce.TempoAtualizarPedidos;
        protected override bool IsPodeConsultarPedidos => AppConfig.VipCommerce.IsPodeConsultarPedidos;
        public PanelVipCommerce() : base(new VipCommerceService())
        {
            ChecaModuloDelivery += new EventHandler(PanelVipCommerce_ChecarModeloVipCommerce);
        }

        private void PanelVipCommerce_ChecarModeloVipCommerce(object sender, EventArgs e)
        {
            SistemaHelper.ChecarModeloVipCommerce();
        }
    }
}
