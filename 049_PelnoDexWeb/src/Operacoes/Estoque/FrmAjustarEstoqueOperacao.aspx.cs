/*
 * Adjusts the stock quantity of one product packaging for the logged company. On first load the
 * screen shows the current stock and waits for the correct quantity; on confirm it records the
 * difference as a stock entry or a stock exit. The packaging key arrives encrypted in the query
 * string and is kept in PrimaryKey. GetProdutoEstoque combines that key with the logged company to
 * read the stock view, both when building the screen and again on confirm, so the difference is
 * worked out from stock read at that moment. The movement, its operation record and the stock
 * recalculation run in one transaction, which is rolled back on any failure.
 */
using System;
using System.Collections.Specialized;
using Ext.Net;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Domain.Enums.Estoque;
using Veltatec.Data.Framework.Manager;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Util;

namespace PelnoDex.Web.Operacoes.Estoque
{
    public partial class FrmAjustarEstoqueOperacao : WPGenerica
    {
        /// <summary>
        /// Set from the query string in Page_Load on each request; btnConfirmar_Click relies on it
        /// to find the packaging.
        /// </summary>
        public string PrimaryKey { get; set; }

        /// <summary>
        /// Decrypted id of the button the Back action clicks on the parent screen.
        /// </summary>
        public string ParentButton { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // With a ParentButton, Back hides the parent control and clicks that button;
                // without one, Back destroys the parent control.
                if (this.Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection qs = this.Page.Request.QueryString;
                    PrimaryKey = EncryptUtils.Decrypt(qs["PrimaryKey"]);
                    if (qs["ParentButton"] != null)
                    {
                        ParentButton = EncryptUtils.Decrypt(qs["ParentButton"]);
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl("");
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    }
                    else
                    {
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                    }
                }
                // The screen is built only on the first load; postbacks keep the labels already
                // shown.
                if (!this.Page.IsPostBack)
                {
                    #region[ Montar tela ]

                    string produtoSection = "";
                    string embalagemSection = "";
                    ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                    decimal estoqueAtual = 0;

                    var estoqueProduto = GetProdutoEstoque(PrimaryKey);
                    // No stock row for this packaging in this company: the packaging itself is
                    // read by key and the current stock is shown as zero.
                    if (estoqueProduto == null)
                    {
                        // Only the listed fields are loaded, and the lookup uses the packaging's
                        // keys built from PrimaryKey.
                        produtoEmbalagem = EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>(produtoEmbalagem, ExpressionList.New(() => produtoEmbalagem.Produto.Id,
                            () => produtoEmbalagem.ProdutoUnidade.Id, () => produtoEmbalagem.Produto.Descricao, () => produtoEmbalagem.ProdutoUnidade.Sigla, () => produtoEmbalagem.IsEstoqueFracionado), DetachedCriteria.NewFromKeys<ProdutoEmbalagemVO>(produtoEmbalagem, PrimaryKey));
                        estoqueAtual = 0;

                        produtoSection = string.Format("{0} - {1} ", produtoEmbalagem.Produto.Id, produtoEmbalagem.Produto.Descricao);
                        // For packaging 7, description Arroz and unit KG this gives "7 - Arroz -
                        // KG".
                        embalagemSection = string.Format("{0} - {1} - {2}", produtoEmbalagem.Id, produtoEmbalagem.Produto.Descricao, produtoEmbalagem.ProdutoUnidade.Sigla);

                        // Packagings without fractional stock get an integer-only input.
                        if (!produtoEmbalagem.IsEstoqueFracionado)
                        {
                            SetTipoDeDado();
                        }

                    }
                    else
                    {
                        estoqueAtual = estoqueProduto.EstoqueAtual;
                        produtoSection = string.Format("{0} - {1} ", estoqueProduto.ProdutoEmbalagem.Produto.Id, estoqueProduto.ProdutoEmbalagem.Produto.Descricao);
                        embalagemSection = string.Format("{0} - {1} - {2}", estoqueProduto.ProdutoEmbalagem.Id, estoqueProduto.ProdutoEmbalagem.Produto.Descricao, estoqueProduto.ProdutoEmbalagem.ProdutoUnidade.Sigla);

                        if (!estoqueProduto.ProdutoEmbalagem.IsEstoqueFracionado)
                        {
                            SetTipoDeDado();
                        }
                    }

                    //Seta foco no campo
                    this.txtEstoqueCorreto.Focus();
                    // After the quantity field, focus goes to the confirm button.
                    this.txtEstoqueCorreto.NextComponentFocus = this.btnConfirmar;

                    lblProduto.Text = produtoSection;
                    lblProdutoEmbalagem.Text = embalagemSection;
                    // Shown with four decimals, the same format used in the movement descriptions.
                    lblEstoqueAtual.Text = string.Format("{0}", estoqueAtual.FormatDecimal(decimals: 4));
                    #endregion
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Makes the quantity field integer-only and clears any text already in it.
        /// </summary>
        protected void SetTipoDeDado()
        {
            this.txtEstoqueCorreto.TipoDeDado = Veltatec.Base.Enums.DataType.INTEGER;
            this.txtEstoqueCorreto.Text = "";
        }

        /// <summary>
        /// Sets the key on a blank packaging so its typed Id can be compared, then reads the stock
        /// view row for that packaging and the logged company, loading only the listed fields.
        /// Callers treat a null result as "no stock row".
        /// </summary>
        protected ProdutoEstoqueVW GetProdutoEstoque(string primaryKey)
        {
            //recuperar empresa logada
            EmpresaVW empresa = this.Page.GetEmpresaVWLogada();

            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            ManagedEntityUtils.SetPrimaryKey<ProdutoEmbalagemVO>(produtoEmbalagem, primaryKey);

            ProdutoEstoqueVW produtoEstoque = new ProdutoEstoqueVW();
            produtoEstoque = EntityUtils.GetEntityByCriteria<ProdutoEstoqueVW>(produtoEstoque, ExpressionList.New(() => produtoEstoque.ProdutoEmbalagem.Id, () => produtoEstoque.ProdutoEmbalagem.Produto.Id, () => produtoEstoque.ProdutoEmbalagem.Produto.Descricao, () => produtoEstoque.ProdutoEmbalagem.ProdutoUnidade.Sigla, () => produtoEstoque.EstoqueAtual, () => produtoEstoque.ProdutoEmbalagem.IsEstoqueFracionado),
                DetachedCriteria.New(() => produtoEstoque.ProdutoEmbalagem.Id == produtoEmbalagem.Id, () => produtoEstoque.Empresa.Id == empresa.Id)) as ProdutoEstoqueVW;

            return produtoEstoque;
        }

        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                //Recuperar dados da sessão
                var empresa = this.Page.GetEmpresaVWLogada();
                var usuarioLogado = this.Page.GetUsuarioLogado();
                // Read as a decimal even when the field is integer-only, so the fraction check
                // below still applies.
                decimal estoqueNovo = txtEstoqueCorreto.GetDecimalValue();

                // Stock is read again here rather than taken from the label, so the difference
                // uses the value at confirm time.
                var estoqueProduto = GetProdutoEstoque(PrimaryKey);
                if (estoqueProduto == null)
                {
                    // Unlike the screen build, confirming requires an existing stock row.
                    throw new Exception("Agente/Serviço de estoque não inicializado");
                }

                // Server-side check: 2.5 % 1 is 0.5, so it is rejected for a non-fractional
                // packaging, while 3 % 1 is 0 and passes.
                if (!estoqueProduto.ProdutoEmbalagem.IsEstoqueFracionado && estoqueNovo % 1 != 0)
                {
                    throw new Exception("O produto não permite valores fracionados.");
                }

                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        if (estoqueNovo > estoqueProduto.EstoqueAtual)
                        {
                            // With current stock 10 and new value 14, an entry of 4 is recorded.
                            decimal quantidade = estoqueNovo - estoqueProduto.EstoqueAtual;

                            #region [ Faz Entrada de Estoque ]
                            EntradaEstoqueVO entrada = new EntradaEstoqueVO();
                            entrada.Empresa = empresa;
                            // A new operation is generated for the company and user and saved
                            // before the entry that points to it.
                            entrada.Operacao = OperacaoBusiness.GerarOperacao((EmpresaVO)empresa, usuarioLogado, true);
                            entrada.Operacao.Descricao = string.Format("Entrada de Estoque Produto[{0} - {1}] Quantidade: {2}", estoqueProduto.ProdutoEmbalagem.Id, estoqueProduto.ProdutoEmbalagem.Produto.Descricao, quantidade.FormatDecimal(decimals: 4));
                            entrada.Observacao = string.Format("Entrada de Estoque Produto[{0} - {1}] Quantidade: {2}", estoqueProduto.ProdutoEmbalagem.Id, estoqueProduto.ProdutoEmbalagem.Produto.Descricao, quantidade.FormatDecimal(decimals: 4));
                            entrada.Quantidade = quantidade;
                            entrada.ProdutoEmbalagem = estoqueProduto.ProdutoEmbalagem;
                            entrada.DataHora = DateTime.Now;

                            entityManager.Save(entrada.Operacao);
                            entityManager.Save(entrada);

                            // After both saves, still inside the transaction, the stock
                            // recalculation runs for this packaging, the entry's id, the entry
                            // type and the entry's time.
                            EstoqueBusiness.ExecuteProcedureCalcularEstoque(entityManager, entrada.Empresa, entrada.Id, new[] { entrada.ProdutoEmbalagem.Id }, new[] { TipoOperacaoEstoqueEnum.EntradaEstoque }, null, entrada.DataHora);

                            #endregion
                        }
                        else if (estoqueNovo < estoqueProduto.EstoqueAtual)
                        {
                            // With current stock 10 and new value 6, an exit of 4 is recorded.
                            decimal quantidade = estoqueProduto.EstoqueAtual - estoqueNovo;

                            #region [ Faz Saída de Estoque ]
                            SaidaEstoqueVO saida = new SaidaEstoqueVO();
                            saida.Empresa = empresa;
                            saida.Operacao = OperacaoBusiness.GerarOperacao((EmpresaVO)empresa, usuarioLogado, true);
                            saida.Operacao.Descricao = string.Format("Saída de Estoque Produto[{0} - {1}] Quantidade: {2}", estoqueProduto.ProdutoEmbalagem.Id, estoqueProduto.ProdutoEmbalagem.Produto.Descricao, quantidade.FormatDecimal(decimals: 4));
                            saida.Observacao = string.Format("Saída de Estoque Produto[{0} - {1}] Quantidade: {2}", estoqueProduto.ProdutoEmbalagem.Id, estoqueProduto.ProdutoEmbalagem.Produto.Descricao, quantidade.FormatDecimal(decimals: 4));
                            saida.Quantidade = quantidade;
                            saida.ProdutoEmbalagem = estoqueProduto.ProdutoEmbalagem;
                            saida.DataHora = DateTime.Now;

                            entityManager.Save(saida.Operacao);
                            entityManager.Save(saida);

                            // Same recalculation as for an entry, but with the exit's id and the
                            // SaidaEstoque type.
                            EstoqueBusiness.ExecuteProcedureCalcularEstoque(entityManager, saida.Empresa, saida.Id, new[] { saida.ProdutoEmbalagem.Id }, new[] { TipoOperacaoEstoqueEnum.SaidaEstoque }, null, saida.DataHora);

                            #endregion
                        }
                        else
                        {
                            // An equal value records nothing; the exception rolls back the open
                            // transaction and is shown as a message.
                            throw new Exception("O estoque deste produto já se encontra neste mesmo valor.");
                        }

                        // Commits only after the movement and recalculation succeed, then reports
                        // success and closes the parent control.
                        entityManager.CommitTransaction();
                        ControlUtils.ShowMessageBox("Estoque ajustado com sucesso.");
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                    }
                    catch
                    {
                        // Any failure rolls back and is rethrown, so the outer catch shows it; the
                        // using block then disposes the manager.
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }
        /// <summary>
        /// Typed as WMGenericBase, unlike the search page; the cast throws under a master of
        /// another type.
        /// </summary>
        public WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)base.Master;
            }
        }
    }
}
