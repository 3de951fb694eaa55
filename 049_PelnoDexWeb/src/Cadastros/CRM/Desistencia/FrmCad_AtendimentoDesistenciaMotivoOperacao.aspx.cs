/*
 * Edits or shows one AtendimentoDesistenciaMotivoVO record in a form that the list page opens. On
 * first load it decrypts the PrimaryKey query value into a hidden field and switches to read-only
 * mode when Detalhar is present. When a key exists it also fills the two text boxes through
 * LoadRelease. btnConfirmar_Click reads the key back from that hidden field, so one handler saves
 * either a new record (no key) or an existing one. It then shows a message and runs the
 * destroy-parent script.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Cadastros.CRM.Desistencia
{
    public class FrmCad_AtendimentoDesistenciaMotivoOperacao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        #region Controls
        protected Ext.Net.Viewport Viewport1;
        protected PPanel pnlPrincipal;
        protected PButton btnConfirmar;
        protected PButton btnCancelar;
        protected PButton btnVoltar;
        protected PHidden hiddenMotivoPrimaryKey;
        protected PTextBox txtId;
        protected PTextBox txtDescricao;
        #endregion

        #region Methods

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            AtendimentoDesistenciaMotivoVO atendimentoDesistenciaMotivo = new AtendimentoDesistenciaMotivoVO();

            // The column bindings are set on every request, postbacks included, before the
            // IsPostBack branch.
            txtId.SetDataColumn(() => atendimentoDesistenciaMotivo.Id);
            txtDescricao.SetDataColumn(() => atendimentoDesistenciaMotivo.Descricao);

            if (!IsPostBack)
            {
                if (Request.QueryString["PrimaryKey"] != null)
                {
                    hiddenMotivoPrimaryKey.StatelessValue = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
                }

                if (Request.QueryString["Detalhar"] != null)
                {
                    txtDescricao.Disabled = true;

                    btnConfirmar.Hidden = true;
                    btnCancelar.Hidden = true;
                    btnVoltar.Hidden = false;

                    // Handler is a script string, so += adds the destroy-parent script after any
                    // script the button already has. Cancelar gets the same script below in both
                    // modes.
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                }

                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // Both a missing key and an empty key skip loading, which leaves the form blank
                // for a new record.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenMotivoPrimaryKey.StatelessValue)))
                {
                    LoadRelease(FormaterUtils.FormatString(hiddenMotivoPrimaryKey.StatelessValue));
                }
            }
        }

        private void LoadRelease(string primaryKey)
        {
            AtendimentoDesistenciaMotivoVO atendimentoDesistenciaMotivo = new AtendimentoDesistenciaMotivoVO();
            // FillEntity loads only Id and Descricao for the given key, and the entity it returns
            // replaces the fresh instance.
            atendimentoDesistenciaMotivo = EntityUtils.FillEntity(atendimentoDesistenciaMotivo, primaryKey,
                            ExpressionList.New(
                            () => atendimentoDesistenciaMotivo.Id,
                            () => atendimentoDesistenciaMotivo.Descricao));

            txtId.SetTextValue(atendimentoDesistenciaMotivo.Id);
            txtDescricao.SetTextValue(atendimentoDesistenciaMotivo.Descricao);
        }

        public void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                AtendimentoDesistenciaMotivoVO atendimentoDesistenciaMotivo = new AtendimentoDesistenciaMotivoVO();

                // Throwing here sends the validation message through the same catch as save
                // errors, so an empty description never reaches SaveSingleOperation.
                if (StringUtils.IsEmpty(txtDescricao.Text))
                {
                    throw new Exception("Campo Descrição Vazio.");
                }

                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenMotivoPrimaryKey.StatelessValue)))
                {
                    // With a key, the primary key is set and MakeLoaded is called before saving.
                    // Without a key, the new VO is saved with only Descricao set.
                    ManagedEntityUtils.SetPrimaryKey(atendimentoDesistenciaMotivo, FormaterUtils.FormatString(hiddenMotivoPrimaryKey.StatelessValue));
                    atendimentoDesistenciaMotivo.MakeLoaded();
                }

                atendimentoDesistenciaMotivo.Descricao = txtDescricao.Text;

                EntityUtils.SaveSingleOperation(atendimentoDesistenciaMotivo);

				ControlUtils.ShowMessageBox("Release concluída com sucesso.");
                // The destroy-parent script runs only after a successful save. On any exception
                // the message box shows the error and the form stays open.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// This explicit cast throws InvalidCastException if the page's master is not a
        /// WMGenericBase.
        /// </summary>
        public WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)base.Master;
            }
        }
        #endregion
    }
}
