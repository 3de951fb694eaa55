/*
 * Edit form for EfdNcmVO records. Page_Load subscribes to the master's load and manual-save events
 * and parses the Operacao query value into tipoOperacao. Master_OnFrmLoad switches the master to
 * manual save and binds each control to an entity property. The seven SPED table fields and the
 * CEST field also get a lookup page, a description box and lookup event handlers.
 * Master_OnManualSaveEntity reads tipoOperacao, so the parse in Page_Load must run before a save.
 * It accepts the entity only if the code passes the duplicate check (on inclusion) and the length
 * check.
 */
namespace PelnoDex.Web.Cadastros.EFD.Tabelas
{
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Utils;
    using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
    using PelnoDex.Web.Arguments;
    using PelnoDex.Web.Delegates;
    using PelnoDex.Web.Gui.Enumeradores;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Extensions;
    using System;

    public partial class FrmCad_EFD_NCMOperacao : WPCadastroOperacao
    {
        /// <summary>
        /// Set once per request in Page_Load. It decides whether the code field is enabled and
        /// whether the save runs the duplicate check.
        /// </summary>
        private OperacaoTipoEnum tipoOperacao;


        protected PPanel pnlMain;

        protected Ext.Net.TabPanel tabPanel;

        protected PPanel pnlPrincipal;

        protected PTextBox txtCodigo;

        protected PTextBox txtDescricao;

        protected PTextBox txtAliqNac;

        protected PTextBox txtAliqImp;

        protected PPanel pnlSPEDTabelas;

        protected Ext.Net.CompositeField cpfTabela4310;

        /// <summary>
        /// Each PEntitySearchField is paired with a description PTextBox inside a composite field.
        /// Master_OnFrmLoad links the two through DefaultTextControl.
        /// </summary>
        protected PEntitySearchField txtTabela4310;

        protected PTextBox txtTabela4310Descricao;

        protected Ext.Net.CompositeField CompositeField2;

        protected PEntitySearchField txtTabela4311;

        protected PTextBox txtTabela4311Descricao;

        protected Ext.Net.CompositeField cpfTabela4312;

        protected PEntitySearchField txtTabela4312;

        protected PTextBox txtTabela4312Descricao;

        protected Ext.Net.CompositeField cpfTabela4313;

        protected PEntitySearchField txtTabela4313;

        protected PTextBox txtTabela4313Descricao;

        protected Ext.Net.CompositeField cpfTabela4314;

        protected PEntitySearchField txtTabela4314;

        protected PTextBox txtTabela4314Descricao;

        protected Ext.Net.CompositeField cpfTabela4315;

        protected PEntitySearchField txtTabela4315;

        protected PTextBox txtTabela4315Descricao;

        protected Ext.Net.CompositeField cpfTabela4316;

        protected PEntitySearchField txtTabela4316;

        protected PTextBox txtTabela4316Descricao;

        protected Ext.Net.CompositeField CompositeField1;

        protected PEntitySearchField txtCest;

        protected PTextBox txtCestDescricao;

        protected PTextBox txtExTipi;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            this.Master.OnFrmLoad += Master_OnFrmLoad;
            this.Master.OnManualSaveEntity += Master_OnManualSaveEntity;
            // Enum.Parse throws ArgumentNullException when the Operacao parameter is missing, and
            // ArgumentException when its text matches no OperacaoTipoEnum name or value.
            this.tipoOperacao = (OperacaoTipoEnum)Enum.Parse(typeof(OperacaoTipoEnum), this.Page.Request.QueryString["Operacao"]);
            // The code is editable only when including a record. For any other operation the
            // control keeps the Disabled state given by the markup.
            if (this.tipoOperacao == OperacaoTipoEnum.Incluir)
            {
                this.txtCodigo.Disabled = false;
            }

            //Não permitir que o usuário insira mais caracteres do que o especificado.
            this.txtCodigo.MaxLength = 8;
        }

        public new WMCadastroOperacao Master
        {
            get
            {
                return (WMCadastroOperacao)base.Master;
            }
        }

        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            // The cast throws if the master hands over an entity that is not an EfdNcmVO.
            EfdNcmVO efdNcmVO = (EfdNcmVO)args.EntityInstance;

            // Because && short-circuits, the database count runs only on inclusion. Edits skip it,
            // which lets an existing record keep its own code. The duplicate check runs before the
            // length check.
            if (this.tipoOperacao == OperacaoTipoEnum.Incluir && IsCodigoDublicado(efdNcmVO.Id.Trim()))
            {
                throw new Exception("Código já cadastrado.");
            }

            // Only the trimmed length is checked; the characters themselves are not inspected. For
            // example, " 1234567 " trims to 7 characters and is rejected, while "12345678" passes.
            if (!(efdNcmVO.Id.Trim().Length == 8))
            {
                throw new Exception("Código deve conter 8 números");
            }

            // Reached only when neither check threw. The exceptions above carry their messages
            // back to the master's save call.
            args.IsOperationOk = true;
        }

        /// <summary>
        /// Counts stored EfdNcmVO rows whose Id equals codigo, selecting only the Id column, and
        /// returns true for any non-zero count. Exceptions are rethrown unchanged to the save
        /// handler.
        /// </summary>
        private bool IsCodigoDublicado(string codigo)
        {
            int count;
            bool result;

            try
            {
                EfdNcmVO efdNcmVO = new EfdNcmVO();
                count = EntityUtils.Count<EfdNcmVO>(efdNcmVO, ExpressionList.New(() => efdNcmVO.Id), DetachedCriteria.New(() => efdNcmVO.Id == codigo));
                result = count != 0;
            }
            catch
            {
                throw;
            }

            return result;
        }

        /// <summary>
        /// Metodo chamado ao carregar a tela.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // Turns on the master's manual-save mode; the code checks in Master_OnManualSaveEntity
            // are attached to this master's OnManualSaveEntity event.
            this.Master.IsManualSave = true;
            EfdNcmVO efdNcmVO = new EfdNcmVO();
            // SetDataColumn binds each control to the property named by the expression. The new
            // instance serves only as the target of these expressions.
            this.txtCodigo.SetDataColumn(() => efdNcmVO.Id);
            this.txtDescricao.SetDataColumn(() => efdNcmVO.Descricao);
            this.txtAliqNac.SetDataColumn(() => efdNcmVO.AliquotaNacional);
            this.txtAliqImp.SetDataColumn(() => efdNcmVO.AliquotaImportado);

            // Every lookup field follows the same four steps. It binds the property, shows the
            // looked-up description in its paired text box, and sets the page opened by the
            // lookup. It then attaches the shared handlers for the trigger click and the
            // special-key event.
            this.txtTabela4310.SetDataColumn(() => efdNcmVO.SPEDTabela_4_3_10);
            this.txtTabela4310.DefaultTextControl = this.txtTabela4310Descricao;
            this.txtTabela4310.ConsultaUrl = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_10.aspx";
            this.txtTabela4310.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTabela4310.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtTabela4311.SetDataColumn(() => efdNcmVO.SPEDTabela_4_3_11);
            this.txtTabela4311.DefaultTextControl = this.txtTabela4311Descricao;
            this.txtTabela4311.ConsultaUrl = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_11.aspx";
            this.txtTabela4311.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTabela4311.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtTabela4312.SetDataColumn(() => efdNcmVO.SPEDTabela_4_3_12);
            this.txtTabela4312.DefaultTextControl = this.txtTabela4312Descricao;
            this.txtTabela4312.ConsultaUrl = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_12.aspx";
            this.txtTabela4312.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTabela4312.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtTabela4313.SetDataColumn(() => efdNcmVO.SPEDTabela_4_3_13);
            this.txtTabela4313.DefaultTextControl = this.txtTabela4313Descricao;
            this.txtTabela4313.ConsultaUrl = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_13.aspx";
            this.txtTabela4313.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTabela4313.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtTabela4314.SetDataColumn(() => efdNcmVO.SPEDTabela_4_3_14);
            this.txtTabela4314.DefaultTextControl = this.txtTabela4314Descricao;
            this.txtTabela4314.ConsultaUrl = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_14.aspx";
            this.txtTabela4314.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTabela4314.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtTabela4315.SetDataColumn(() => efdNcmVO.SPEDTabela_4_3_15);
            this.txtTabela4315.DefaultTextControl = this.txtTabela4315Descricao;
            this.txtTabela4315.ConsultaUrl = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_15.aspx";
            this.txtTabela4315.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTabela4315.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtTabela4316.SetDataColumn(() => efdNcmVO.SPEDTabela_4_3_16);
            this.txtTabela4316.DefaultTextControl = this.txtTabela4316Descricao;
            this.txtTabela4316.ConsultaUrl = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_16.aspx";
            this.txtTabela4316.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTabela4316.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // CEST uses the same lookup wiring as the SPED table fields, with its own lookup page.
            this.txtCest.SetDataColumn(() => efdNcmVO.Cest);
            this.txtCest.DefaultTextControl = this.txtCestDescricao;
            this.txtCest.ConsultaUrl = "~/Consultas/EFD/FrmConsulta_EFD_CEST.aspx";
            this.txtCest.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtCest.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // ExTipi is a plain bound text box with no lookup page or handlers.
            this.txtExTipi.SetDataColumn(() => efdNcmVO.ExTipi);
        }
    }
}
