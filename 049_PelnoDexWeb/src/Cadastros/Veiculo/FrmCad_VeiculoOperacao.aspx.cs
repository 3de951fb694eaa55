/*
 * Vehicle edit page that binds its controls to VeiculoVO properties and saves the entity itself
 * instead of letting the master fill it automatically. Master_OnFrmLoad sets up the bindings and
 * the two lookup fields. Master_OnManualSaveEntity copies the control values into the entity it
 * receives and saves it through the master's entity manager.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Veiculo;
using PelnoDex.Domain.Enums.Veiculo;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Cadastros.Veiculo
{
    /// <summary>
    /// Classe de cadastro do veiculo
    /// </summary>
    public partial class FrmCad_VeiculoOperacao : WPGenerica
    {
        #region Construtor

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Handlers are attached on every load because subscriptions do not persist across
            // requests.
            this.Master.OnFrmLoad += this.Master_OnFrmLoad;
            this.Master.OnManualSaveEntity += this.Master_OnManualSaveEntity;
        }
        #endregion

        #region Propriedade

        public new WMCadastroOperacao Master
        {
            get
            {
                return (WMCadastroOperacao)base.Master;
            }
        }

        #endregion

        #region Métodos Privados
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // Only entity filling and saving are made manual here. Form filling is left as the
            // master sets it.
            args.IsAutomaticallyFillEntity = false;
            args.IsManualSave = true;

            VeiculoVO veiculoVO = new VeiculoVO();

            // The bindings are rebuilt on each load. txtCodigo is bound for display, but the save
            // handler does not copy it into the entity.
            txtCodigo.SetDataColumn(() => veiculoVO.Id);
            txtDescricao.SetDataColumn(() => veiculoVO.Descricao);
            txtRenavam.SetDataColumn(() => veiculoVO.Renavam);
            txtChassi.SetDataColumn(() => veiculoVO.Chassi);
            txtPlaca.SetDataColumn(() => veiculoVO.Placa);
            txtModelo.SetDataColumn(() => veiculoVO.Modelo);
            txtMarca.SetDataColumn(() => veiculoVO.Marca);
            txtAno.SetDataColumn(() => veiculoVO.Ano);
            cmbCombustivel.SetDataColumn(() => veiculoVO.Combustivel);
            txtCor.SetDataColumn(() => veiculoVO.Cor);
            txtMunicipio.SetDataColumn(() => veiculoVO.Municipio);
            // The municipality and delivery-person fields are lookups. Each shows its description
            // in the paired text box, opens the given listing page to search, and handles trigger
            // clicks and special keys through shared handlers.
            txtMunicipio.DefaultTextControl = txtMunicipioDescricao;
            txtMunicipio.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Municipio.aspx";
            txtMunicipio.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtMunicipio.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            txtEntregador.SetDataColumn(() => veiculoVO.EntregadorPadrao);
            txtEntregador.DefaultTextControl = txtEntregadorDescricao;
            txtEntregador.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Entregador.aspx";
            txtEntregador.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtEntregador.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // The fuel combo is filled from CombustivelTipoEnum and set to its first item only on
            // the first request, not on postbacks.
            if (!this.IsPostBack)
            {
                cmbCombustivel.FillFromEnum<CombustivelTipoEnum>();
                cmbCombustivel.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Copies every bound control except txtCodigo into the entity, then saves it and reports
        /// success. A control left out of this list would not have its value stored.
        /// </summary>
        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            VeiculoVO entity = (VeiculoVO)args.EntityInstance;
            txtDescricao.SetEntityValue(entity);
            txtRenavam.SetEntityValue(entity);
            txtChassi.SetEntityValue(entity);
            txtPlaca.SetEntityValue(entity);
            txtModelo.SetEntityValue(entity);
            txtMarca.SetEntityValue(entity);
            txtAno.SetEntityValue(entity);
            cmbCombustivel.SetEntityValue(entity);
            txtCor.SetEntityValue(entity);
            txtMunicipio.SetEntityValue(entity);
            txtEntregador.SetEntityValue(entity);
            args.EntityManager.Save(entity);
            args.IsOperationOk = true;
        }
        #endregion
    }
}
