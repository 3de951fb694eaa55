/*
 * Edit page for a print configuration that links a page, a report and a title. The form-load
 * handler switches the master to manual fill and save and wires both entity search fields to their
 * consultation pages. The fill handler reloads the record by its primary key and pushes it into
 * the controls. The save handler reads the controls back, stamps the user and time, and validates.
 * It then either updates the row found by its previous report and page ids or inserts a new one.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq;

namespace PelnoDex.Web.Cadastros.Sistema.Impressao
{
    public class FrmCad_ImpressaoOperacao : WPGenerica
    {
        protected PPanel pnlPrincipal;
        protected Ext.Net.CompositeField CompositeField1;
        protected PEntitySearchField txtPage;
        protected PTextBox txtPageDescricao;
        protected Ext.Net.CompositeField CompositeField2;
        protected PEntitySearchField txtRelatorio;
        protected PTextBox txtRelatorioDescricao;
        protected PTextBox txtTitulo;

        public new WMCadastroOperacao Master
        {
            get
            {
                return (WMCadastroOperacao)base.Master;
            }
        }

        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            PageVO pageVO = new PageVO();
            // SetDataColumn binds the search field to PageVO, with txtPageDescricao as its text
            // control. Its lookup opens FrmCad_Page.aspx from a trigger click or a special key.
            this.txtPage.SetDataColumn(() => pageVO);

            this.txtPage.DefaultTextControl = this.txtPageDescricao;
            this.txtPage.ConsultaUrl = "~/Cadastros/Sistema/FrmCad_Page.aspx";
            this.txtPage.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtPage.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // This prefilter limits page lookups to pages with IsImpressao true; the report field
            // below gets no prefilter.
            this.txtPage.AddPreFilter(() => pageVO.IsImpressao == true);

            RelatorioVO relatorioVO = new RelatorioVO();
            this.txtRelatorio.SetDataColumn(() => relatorioVO);

            this.txtRelatorio.DefaultTextControl = this.txtRelatorioDescricao;
            this.txtRelatorio.ConsultaUrl = "~/Cadastros/Sistema/Relatorio/FrmCad_Relatorio.aspx";
            this.txtRelatorio.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtRelatorio.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            ImpressaoVO impressao = (ImpressaoVO)args.EntityInstance;

            #region PreencherEntidades

            // Only the five listed columns are loaded, selected by the entity's primary key, so
            // the page and report carry just their id and the text shown beside the search fields.
            impressao = EntityUtils.GetEntityByCriteria(impressao, ExpressionList.New(
                () => impressao.Titulo,
                () => impressao.Page.Id,
                () => impressao.Page.Descricao,
                () => impressao.Relatorio.Id,
                () => impressao.Relatorio.Titulo),

                DetachedCriteria.NewFromKeys(impressao, impressao.PrimaryKey));

            // The reloaded instance replaces the one in args, so the master continues with the
            // populated entity.
            args.EntityInstance = impressao;

            this.txtRelatorio.SearchEntity(impressao.Relatorio);
            this.txtPage.SearchEntity(impressao.Page);

            #endregion PreencherEntidades

            #region PreencherControles

            txtTitulo.SetTextValue(impressao.Titulo, false);
            #endregion PreencherControles

        }

        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            try
            {
                #region PreencherVariaveisAntigas

                ImpressaoVO impressao = (ImpressaoVO)args.EntityInstance;

                // The current report and page ids are kept before the controls overwrite them,
                // because the update below finds the row by these previous values.
                double? relatorioIdAntigo = null;
                if (impressao.Relatorio != null)
                {
                    relatorioIdAntigo = impressao.Relatorio.Id;
                }

                double? pageIdAntigo = null;
                if (impressao.Page != null)
                {
                    pageIdAntigo = impressao.Page.Id;
                }

                #endregion PreencherVariaveisAntigas

                #region PreencherEntidades
                impressao.Relatorio = this.txtRelatorio.GetEntity<RelatorioVO>();
                impressao.Page = this.txtPage.GetEntity<PageVO>();
                impressao.Titulo = this.txtTitulo.Text;
                // The user and timestamp come from the logged-in user and the server clock on
                // every save, not from the form.
                impressao.Usuario = PageUtils.GetUsuarioLogado(this.Page);
                impressao.DataHora = DateTime.Now;
                #endregion PreencherEntidades

                #region Validacoes
                // Validation runs after the fields are copied, so a missing selection throws with
                // the entity already changed in memory, and the message propagates through the
                // rethrow below.
                if (impressao.Relatorio == null)
                {
                    throw new Exception("É necessário selecionar um relatório.");
                }

                if (impressao.Page == null)
                {
                    throw new Exception("É necessário selecionar uma página.");
                }
                #endregion Validacoes

                #region Salvar

                if (args.Operation == Veltatec.Data.Framework.Enum.Operation.Update)
                {
                    // Example: a record saved with report 3 and page 7, then edited to report 5,
                    // is updated where the report id is 3 and the page id is 7. The row is still
                    // found even though the pair changed in the form.
                    UpdateCommand command = UpdateCommand.Update(args.EntityManager, impressao, true).Where(DetachedCriteria.New(() => impressao.Relatorio.Id == relatorioIdAntigo, () => impressao.Page.Id == pageIdAntigo));
                    command.Execute();
                }
                else
                {
                    impressao.MakeUnloaded();
                    args.EntityManager.Save(impressao);
                }

                // IsOperationOk is reached only when neither validation throws and the update or
                // save returns normally.
                args.IsOperationOk = true;

                #endregion Salvar
            }

            catch
            {
                throw;
            }
        }
    }
}
