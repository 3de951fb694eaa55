/*
 * Scans a barcode and immediately prints a product label. Pressing Enter in the code field looks
 * up the packaging by EAN for the logged-in company and its default price table. When a match is
 * found, Imprimir replaces this company and user's stored label row with one for that product,
 * shows its description and price, and prints the user's default label report on their default
 * comanda printer without a dialog. Failures appear as an error notification, and the field is
 * cleared and refocused after every attempt so the next scan can follow.
 */
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema.Etiqueta;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Extension;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Extension;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Business.Utils;
using PelnoDex.Web.Gui.Web.Pages;
using log4net;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Relatorio;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using System.Net.Http;
using PelnoDex.Business.Cadastros.Atendimento;
using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Web.Operacoes.Estoque
{
    public partial class FrmEtiquetaInstantanea : WPGenerica
    {
        /// <summary>
        /// Focus and the Enter handler are set on every request, including direct events.
        /// </summary>
        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.txtCodigo.Focus();
            this.txtCodigo.AddOnEnter(this.txtCodigo_OnEnter);

            if (!this.IsPostBack)
            {
                // The blur script is appended only on the first load; it sends focus back to the
                // field whenever it leaves, keeping the page ready for a scanner.
                this.txtCodigo.Listeners.Blur.Handler += string.Concat(this.txtCodigo.ClientID, ".focus(); console.log('s');");
            }
        }

        /// <summary>
        /// An empty code returns early, but the finally block still clears and refocuses the field.
        /// </summary>
        private void txtCodigo_OnEnter(Object sender, global::Ext.Net.DirectEventArgs e)
        {
            try
            {
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

                string codigo = this.txtCodigo.Text;

                if (StringUtils.IsEmpty(codigo))
                {
                    return;
                }

                // The lookup filters by this price table, so a missing default throws; the catch
                // below shows the message as a notification.
                TabelaPrecoVO tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);

                if (tabelaPrecoPadrao == null)
                {
                    throw new Exception("É necessário configurar a tabela padrão desta empresa.");
                }

                ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();

                // Fetches only the packaging id, description and sale price, matching the EAN,
                // company and price table all at once. The variable is overwritten with the
                // result, which is null when nothing matches and leads to the not-found branch.
                produtoConsulta = EntityUtils
                    .GetEntityByCriteria<ProdutoConsultaVW>
                        (
                            produtoConsulta,
                            ExpressionList
                                .New
                                (
                                    () => produtoConsulta.ProdutoEmbalagem.Id,
                                    () => produtoConsulta.ProdutoEmbalagem.Descricao,
                                    () => produtoConsulta.PrecoVenda
                                ),
                                DetachedCriteria
                                    .New
                                    (
                                        () => produtoConsulta.ProdutoEmbalagem.Ean == codigo,
                                        () => produtoConsulta.Empresa.Id == empresa.Id,
                                        () => produtoConsulta.TabelaPreco.Id == tabelaPrecoPadrao.Id
                                    )
                            );


                if (produtoConsulta != null)
                {
                    Imprimir(empresa, usuario, produtoConsulta);
                }
                else
                {
                    // The price label is emptied so a previous product's price is not shown beside
                    // the not-found message.
                    lblEmbalagemDescricao.Text = "<< NÃO ENCONTRADO >>";
                    lblEmbalagemPreco.Text = null;
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex, null, 0);
            }
            finally
            {
                // Runs after success, failure or the empty-code return alike.
                this.txtCodigo.Clear();
                this.txtCodigo.Focus();
            }

        }

        /// <summary>
        /// Needs both a default label and a default printer path, checked in that order, before
        /// anything is written. Exceptions thrown here propagate to txtCodigo_OnEnter, which shows
        /// them.
        /// </summary>
        private void Imprimir(EmpresaVO empresa, UsuarioVO usuario, ProdutoConsultaVW produtoConsulta)
        {
            try
            {
                EtiquetaVO etiqueta = PreferenciaUsuarioAtendimentoBusiness
                    .GetEtiquetaPadrao(empresa, usuario);

                if (etiqueta == null)
                {
                    throw new Exception("É necessário configurar a etiqueta padrão deste usuário.");
                }

                ImpressoraComandaVO impressoraPadraoComanda = PreferenciaUsuarioComandaBusiness.GetImpressoraPadraoComanda(empresa, usuario);

                // A missing printer record yields a null path, which is rejected the same way as
                // an empty one.
                string caminhoImpressora = impressoraPadraoComanda?.Caminho;

                if (StringUtils.IsEmpty(caminhoImpressora))
                {
                    throw new Exception("É necessário configurar a impressora padrão deste usuário.");
                }

                EtiquetaProdutoVO etiquetaProduto = new EtiquetaProdutoVO();

                // In its own transaction, deletes every label-product row for this company and
                // user, so the row saved next is the only one left for that pair.
                EntityManagerExtensions
                    .DoTransaction(typeof(PelnoDexEntity), (manager) =>
                    {
                        manager
                            .Delete(etiquetaProduto, DetachedCriteria
                                .New
                                (
                                     () => etiquetaProduto.ProdutoConsulta.Empresa.Id == empresa.Id,
                                     () => etiquetaProduto.Usuario.Id == usuario.Id
                                ));
                    });

                // A new instance is created because the previous one served only as the delete
                // template.
                etiquetaProduto = new EtiquetaProdutoVO();

                etiquetaProduto.Usuario = usuario;
                etiquetaProduto.ProdutoConsulta = produtoConsulta;

                // Saved as a separate operation, outside the delete transaction.
                EntityUtils.SaveSingleOperation(etiquetaProduto);

                this.lblEmbalagemDescricao.Text = produtoConsulta.ProdutoEmbalagem.Descricao;
                // The format uses the current culture's decimal separator: a price of 12.5 shows
                // "R$ 12,50" under pt-BR and "R$ 12.50" under the invariant culture.
                this.lblEmbalagemPreco.Text = $"R$ {produtoConsulta.PrecoVenda:0.00}";

                // The report is loaded relative to the application root and disposed after
                // printing.
                using (FastReport.Report report = EtiquetaBusinessUtils.LoadEtiqueta(Server.MapPath("~"), empresa, usuario, etiqueta, null))
                {
                    report.PrintSettings.Printer = caminhoImpressora;
                    // With the dialog off, the job goes straight to the configured printer path.
                    report.PrintSettings.ShowDialog = false;

                    report.Prepare();
                    report.Print();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Exposes the master page as WMGenericBase; the cast throws if the page uses a different
        /// master type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master; }
        }

    }
}
