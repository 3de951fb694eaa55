/*
 * Static factories that pick a grid cell Renderer from product values. Boolean and stock inputs
 * choose an image CSS class or an empty renderer. Stock text is coloured blue when positive and
 * red when negative. EstoqueAtualEstoqueMinimoRenderer builds HTML with an arrow icon against the
 * minimum and maximum, and the EstoqueMinimoRenderer entity overloads only pull those three
 * numbers out of different entity shapes. Grade and Equivalencia emit a clickable icon that calls
 * a named client function.
 */
using System.Drawing;
using PelnoDex.Web.UI.Rendering;
using System;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Web.UI.Entity.Rendering
{
    public static class ProdutoRendering
    {
        #region Private Methods

        /// <summary>
        /// True gives an image renderer with the green-check class. False gives a plain
        /// EmptyRenderer with no image at all.
        /// </summary>
        public static Renderer GreenCheckRenderer(Boolean value)
        {
            if (value)
            {
                return new ImageRenderer() { ImageClass = "css-class-icon-GreenCheck", Renderer = new EmptyRenderer() };
            }
            else
                return new EmptyRenderer();
        }

        /// <summary>
        /// Zero is treated like negative stock: 0 gets the red circle and 0.5 gets the blue one.
        /// </summary>
        public static Renderer EstoqueBulletRenderer(decimal estoqueAtual)
        {
            if (estoqueAtual > 0)
            {
                return new ImageRenderer() { ImageClass = "css-class-icon-BlueCircle", Renderer = new EmptyRenderer() };
            }
            else
                return new ImageRenderer() { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() };
        }
        /// <summary>
        /// False still returns an ImageRenderer, just without an image class, unlike
        /// GreenCheckRenderer, which returns EmptyRenderer.
        /// </summary>
        public static Renderer InativoBulletRenderer(Boolean isInativo)
        {
            if (isInativo)
            {
                return new ImageRenderer() { ImageClass = "css-class-icon-RedCross", Renderer = new EmptyRenderer() };
            }
            else
                return new ImageRenderer() { Renderer = new EmptyRenderer() };
        }

        /// <summary>
        /// Follows the same pattern as InativoBulletRenderer: the camera class when true, a
        /// classless image renderer when false.
        /// </summary>
        public static Renderer ImageBulletRenderer(bool hasImagem)
        {
            if (hasImagem)
            {
                return new ImageRenderer() { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() };
            }
            else
                return new ImageRenderer() { Renderer = new EmptyRenderer() };
        }

        /// <summary>
        /// Each branch formats with DecimalOrIntegerRenderer and differs only in colour. For
        /// example, 5 is blue #3366cc, -2 is red #cc3333, and 0 has no colour set.
        /// </summary>
        public static Renderer EstoqueAtualRenderer(decimal estoqueAtual)
        {
            if (estoqueAtual > 0)
            {
                return new CustomTextRenderer() { TextRenderer = new DecimalOrIntegerRenderer(), Color = ColorTranslator.FromHtml("#3366cc") };
            }
            else if (estoqueAtual < 0)
            {
                return new CustomTextRenderer() { TextRenderer = new DecimalOrIntegerRenderer(), Color = ColorTranslator.FromHtml("#cc3333") };
            }
            else
                return new CustomTextRenderer() { TextRenderer = new DecimalOrIntegerRenderer() };
        }

        /// <summary>
        /// The returned delegate ignores its argument; the output depends only on the three
        /// captured numbers. For example, current 3, minimum 5 and maximum 0 give blue text and a
        /// down arrow.
        /// </summary>
        public static Renderer EstoqueAtualEstoqueMinimoRenderer(decimal estoqueAtual, decimal estoqueMinimo, decimal estoqueMaximo)
        {
            return new DelegateTextRenderer() { Delegate = x => {

                // Uses group separators, at least one integer digit and up to eight decimals with
                // no trailing zeros. With the current culture's separators, 1234.50 becomes
                // 1,234.5 in an English culture.
                string estoqueAtualStr = estoqueAtual.ToString("###,###,###,###,##0.########");
                string cssClassIcon = "style='margin-left: 5px; float: right; width: 17px; height: 17px;'";
                string cssClassText = "style='color: black; float: right; font-weight:normal; padding-top: 2px;'";

                if (estoqueAtual > 0)
                {
                    // Positive stock turns the text blue, negative turns it red, and zero stays
                    // black.
                    cssClassText = cssClassText.Replace("black", "#3366cc");
                }
                if (estoqueAtual < 0)
                {
                    cssClassText = cssClassText.Replace("black", "#cc3333");
                }
                // The down arrow covers empty or negative stock and stock at or below the minimum.
                if (estoqueAtual <= 0 || estoqueAtual <= estoqueMinimo)
                {
                    cssClassIcon = "style='margin-left: 5px; float: right; width: 17px; height: 17px;' class='css-class-icon-Arrow-Down'";
                }
                // A maximum of 0 means no upper limit is checked. This check runs after the
                // down-arrow one and overrides it: with minimum 10, maximum 5 and current 6, both
                // match and the up arrow wins.
                if (estoqueMaximo != 0
                    && estoqueAtual >= estoqueMaximo)
                {
                    cssClassIcon = "style='margin-left: 5px; float: right; width: 17px; height: 17px;' class='css-class-icon-Arrow-Up'";
                }

                // {0} is the formatted stock, {1} the icon div attributes and {2} the text div
                // attributes; both divs float right.
                return string.Format(@"
                        <div>
                            <div {1}>
                            </div>
                            <div {2}>
                                {0}
                            </div>
                        </div>", estoqueAtualStr, cssClassIcon, cssClassText);
            }
            };
        }

        /// <summary>
        /// Icon-only variant: it shows the minimum-stock image under the same condition as the down
        /// arrow above, and otherwise returns EmptyRenderer.
        /// </summary>
        public static Renderer EstoqueMinimoRenderer(decimal estoqueAtual, decimal estoqueMinimo)
        {
            if (estoqueAtual <= 0 || estoqueAtual <= estoqueMinimo)
            {
                return new ImageRenderer() { ImageClass = "css-class-icon-EstoqueMinimo", Renderer = new EmptyRenderer() };
            }
            else
                return new EmptyRenderer();
        }

        /// <summary>
        /// Reads stock from the search result and the limits from its product. A null anywhere
        /// along ProdutoEmbalagem.Produto throws when this is called.
        /// </summary>
        public static Renderer EstoqueMinimoRenderer(Domain.Entities.Operacao.Atendimento.ProdutoPesquisaAtendimentoVC produtoPesquisaAtendimento)
        {
            return EstoqueAtualEstoqueMinimoRenderer(
                    produtoPesquisaAtendimento.EstoqueAtual,
                    produtoPesquisaAtendimento.ProdutoEmbalagem.Produto.EstoqueMinimo,
                    produtoPesquisaAtendimento.ProdutoEmbalagem.Produto.EstoqueMaximo
                );
        }

        /// <summary>
        /// Here both the stock and the limits are reached through ProdutoEstoque.
        /// </summary>
        public static Renderer EstoqueMinimoRenderer(Domain.Entities.Cadastro.Produto.ProdutoCadastroTabelaPadraoVW produtoCadastroTabelaPadrao)
        {
            return EstoqueAtualEstoqueMinimoRenderer(
                produtoCadastroTabelaPadrao.ProdutoEstoque.EstoqueAtual,
                produtoCadastroTabelaPadrao.ProdutoEstoque.ProdutoEmbalagem.Produto.EstoqueMinimo,
                produtoCadastroTabelaPadrao.ProdutoEstoque.ProdutoEmbalagem.Produto.EstoqueMaximo
                );
        }

        /// <summary>
        /// Reads the same values as the search-result overload, but from the query view.
        /// </summary>
        public static Renderer EstoqueMinimoRenderer(Domain.Entities.Cadastro.Produto.ProdutoConsultaVW produtoConsulta)
        {
            return EstoqueAtualEstoqueMinimoRenderer(
                produtoConsulta.EstoqueAtual,
                produtoConsulta.ProdutoEmbalagem.Produto.EstoqueMinimo,
                produtoConsulta.ProdutoEmbalagem.Produto.EstoqueMaximo
                );
        }

        /// <summary>
        /// Reads the values directly from the stock entity.
        /// </summary>
        public static Renderer EstoqueMinimoRenderer(Domain.Entities.Cadastro.Produto.ProdutoEstoqueVO produtoEstoque)
        {
            return EstoqueAtualEstoqueMinimoRenderer(
                produtoEstoque.EstoqueAtual,
                produtoEstoque.ProdutoEmbalagem.Produto.EstoqueMinimo,
                produtoEstoque.ProdutoEmbalagem.Produto.EstoqueMaximo
            );
        }

        /// <summary>
        /// Reads through ProdutoEstoque, like the standard table-view overload.
        /// </summary>
        public static Renderer EstoqueMinimoRenderer(Domain.Entities.Cadastro.Produto.ProdutoCadastroTabelaDoisVW produtoCadastroTabelaDois)
        {
            return EstoqueAtualEstoqueMinimoRenderer(
                produtoCadastroTabelaDois.ProdutoEstoque.EstoqueAtual,
                produtoCadastroTabelaDois.ProdutoEstoque.ProdutoEmbalagem.Produto.EstoqueMinimo,
                produtoCadastroTabelaDois.ProdutoEstoque.ProdutoEmbalagem.Produto.EstoqueMaximo
            );
        }

        /// <summary>
        /// A non-null cell value renders a pointer icon whose onclick calls the function named by
        /// fn with no arguments. A null value renders an empty string.
        /// </summary>
        public static Renderer Grade(double? gradeId, string fn)
        {
            return new DelegateTextRenderer()
            {
                Delegate = x =>
                {

                    if (x != null)
                    {
                        return "<div class='css-class-icon-grade' style='float: left; cursor: pointer;' onclick='" + fn + "();'></div>";
                    }
                    else
                        return "";
                }
            };
        }

        /// <summary>
        /// Same as Grade, except the function named by fn receives origem as a single-quoted string
        /// argument, inside a double-quoted onclick attribute.
        /// </summary>
        public static Renderer Equivalencia(double? produtoEmbalagemId, string fn, string origem)
        {
            return new DelegateTextRenderer()
            {
                Delegate = x =>
                {

                    if (x != null)
                    {
                        return "<div class='css-class-icon-equal' style='float: left; cursor: pointer;' onclick=\"" + fn + "('" + origem + "');\"></div>";
                    }
                    else
                        return "";
                }
            };
        }

        #endregion Private Methods
    }
}
