/*
 * Shows one fuel dispensing record in read-only fields. Page_Load decrypts the PrimaryKey
 * query-string value into a hidden field and disables every display control on each request. Only
 * on the first request does it set the back button to close its parent container and call
 * LoadAbast. LoadAbast fetches only selected properties of the record by key and copies them into
 * the controls, skipping any related object that is null.
 */
namespace PelnoDex.Web.Operacoes.PostoCombustivel
{
    using System;
    using Ext.Net;
    using PelnoDex.Domain.Entities.Operacao.PostoCombustivel;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Utils;
    using Veltatec.Base.Utils;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;

    public class FrmPostoCombustivelAbastecimentoOperacao : WPGenerica
    {
        protected PPanel pnlPrincipal;
        protected Toolbar Toolbar1;
        protected PButton btnVoltar;
        protected PHidden hiddenAbastecimentoPrimaryKey;
        protected PTextBox txtCodigo;
        protected PTextBox txtAtendimento;
        protected PTextBox txtAtendimentoItem;
        protected PTextBox txtBico;
        protected PDateBox txtDataHora;
        protected PTextBox txtEncerrante;
        protected PTextBox txtPrecoUnitario;
        protected PTextBox txtVolumeTotal;
        protected PTextBox txtPrecoTotal;
        protected PTextBox txtEstado;
        protected PCheckBox cbxLancamentoManual;

        /// <summary>
        /// Gets or sets Abastecimento
        /// </summary>
        protected AbastecimentoVO Abastecimento { get; set; }

        /// <summary>
        /// Carregamento da página.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Evento</param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The key is read again on each request, postbacks included. When PrimaryKey is
            // absent, the hidden field is not changed here.
            if (Request.QueryString["PrimaryKey"] != null)
            {
                hiddenAbastecimentoPrimaryKey.StatelessValue = Request.QueryString["PrimaryKey"].Decrypt();
            }

            // Locking runs on every request, not only the first, so the fields stay disabled after
            // postbacks.
            this.BlockAll(true);

            if (!IsPostBack)
            {
                // The close handler is appended only on the first request, so it is not added
                // again on postbacks.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                // Loading is skipped when the key formats to an empty string, which leaves the
                // fields blank.
                if (!FormaterUtils.FormatString(hiddenAbastecimentoPrimaryKey.StatelessValue).IsEmpty())
                {
                    this.LoadAbast(FormaterUtils.FormatString(hiddenAbastecimentoPrimaryKey.StatelessValue));
                }
            }
        }

        /// <summary>
        /// Carregamento do abastecimento.
        /// </summary>
        /// <param name="primaryKey">Chave do abastecimento</param>
        private void LoadAbast(string primaryKey)
        {
            var Abast = new AbastecimentoVO();
            // Only the listed property paths are fetched, and the record is located by its key
            // through DetachedCriteria.NewFromKeys. Any field newly shown on this page needs its
            // path added to this list.
            this.Abastecimento = EntityUtils.GetEntityByCriteria<AbastecimentoVO>(Abast, ExpressionList.New(() => Abast.Id, () => Abast.Empresa.Id, () => Abast.Atendimento.Id, () => Abast.AtendimentoItem.ProdutoEmbalagem.Produto.Descricao, () => Abast.Bico.Bico, () => Abast.DataHora, () => Abast.Encerrante, () => Abast.PrecoUnitario, () => Abast.VolumeTotal, () => Abast.PrecoTotal, () => Abast.Estado, () => Abast.IsLancamentoManual), DetachedCriteria.NewFromKeys<AbastecimentoVO>(Abast, primaryKey));
            this.txtCodigo.SetTextValue(this.Abastecimento.Id);
            // Related objects can come back null. Each link in the chain is checked before it is
            // read, so a record without a service or service item still loads.
            if (this.Abastecimento.Atendimento != null)
                this.txtAtendimento.SetTextValue(this.Abastecimento.Atendimento.Id);
            if (this.Abastecimento.AtendimentoItem != null && this.Abastecimento.AtendimentoItem.ProdutoEmbalagem != null && this.Abastecimento.AtendimentoItem.ProdutoEmbalagem.Produto != null)
                this.txtAtendimentoItem.SetTextValue(this.Abastecimento.AtendimentoItem.ProdutoEmbalagem.Produto.Descricao);
            if (this.Abastecimento.Bico != null)
                this.txtBico.SetTextValue(this.Abastecimento.Bico.Bico);
            this.txtDataHora.SetTextValue(this.Abastecimento.DataHora);
            this.txtEncerrante.SetTextValue(this.Abastecimento.Encerrante);
            this.txtPrecoUnitario.SetTextValue(this.Abastecimento.PrecoUnitario);
            this.txtVolumeTotal.SetTextValue(this.Abastecimento.VolumeTotal);
            this.txtPrecoTotal.SetTextValue(this.Abastecimento.PrecoTotal);
            this.txtEstado.SetTextValue(this.Abastecimento.Estado);
            // The checkbox is only ever set to true. When IsLancamentoManual is false, it keeps
            // its unchecked state.
            if (this.Abastecimento.IsLancamentoManual) this.cbxLancamentoManual.Checked = true;
        }

        /// <summary>
        /// Sets Disabled on all eleven display controls at once. btnVoltar is not included, so the
        /// back button stays usable on the read-only page.
        /// </summary>
        private void BlockAll(bool value)
        {
            this.txtCodigo.Disabled = value;
            this.txtAtendimento.Disabled = value;
            this.txtAtendimentoItem.Disabled = value;
            this.txtBico.Disabled = value;
            this.txtDataHora.Disabled = value;
            this.txtEncerrante.Disabled = value;
            this.txtPrecoUnitario.Disabled = value;
            this.txtVolumeTotal.Disabled = value;
            this.txtPrecoTotal.Disabled = value;
            this.txtEstado.Disabled = value;
            this.cbxLancamentoManual.Disabled = value;
        }

        /// <summary>
        /// Master Page principal
        /// </summary>       
        public PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            // Replaces the inherited Master with a cast to WMGenericBase. An InvalidCastException
            // is thrown if the page is given any other kind of master.
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master; }
        }

    }
}
