/*
 * Edit form for AtendimentoSituacaoVO that adds two colour pickers, one for the background and one
 * for the font colour. Page_Load builds one client call to setPreviewColor, which takes the
 * description box, both hex boxes and the preview panel. Both pickers run this call after a
 * choice, and on a first request it also runs at once and on each keyup in the description. The
 * master's events then bind the fields, colour the picker buttons from the stored values, and copy
 * the hex texts back into the entity on manual save.
 */
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.Web.UI;


namespace PelnoDex.Web.Cadastros.CRM
{
    public partial class FrmCad_AtendimentoSituacaoOperacao : PelnoDex.Web.Gui.Web.Pages.WPCadastroOperacao
    {
        public Gui.Master.Pages.WMCadastroOperacao Master
        {
            get
            {
                return (Gui.Master.Pages.WMCadastroOperacao)Page.Master;
            }
        }

        /// <summary>
        /// These pickers are built in code rather than in markup, so they must exist before
        /// Page_Load reads their ClientIDs.
        /// </summary>
        private Web.Gui.Controls.UcColorPicker UcColorPickerCor { get; set; }
        private Web.Gui.Controls.UcColorPicker UcColorPickerFont { get; set; }

        /// <summary>
        /// The pickers are added during init so they join the control tree before load. Their IDs
        /// are fixed so their ClientIDs stay the same from one request to the next.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Configurar color picker para campo de cor de fundo
            UcColorPickerCor = new Web.Gui.Controls.UcColorPicker();
            UcColorPickerCor.ID = "ucColorPickerCor";
            UcColorPickerCor.FieldLabel = "Cor";
            // The pickers take the main panel's label width so their labels line up with the other
            // fields.
            UcColorPickerCor.LabelWidth = this.pnlPrincipal.LabelWidth;
            this.pnlColorPicker.ContentControls.Add(UcColorPickerCor);

            // Configurar color picker para campo de cor da fonte
            UcColorPickerFont = new Web.Gui.Controls.UcColorPicker();
            UcColorPickerFont.ID = "ucColorPickerFont";
            UcColorPickerFont.FieldLabel = "Cor Font";
            UcColorPickerFont.LabelWidth = this.pnlPrincipal.LabelWidth;
            this.pnlColorPicker.ContentControls.Add(UcColorPickerFont);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Script para atualizar preview quando a cor mudar
            var updatePreviewScript = "setPreviewColor('" + txtDescricao.ClientID + "', " +
                                         "'" + UcColorPickerCor.TxtHexColor.ClientID + "', " +
                                         "'" + UcColorPickerFont.TxtHexColor.ClientID + "', " +
                                         "'" + pnlColorPreview.ClientID + "', '155');";

            // Scripts para atualizar preview quando a cor mudar
            UcColorPickerCor.scriptAfterDone = updatePreviewScript;
            UcColorPickerFont.scriptAfterDone = updatePreviewScript;

            this.Master.OnFrmLoad += Master_OnFrmLoad;
            this.Master.OnManualFillForm += Master_OnManualFillForm;
            this.Master.OnManualSaveEntity += Master_OnManualSaveEntity;

            // On the first request the preview is drawn once from the current values, and the
            // keyup listener keeps it in step while the description is typed.
            if (!IsPostBack)
            {
                ControlUtils.Call(updatePreviewScript);
                this.txtDescricao.Listeners.KeyUp.Handler += updatePreviewScript;
            }
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            var entityInstance = new AtendimentoSituacaoVO();
            this.txtCodigo.SetDataColumn(() => entityInstance.Id);
            this.txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            
            this.chkTransformarVenda.SetDataColumn(() => entityInstance.IsTransformarVenda);
            
            this.chkInativo.SetDataColumn(() => entityInstance.IsInativo);

            // Colors
            this.UcColorPickerCor.TxtHexColor.SetDataColumn(() => entityInstance.CorHex);
            this.UcColorPickerFont.TxtHexColor.SetDataColumn(() => entityInstance.CorFontHex);
        }

        /// <summary>
        /// This handler sets only the button swatches, because the hex text boxes are bound in
        /// Master_OnFrmLoad. A stored value of #FF0000 becomes " background-color: #FF0000; ". A
        /// null colour concatenates as empty, which gives " background-color: ; ".
        /// </summary>
        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            var entity= (AtendimentoSituacaoVO)args.EntityInstance;

            var cor = entity.CorHex;            
            var corFont = entity.CorFontHex;

            UcColorPickerCor.BtnHexPicker.StyleSpec = " background-color: " + cor + "; ";
            UcColorPickerFont.BtnHexPicker.StyleSpec = " background-color: " + corFont + "; ";
        }

        /// <summary>
        /// Copies the hex box texts into the entity exactly as typed, replacing the stored colours,
        /// and then reports success.
        /// </summary>
        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            var entity = (AtendimentoSituacaoVO)args.EntityInstance;
            entity.CorHex = this.UcColorPickerCor.TxtHexColor.Text;
            entity.CorFontHex = this.UcColorPickerFont.TxtHexColor.Text;

            args.IsOperationOk = true;
        }

    }
}
