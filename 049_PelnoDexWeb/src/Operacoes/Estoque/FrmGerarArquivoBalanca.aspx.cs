/*
 * Builds a product file for a price scale from the department-product links whose packaging is not
 * inactive and whose product is active. The file goes either to the company's configured default
 * path or back to the browser as a download. On first load the page fills the layout combo and may
 * pre-check the default-path box from a company preference. On confirm, btnConfirmar_Click loads
 * the data and passes it to GerarArquivoBalanca, which picks one of three static generators by
 * layout and then chooses the output target from the checkbox. Every generator looks up the
 * default price table and the sale price of each item, and fails with a list of the items that
 * have no price.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Balanca;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Enuns;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain;
using PelnoDex.Web.UI.Entity.Utils;

namespace PelnoDex.Web.Operacoes.Estoque
{
    public partial class FrmGerarArquivoBalanca : WPGenerica
    {

        /// <summary>
        /// Typed access to the page's master; the cast throws if the master page is not a
        /// WMGenericBase.
        /// </summary>
        public WMGenericBase Master
        {
            get
            {
                return ((WMGenericBase)this.Page.Master);
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                // Marking the click as an upload sends it as a form post rather than the usual
                // AJAX call. This lets the raw file response written by EnviarArquivoParaDownload
                // reach the browser as a download.
                btnConfirmar.DirectEvents.Click.IsUpload = true;
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // Only on the first request, so postbacks keep the layout and checkbox the user
                // chose.
                if (!this.Page.IsPostBack)
                {
                    EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

                    this.cmbBalancaLayout.FillFromEnum<BalancaLayoutEnum>();

                    var isBalancaUsarCaminhoArquivoPadrao = PreferenciaEmpresaEstoqueBusiness.IsBalancaUsarCaminhoArquivoPadrao(empresa);

                    // When the preference is off, the checkbox keeps its markup default instead of
                    // being forced to unchecked.
                    if (isBalancaUsarCaminhoArquivoPadrao)
                    {
                        this.checkBoxUsarCaminhoPadrao.Checked = isBalancaUsarCaminhoArquivoPadrao;
                    }
                }
            }
            catch (Exception ex)
            {
                // Load errors are shown as an application error instead of breaking the page.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var empresa = PageUtils.GetEmpresaLogada(this.Page);

                // Checks that the default path is writable before any product query, so a bad path
                // fails fast. GerarArquivoBalanca fetches the path again to write the file.
                if (this.checkBoxUsarCaminhoPadrao.Checked)
                {
                    var caminho = PreferenciaEmpresaEstoqueBusiness.GetBalancaCaminhoArquivoPadrao(empresa);
                    BalancaBusiness.VerificarSePodeEscreverArquivoBalanca(caminho);
                }

                var departamentoProduto = new DepartamentoProdutoVO();

                // Related objects loaded with each link: department, packaging and product
                // description. The generators read Departamento.Id and the ProdutoEmbalagem
                // fields.
                var linkedRef = ExpressionList.New(() => departamentoProduto,
                    () => departamentoProduto.Departamento,
                    () => departamentoProduto.ProdutoEmbalagem,
                    () => departamentoProduto.ProdutoEmbalagem.Produto.Descricao);

                // Keeps only active packagings of active products, so inactive items never reach
                // the scale.
                var criteria = DetachedCriteria.New(() => departamentoProduto.ProdutoEmbalagem.IsInativo == false,
                    () => departamentoProduto.ProdutoEmbalagem.Produto.Ativo == true);

                var departmentos = EntityUtils.GetAll(departamentoProduto, linkedRef, criteria);

                var balanca = EnumUtils.FromString<BalancaLayoutEnum>(cmbBalancaLayout.SelectedItem.Value);

                GerarArquivoBalanca(empresa, balanca, departmentos);
            }
            catch (Exception ex)
            {
                // Any failure shows in a message box, including the generators' list of items
                // without a sale price.
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Public and reads checkBoxUsarCaminhoPadrao, so it depends on the page's posted state and
        /// is not a pure helper. The generator runs first, so a missing price aborts before
        /// anything is written or sent.
        /// </summary>
        public void GerarArquivoBalanca(EmpresaVO empresa, BalancaLayoutEnum layout, IList<DepartamentoProdutoVO> deparamentoProdutoList)
        {
            ArquivoBalancaResult arquivoBalancaContent;

            switch (layout)
            {
                case (BalancaLayoutEnum.MGV5):
                    arquivoBalancaContent = GerarArquivoItensMGV5(empresa, deparamentoProdutoList);
                    break;
                case (BalancaLayoutEnum.Filizola):
                    arquivoBalancaContent = GerarArquivoItensFilizola(empresa, deparamentoProdutoList);
                    break;
                case (BalancaLayoutEnum.Prima):
                    arquivoBalancaContent = GerarArquivoItensPrima(empresa, deparamentoProdutoList);
                    break;
                default:
                    // Any layout value without a generator is rejected here, after the data has
                    // already been loaded.
                    throw new Exception("Tipo de balança inválido.");
            }

            if (this.checkBoxUsarCaminhoPadrao.Checked)
            {
                var caminho = PreferenciaEmpresaEstoqueBusiness.GetBalancaCaminhoArquivoPadrao(empresa);

                // Writes the generated content to the configured default path; the user is then
                // told that path in a notification instead of getting a download.
                BalancaBusiness.EscreverArquivoBalanca(arquivoBalancaContent, caminho);

                ControlUtils.ShowNotification("Arquivo gerado com sucesso em: " + caminho);
            }
            else
            {
                EnviarArquivoParaDownload(arquivoBalancaContent);
            }
        }

        /// <summary>
        /// Discards any buffered output and headers so the response body is only the file text. The
        /// content-disposition header names the file after the generator's fixed file name.
        /// Response.End stops further page output from being appended.
        /// </summary>
        private void EnviarArquivoParaDownload(ArquivoBalancaResult arquivoBalancaContent)
        {
            Response.Clear();
            Response.ClearHeaders();
            Response.ClearContent();
            Response.ContentType = "text/plain";
            Response.AddHeader("content-disposition", string.Format("attachment;filename=\"" + arquivoBalancaContent.NomeArquivo + "\""));
            Response.Write(arquivoBalancaContent.Content);
            Response.End();
        }

        #region Geração do Layout MGV5 TXITENS.TXT

        /// <summary>
        /// Writes one fixed-width line per item, ended by CRLF. The fields are department 2, a
        /// literal "01" 2, unit flag 1, code 6, price 6, validity days 3, description 25, a blank
        /// 25, and five recipe lines of 50 each, giving 320 characters per line.
        /// </summary>
        public static ArquivoBalancaResult GerarArquivoItensMGV5(EmpresaVO empresa, IList<DepartamentoProdutoVO> list)
        {
            var sb = new StringBuilder();

            var produtosSemPrecoVenda = new List<string>();

            // busca a tabela de preço padrão para poder buscar o preço de venda na formação de preço
            var tabelaPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);
            if (tabelaPadrao is null)
            {
                throw new Exception("Tabela de preço padrão não configurada.");
            }

            // verifica se existe algum produto sem formação de preço
            foreach (DepartamentoProdutoVO item in list) {
              // One database lookup per item for its price formation on the default table. The
              // variable is replaced by the query result, so null means the item has no price
              // there.
              var formacaoPreco = new FormacaoPrecoVO();
              var linkedRef = ExpressionList.New(() => formacaoPreco.PrecoVenda);

              var criteria = DetachedCriteria.New(() => formacaoPreco.ProdutoEmbalagem.Id == item.ProdutoEmbalagem.Id,
                () => formacaoPreco.TabelaPreco.Id == tabelaPadrao.Id);

              formacaoPreco = EntityUtils.GetEntityByCriteria(formacaoPreco, linkedRef, criteria);

              if (formacaoPreco is null)
              {
                // Collected instead of thrown immediately, so one error can list every packaging
                // id without a price.
                produtosSemPrecoVenda.Add(FormaterUtils.FormatInteger(item.ProdutoEmbalagem.Id));
              }
              else
              {
                sb.Append(string.Format("{0,2:00}", item.Departamento.Id).StrMaxPadLeft(2, ' '));
                sb.Append(string.Format("01").StrMaxPadLeft(2, ' '));
                // One character from IsProdutoPorUnidade converted by ToInteger.
                sb.Append(string.Format("{0,1:0}", item.IsProdutoPorUnidade.ToInteger()).StrMaxPadLeft(1, ' '));
                // Uses the scale code when one is filled in, otherwise the packaging id. For
                // example, an empty code with id 42 becomes "000042".
                sb.Append(string.Format("{0,6:000000}", item.CodigoBalanca.IsEmpty() ? item.ProdutoEmbalagem.Id.ToInteger() : item.CodigoBalanca.ToInteger()).StrMaxPadLeft(6, ' '));
                // The decimal separator is removed to get an implied two-decimal price. For
                // example, 12.5 formats as "0012.50" and becomes "001250". OnlyNumericChars drops
                // the separator whether the culture uses a point or a comma.
                sb.Append(string.Format("{0,6:0000.00}", formacaoPreco.PrecoVenda).OnlyNumericChars().StrMaxPadLeft(6, ' '));
                sb.Append(string.Format("{0,3:000}", item.DiasValidade).StrMaxPadLeft(3, ' '));
                // Non-alphanumeric characters are stripped from the packaging description before
                // it is fitted to 25 columns on the right.
                sb.Append(string.Format("{0}", item.ProdutoEmbalagem.Descricao.OnlyAlphaNumericChars()).StrMaxPadRight(25, ' '));
                sb.Append(string.Format("{0}", "").StrMaxPadRight(25, ' '));
                sb.Append(string.Format("{0}", item.LinhaReceita1).StrMaxPadRight(50, ' '));
                sb.Append(string.Format("{0}", item.LinhaReceita2).StrMaxPadRight(50, ' '));
                sb.Append(string.Format("{0}", item.LinhaReceita3).StrMaxPadRight(50, ' '));
                sb.Append(string.Format("{0}", item.LinhaReceita4).StrMaxPadRight(50, ' '));
                sb.Append(string.Format("{0}", item.LinhaReceita5).StrMaxPadRight(50, ' '));
                sb.Append("\r\n");
              }
            }

            // se tiver algum produto sem preço de venda
            if (produtosSemPrecoVenda.Count > 0)
            {
                // Thrown only after the loop, so the partly built text is discarded and the
                // message carries one bracketed id per line for each item without a price.
                throw new Exception("A formação de preço de todos os produtos deste departamento deve estar lançada.\n\nProdutos:" + produtosSemPrecoVenda.Aggregate("", (current, arg) => current + string.Format("\n[{0}]", arg)));
            }

            // The file name is fixed per layout, and the download uses it unchanged.
            var arquivoBalancaResult = new ArquivoBalancaResult("TXITENS.TXT", sb.ToString());

            return arquivoBalancaResult;
        }
        #endregion

        #region Geração do Layout Filizola CADTXT.TXT
        /// <summary>
        /// Writes one fixed-width line per item, ended by CRLF. The fields are code 6, U or P 1,
        /// description 22, price 7 and validity days 3, giving 39 characters per line.
        /// </summary>
        public static ArquivoBalancaResult GerarArquivoItensFilizola(EmpresaVO empresa, IList<DepartamentoProdutoVO> list)
        {
            var sb = new StringBuilder();

            var produtosSemPrecoVenda = new List<string>();

            // busca a tabela de preço padrão para poder buscar o preço de venda na formação de preço
            var tabelaPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);
            if (tabelaPadrao is null)
            {
                throw new Exception("Tabela de preço padrão não configurada.");
            }

            // verifica se existe algum produto sem formação de preço
            foreach (DepartamentoProdutoVO item in list)
            {
                var formacaoPreco = new FormacaoPrecoVO();
                var linkedRef = ExpressionList.New(() => formacaoPreco.PrecoVenda);

                var criteria = DetachedCriteria.New(() => formacaoPreco.ProdutoEmbalagem.Id == item.ProdutoEmbalagem.Id,
                    () => formacaoPreco.TabelaPreco.Id == tabelaPadrao.Id);

                formacaoPreco = EntityUtils.GetEntityByCriteria(formacaoPreco, linkedRef, criteria);

                if (formacaoPreco is null)
                {
                    produtosSemPrecoVenda.Add(FormaterUtils.FormatInteger(item.ProdutoEmbalagem.Id));
                }
                else
                {
                    // Same choice as in MGV5: the scale code if filled in, else the packaging id,
                    // zero-padded to 6 digits.
                    sb.Append(string.Format("{0:000000}", item.CodigoBalanca.IsEmpty() ? item.ProdutoEmbalagem.Id.ToInteger() : item.CodigoBalanca.ToInteger()).StrMaxPadLeft(6, ' '));
                    // U when the product is sold per unit, P otherwise.
                    sb.Append(string.Format(item.IsProdutoPorUnidade ? "U" : "P").StrMaxPadLeft(1, ' '));
                    sb.Append(string.Format("{0}", item.ProdutoEmbalagem.Descricao.OnlyAlphaNumericChars()).StrMaxPadRight(22, ' '));
                    // Implied two decimals in 7 digits. For example, 12.5 formats as "00012.50"
                    // and becomes "0001250".
                    sb.Append(string.Format("{0:00000.00}", formacaoPreco.PrecoVenda).OnlyNumericChars().StrMaxPadLeft(7, ' '));
                    sb.Append(string.Format("{0:000}", item.DiasValidade).StrMaxPadLeft(3, ' '));
                    sb.Append("\r\n");
                }
            }

            // se tiver algum produto sem preço de venda
            if (produtosSemPrecoVenda.Count > 0)
            {
                // Raised after every item has been checked, so the list covers all items without a
                // price rather than the first one found.
                throw new Exception("A formação de preço de todos os produtos deste departamento deve estar lançada.\n\nProdutos:" + produtosSemPrecoVenda.Aggregate("", (current, arg) => current + string.Format("\n[{0}]", arg)));
            }

            var arquivoBalancaResult = new ArquivoBalancaResult("CADTXT.TXT", sb.ToString());

            return arquivoBalancaResult;
        }

        #endregion

        #region Geração do Layout Toledo Prima PRODUTOS.TXP

        /// <summary>
        /// Writes one line per item with 17 tab-separated fields and no trailing tab, ended by
        /// CRLF. Most fields are fixed literals; the item data fills description, the first recipe
        /// line, code, price, department and validity.
        /// </summary>
        public static ArquivoBalancaResult GerarArquivoItensPrima(EmpresaVO empresa, IList<DepartamentoProdutoVO> list)
        {
            var sb = new StringBuilder();

            var produtosSemPrecoVenda = new List<string>();

            // busca a tabela de preço padrão para poder buscar o preço de venda na formação de preço
            var tabelaPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);
            if (tabelaPadrao is null)
            {
                throw new Exception("Tabela de preço padrão não configurada.");
            }

            // verifica se existe algum produto sem formação de preço
            foreach (DepartamentoProdutoVO item in list)
            {
                var formacaoPreco = new FormacaoPrecoVO();
                var linkedRef = ExpressionList.New(() => formacaoPreco.PrecoVenda);

                var criteria = DetachedCriteria.New(() => formacaoPreco.ProdutoEmbalagem.Id == item.ProdutoEmbalagem.Id,
                    () => formacaoPreco.TabelaPreco.Id == tabelaPadrao.Id);

                formacaoPreco = EntityUtils.GetEntityByCriteria(formacaoPreco, linkedRef, criteria);

                if (formacaoPreco is null)
                {
                    produtosSemPrecoVenda.Add(FormaterUtils.FormatInteger(item.ProdutoEmbalagem.Id));
                }
                else
                {
                    sb.Append(string.Format("{0:}", "0") + "\t");
                    // Unlike the fixed-width layouts, the description is fitted to 36 with padding
                    // on the left.
                    sb.Append(string.Format("{0}", item.ProdutoEmbalagem.Descricao.OnlyAlphaNumericChars()).StrMaxPadLeft(36, ' ') + "\t");
                    // Only the digits of LinhaReceita1 are kept and read as an integer, so this
                    // field carries a number rather than recipe text.
                    sb.Append(string.Format("{0:0}", item.LinhaReceita1.OnlyNumericChars().ToInteger()).StrMax(6) + "\t");
                    sb.Append(string.Format("{0:0}", item.CodigoBalanca.IsEmpty() ? item.ProdutoEmbalagem.Id.ToInteger() : item.CodigoBalanca.ToInteger()).StrMax(6) + "\t");
                    sb.Append(string.Format("{0:0}", "27") + "\t");
                    // No zero padding here. For example, 12.5 formats as "12.50" and becomes
                    // "1250", capped at 8 characters.
                    sb.Append(string.Format("{0:0.00}", formacaoPreco.PrecoVenda).OnlyNumericChars().StrMax(8) + "\t");
                    sb.Append(string.Format("{0:0}", "4") + "\t");
                    sb.Append(string.Format("{0:0}", item.Departamento.Id).StrMax(2) + "\t");
                    sb.Append(string.Format("{0:0}", "0") + "\t");
                    sb.Append(string.Format("{0:0}", item.DiasValidade).StrMax(3) + "\t");
                    sb.Append(string.Format("{0:0}", "0") + "\t");
                    sb.Append(string.Format("{0:0}", "0") + "\t");
                    sb.Append(string.Format("{0:0}", "5") + "\t");
                    sb.Append(string.Format("{0:0}", "0") + "\t");
                    sb.Append(string.Format("{0:0}", "0") + "\t");
                    sb.Append(string.Format("{0:0}", "0") + "\t");
                    // The last field has no trailing tab, so each line has exactly 16 separators.
                    sb.Append(string.Format("{0:0}", "0"));
                    sb.Append("\r\n");
                }
            }

            // se tiver algum produto sem preço de venda
            if (produtosSemPrecoVenda.Count > 0)
            {
                // As in the other layouts, no file is produced while any item lacks a price on the
                // default table.
                throw new Exception("A formação de preço de todos os produtos deste departamento deve estar lançada.\n\nProdutos:" + produtosSemPrecoVenda.Aggregate("", (current, arg) => current + string.Format("\n[{0}]", arg)));
            }

            var arquivoBalancaResult = new ArquivoBalancaResult("PRODUTOS.TXP", sb.ToString());

            return arquivoBalancaResult;
        }
        #endregion
    }
}
