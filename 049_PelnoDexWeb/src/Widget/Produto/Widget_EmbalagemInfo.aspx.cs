/*
 * Shows a read-only summary of one product packaging. The packaging key arrives encrypted in the
 * PrimaryKey query string. On the first, non-postback load it is used to fetch the packaging's
 * code, product description, EAN, unit and purchase price into labels. It then looks up the
 * initial-stock record for that packaging and the logged-in company and shows its quantity, or
 * zero when there is none.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Extension;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Widget.Produto;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Widget.Produto
{
    public partial class Widget_EmbalagemInfo : WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // The key is decrypted on every request, but only the first load below reads it.
            string embalagem = Veltatec.Base.Utils.EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);

            if (!IsPostBack)
            {
                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                // Loads just the five listed properties, matched by the decrypted key. The labels
                // below read the Produto and ProdutoUnidade navigations, so those paths must stay
                // in this list.
                produtoEmbalagem = EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>(produtoEmbalagem,
                    ExpressionList.New(() => produtoEmbalagem.Id,
                                       () => produtoEmbalagem.Produto.Descricao,
                                       () => produtoEmbalagem.Ean,
                                       () => produtoEmbalagem.ProdutoUnidade.Sigla,
                                       () => produtoEmbalagem.PrecoCompra),
                    DetachedCriteria.NewFromKeys<ProdutoEmbalagemVO>(produtoEmbalagem, embalagem));

                lblCodigo.Text = FormaterUtils.FormatInteger(produtoEmbalagem.Id);
                lblDescricao.Text = produtoEmbalagem.Produto.Descricao;
                lblEan.Text = produtoEmbalagem.Ean;
                lblUnidade.Text = produtoEmbalagem.ProdutoUnidade.Sigla;
                lblPrecoCompra.Text = FormaterUtils.FormatDecimal(produtoEmbalagem.PrecoCompra);

                var empresa = PageUtils.GetEmpresaLogada(this.Page);

                ProdutoEstoqueInicialVO produtoEstoqueInicial = new ProdutoEstoqueInicialVO();
                // Initial stock is kept per packaging and per company, so the filter combines the
                // packaging id just loaded with the id of the logged-in company read above.
                produtoEstoqueInicial = EntityUtils.GetEntityByCriteria<ProdutoEstoqueInicialVO>(produtoEstoqueInicial,
                    ExpressionList.New(() => produtoEstoqueInicial.EstoqueInicial,
                                       () => produtoEstoqueInicial.DataHora),
                    DetachedCriteria.New(
                        () => produtoEstoqueInicial.ProdutoEmbalagem.Id == produtoEmbalagem.Id,
                        () => produtoEstoqueInicial.Empresa.Id == empresa.Id));

                // When no stock record matches, the label shows a formatted zero instead of being
                // left blank.
                if (produtoEstoqueInicial == null)
                {
                    lblEstoqueInicial.Text = FormaterUtils.FormatDecimal(0);
                }
                else
                {
                    lblEstoqueInicial.Text = FormaterUtils.FormatDecimal(produtoEstoqueInicial.EstoqueInicial);
                }
            }
        }
    }
}
