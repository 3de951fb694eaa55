/*
 * Code-behind for the medicine edit form. Page load hooks the master's form-load event. That
 * handler binds every input to a property of a fresh FarmaciaMedicamentoVO, including two entity
 * search fields and eight price boxes. The search fields open the laboratory and active ingredient
 * listing pages in this folder, and their trigger and special-key events go to shared handlers in
 * UserControlsExtension.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Farmacia;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Web.Arguments;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Cadastros.Farmacia
{
    public partial class FrmCad_FarmaciaMedicamentoOperacao : WPCadastroOperacao
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Subscribed after the base load, so none of these bindings exist until the master
            // raises OnFrmLoad.
            Master.OnFrmLoad += Master_OnFrmLoad;
        }

        /// <summary>
        /// Binds the form's fields to medicine columns; the laboratory and active ingredient search
        /// fields open their lists. Fill and save stay automatic.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            FarmaciaMedicamentoVO entityInstance = new FarmaciaMedicamentoVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            txtApresentacao.SetDataColumn(() => entityInstance.Apresentacao);

            // Binds the whole related entity rather than an Id; DefaultTextControl pairs the field
            // with txtNomeLaboratorio, the text box beside it in CompositeField1.
            txtcFarmaciaLaboratorio.SetDataColumn(() => entityInstance.FarmaciaLaboratorio);
            txtcFarmaciaLaboratorio.DefaultTextControl = txtNomeLaboratorio;
            // App-relative path of the page the field opens; moving or renaming
            // FrmCad_FarmaciaLaboratorio.aspx means changing this string.
            txtcFarmaciaLaboratorio.ConsultaUrl = "~/Cadastros/Farmacia/FrmCad_FarmaciaLaboratorio.aspx";
            // Click and special key both go to the same shared consulta handlers that the tank
            // form's product and company fields use.
            txtcFarmaciaLaboratorio.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtcFarmaciaLaboratorio.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Same wiring as the laboratory field, paired with txtNomePrincipioAtivo and the
            // active ingredient listing page.
            txtcFarmaciaPrincipioAtivo.SetDataColumn(() => entityInstance.FarmaciaPrincipioAtivo);
            txtcFarmaciaPrincipioAtivo.DefaultTextControl = txtNomePrincipioAtivo;
            txtcFarmaciaPrincipioAtivo.ConsultaUrl = "~/Cadastros/Farmacia/FrmCad_FarmaciaPrincipioAtivo.aspx";
            txtcFarmaciaPrincipioAtivo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtcFarmaciaPrincipioAtivo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtTipoPreco.SetDataColumn(() => entityInstance.TipoPreco);
            txtTipoLista.SetDataColumn(() => entityInstance.TipoLista);
            ckbGenerico.SetDataColumn(() => entityInstance.Generico);
            txtRegistroMS.SetDataColumn(() => entityInstance.RegistroMinisterioSaude);
            txtRegistroAnvisa.SetDataColumn(() => entityInstance.RegistroAnvisa);
            txtPortaria.SetDataColumn(() => entityInstance.Portaria);
            txtDtVigencia.SetDataColumn(() => entityInstance.DataVigencia);
            txtDtAtualizacao.SetDataColumn(() => entityInstance.DataAtualizacao);
            txtEAN.SetDataColumn(() => entityInstance.Ean);

            // Eight plain text boxes, a PrecoMax and a PrecoFabrica for each of the ICMS19, 18, 17
            // and 12 suffixes, each bound to its own column.
            txtPrecoMaxICMS19.SetDataColumn(() => entityInstance.PrecoMaxIcms19);
            txtPrecoMaxICMS18.SetDataColumn(() => entityInstance.PrecoMaxIcms18);
            txtPrecoMaxICMS17.SetDataColumn(() => entityInstance.PrecoMaxIcms17);
            txtPrecoMaxICMS12.SetDataColumn(() => entityInstance.PrecoMaxIcms12);
            txtPrecoFabricaICMS19.SetDataColumn(() => entityInstance.PrecoFabricaIcms19);
            txtPrecoFabricaICMS18.SetDataColumn(() => entityInstance.PrecoFabricaIcms18);
            txtPrecoFabricaICMS17.SetDataColumn(() => entityInstance.PrecoFabricaIcms17);
            txtPrecoFabricaICMS12.SetDataColumn(() => entityInstance.PrecoFabricaIcms12);
        }

        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }

    }
}
