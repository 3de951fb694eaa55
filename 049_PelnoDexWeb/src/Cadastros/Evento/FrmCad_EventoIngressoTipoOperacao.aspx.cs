/*
 * Edit form for event ticket types (EventoIngressoTipoVO). Page_Load subscribes to the master's
 * OnFrmLoad on every request, and that handler binds the code and description boxes to Id and
 * Descricao and binds a search field to the ProdutoEmbalagem reference.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ext.Net;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Cadastros.Evento
{
    public partial class FrmCad_EventoIngressoTipoOperacao : Gui.Web.Pages.WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            Master.OnFrmLoad += new PelnoDex.Web.Delegates.FrmLoadEventHandler(Master_OnFrmLoad);
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            Domain.Entities.Cadastro.Evento.EventoIngressoTipoVO eventoIngressoTipo = new Domain.Entities.Cadastro.Evento.EventoIngressoTipoVO();
            txtCodigo.SetDataColumn(() => eventoIngressoTipo.Id);
            txtDescricao.SetDataColumn(() => eventoIngressoTipo.Descricao);

            Domain.Entities.Cadastro.Produto.ProdutoEmbalagemVO produtoEmbalagem = new Domain.Entities.Cadastro.Produto.ProdutoEmbalagemVO();
            txtProdutoEmbalagem.SetDataColumn(() => eventoIngressoTipo.ProdutoEmbalagem);
            // A packaging can be found by its Id or by its EAN, since both are registered as
            // unique keys. Its description appears in txtProdutoEmbalagemDescricao, and the
            // trigger and special-key events open the packaging search page.
            txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            txtProdutoEmbalagem.DefaultTextControl = this.txtProdutoEmbalagemDescricao;
            txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            this.txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
        }

        #region Master

        /// <summary>
        /// Typed master access that exposes the OnFrmLoad event used above.
        /// </summary>
        public new Gui.Master.Pages.WMCadastroOperacao Master
        {
            get
            {
                return (Gui.Master.Pages.WMCadastroOperacao)base.Master;
            }
        }

        #endregion Master
    }
}
