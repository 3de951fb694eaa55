/*
 * The page edits the price formation of one product packaging for two price tables: the logged
 * company's default table and the table with id 2. On first load it decrypts the packaging key
 * from the query string, reads the packaging and fills the price fields from any stored
 * formations. The calculate button derives the sale price from the purchase price and the markup.
 * Confirming saves both formations in one transaction, writes a history row for each and updates
 * the packaging's purchase price. PrimaryKey is the shared state, and it is rebuilt from the query
 * string on every request.
 */
#region

using System;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;

#endregion

namespace PelnoDex.Web.Cadastros.Produto
{
    public class FrmCad_FormacaoPrecoSimplificadaOperacao : WPGenerica
    {
        #region Controls

        protected global::Ext.Net.Viewport viewPort1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;

        protected global::Ext.Net.Toolbar Toolbar1;
        protected PButton btnConfirmar;
        protected PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        protected global::Ext.Net.CompositeField CompositeField3;
        protected PTextBox txtPrecoCompra;
        protected global::Ext.Net.CompositeField CompositeField34;
        protected PTextBox txtMarkUpPercentual;
        protected global::Ext.Net.CompositeField CompositeField31;
        protected PTextBox txtPrecoVenda;
        protected global::Ext.Net.CompositeField CompositeField33;
        protected PTextBox txtPrecoVendaTabelaDois;
        protected global::Ext.Net.CompositeField CompositeField35;
        protected PFormButton btnCalcularValores;
        protected global::Ext.Net.DisplayField DisplayField6;

        #endregion

        /// <summary>
        /// Decrypted key of the packaging being priced. It is not kept in view state, so it holds a
        /// value during a DirectEvent only because Page_Load sets it again on every request from
        /// the same query string.
        /// </summary>
        protected string PrimaryKey { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base load runs first, so the page setup it does is in place before handlers and
            // fields are touched.
            base.Page_Load(sender, e);

            // Handlers attached in code must be attached again on every request, including
            // postbacks; otherwise the direct click would find no server handler.
            btnCalcularValores.DirectClick += btnCalcularValores_Click;
            // The script string is appended to the client-side click handler, so Voltar closes the
            // parent container in the browser without a server round trip.
            btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
            PrimaryKey = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);

            // The fields are filled only on the first load, so the values a user typed survive
            // later DirectEvents.
            if (!IsPostBack)
            {
                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                // Only Id, the product description, the unit acronym and PrecoCompra are
                // requested. This partial packaging is used just to fill the fields and is not
                // reused when saving.
                produtoEmbalagem = EntityUtils.GetEntityByCriteria(produtoEmbalagem,
                    // Criteria
                    ExpressionList.New(
                        new Expression<Func<object>>[]
                            {
                                () => produtoEmbalagem.Id, () => produtoEmbalagem.Produto.Descricao,
                                () => produtoEmbalagem.ProdutoUnidade.Sigla, () => produtoEmbalagem.PrecoCompra
                            }),
                    DetachedCriteria.NewFromKeys(produtoEmbalagem, PrimaryKey));

                CarregarFormacaoPreco(produtoEmbalagem);
            }
        }

        private void btnCalcularValores_Click(object sender, global::Ext.Net.DirectEventArgs e)
        {
            CalcularValores();
        }

        /// <summary>
        /// Sale price = purchase × (1 + markup / 100). For example, purchase 50 and markup 30 give
        /// 30 / 100 × 50 = 15, so the sale price is 65. Only the default table's sale field is
        /// written; the table two field is left as typed.
        /// </summary>
        private void CalcularValores()
        {
            try
            {
                var markup = txtMarkUpPercentual.GetDecimalValue();
                var precoCompra = txtPrecoCompra.GetDecimalValue();

                var valorMarkup = markup / 100M * precoCompra;

                var precoVendaCalculado = precoCompra + valorMarkup;

                txtPrecoVenda.SetTextValue(precoVendaCalculado);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Checked by btnConfirmar_Click before saving. A false result skips the save, and an
        /// exception is shown as an application error and counted as invalid.
        /// </summary>
        private bool ValidateFormFields()
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Validates the form, saves, then confirms to the user. An exception from the save, which
        /// has already rolled back, is shown in a message box and goes no further.
        /// </summary>
        public void btnConfirmar_Click(object sender, global::Ext.Net.DirectEventArgs args)
        {
            try
            {
                if (!ValidateFormFields())
                    return;

                SaveFormacaoPreco();

                ControlUtils.ShowMessageBox("Formação de preço confirmada.");

                // If the page was opened with a Produto parameter, the window stays open after
                // confirming; otherwise its parent container is closed.
                if (Request.QueryString["Produto"] == null)
                {
                    ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Fills the price fields from the stored formations of both tables. When a formation
        /// exists, the purchase price comes from the default table's formation unless it is zero.
        /// Otherwise it falls back to the packaging's PrecoCompra. For example, a stored 0 with a
        /// packaging price of 12.50 shows 12.50.
        /// </summary>
        private void CarregarFormacaoPreco(ProdutoEmbalagemVO produtoEmbalagem)
        {
            try
            {
                EmpresaVW empresaVW = PageUtils.GetEmpresaVWLogada(Page);
                TabelaPrecoVO tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresaVW);

                FormacaoPrecoVO formacaoPreco = new FormacaoPrecoVO();
                // The lookup matches on both the default table id and the packaging id, so at most
                // the formation for this pair is read.
                formacaoPreco = EntityUtils.GetEntityByCriteria(formacaoPreco,
                    // Criteria
                    ExpressionList.New(new Expression<Func<object>>[] {() => formacaoPreco}),
                    DetachedCriteria.New(new Expression<Func<bool>>[]
                                             {
                                                 () =>
                                                 formacaoPreco.TabelaPreco.Id == tabelaPreco.Id,
                                                 () =>
                                                 formacaoPreco.ProdutoEmbalagem.Id == produtoEmbalagem.Id
                                             }));

                TabelaPrecoVO tabelaPrecoDois = new TabelaPrecoVO();
                tabelaPrecoDois = EntityUtils.GetEntityByCriteria(tabelaPrecoDois,
                    // Criteria
                    ExpressionList.New(new Expression<Func<object>>[] {() => tabelaPrecoDois.Id}),
                    DetachedCriteria.New(new Expression<Func<bool>>[]
                                             {
                                                 () => tabelaPrecoDois.Id == (double?) 2
                                             }));


                // If table 2 does not exist, the method returns before any field is filled, and
                // the window is closed after the message.
                if (tabelaPrecoDois == null)
                {
                    ControlUtils.ShowMessageBox("Segunda Tabela de Preço não configurada.");
                    ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                    return;
                }

                FormacaoPrecoVO formacaoPrecoDois = new FormacaoPrecoVO();
                formacaoPrecoDois = EntityUtils.GetEntityByCriteria(formacaoPrecoDois,
                    // Criteria
                    ExpressionList.New(new Expression<Func<object>>[] {() => formacaoPrecoDois}),
                    DetachedCriteria.New(new Expression<Func<bool>>[]
                                             {
                                                 () =>
                                                 formacaoPrecoDois.TabelaPreco.Id == tabelaPrecoDois.Id,
                                                 () =>
                                                 formacaoPrecoDois.ProdutoEmbalagem.Id == produtoEmbalagem.Id
                                             }));

                // With no default-table formation, the sale price field stays empty and only the
                // purchase price is filled.
                if (formacaoPreco != null)
                {
                    txtPrecoVenda.SetTextValue(formacaoPreco.PrecoVenda);
                    // A stored purchase price of zero counts as not set, so the packaging's price
                    // is shown instead.
                    if (formacaoPreco.PrecoCompra == 0M)
                        txtPrecoCompra.SetTextValue(produtoEmbalagem.PrecoCompra);
                    else
                        txtPrecoCompra.SetTextValue(formacaoPreco.PrecoCompra);
                }
                else
                    txtPrecoCompra.SetTextValue(produtoEmbalagem.PrecoCompra);

                if (formacaoPrecoDois != null)
                    txtPrecoVendaTabelaDois.SetTextValue(formacaoPrecoDois.PrecoVenda);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Saves everything in one transaction on its own entity manager. Every lookup below passes
        /// that manager, so reads and writes share the transaction. Any failure rolls back and
        /// rethrows to btnConfirmar_Click.
        /// </summary>
        private void SaveFormacaoPreco()
        {
            using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof (PelnoDexEntity)))
            {
                try
                {
                    entityManager.BeginTransaction();

                    ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                    // The packaging is read again in full inside the transaction, because the
                    // partial instance from the first load does not survive across requests.
                    produtoEmbalagem = EntityUtils.GetEntityByCriteria(entityManager,
                        produtoEmbalagem,
                        // Criteria
                        ExpressionList.New(new Expression<Func<object>>[]
                                               {
                                                   () =>
                                                   produtoEmbalagem
                                               }),
                        DetachedCriteria.NewFromKeys(
                            produtoEmbalagem, PrimaryKey));

                    EmpresaVW empresaVW = PageUtils.GetEmpresaVWLogada(Page);
                    TabelaPrecoVO tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresaVW);
                    FormacaoPrecoVO formacaoPreco = new FormacaoPrecoVO();
                    formacaoPreco = EntityUtils.GetEntityByCriteria
                        (entityManager,
                         formacaoPreco,
                         ExpressionList.New(
                             new Expression<Func<object>>[]
                                 {
                                     () => formacaoPreco
                                 }),
                         DetachedCriteria.New(
                             new Expression<Func<bool>>[]
                                 {
                                     () =>
                                     formacaoPreco.ProdutoEmbalagem.Id ==
                                     produtoEmbalagem.Id,
                                     () =>
                                     formacaoPreco.TabelaPreco.Id ==
                                     tabelaPreco.Id
                                 }));

                    // Table, packaging and the remaining values are assigned below for a new
                    // record and an existing one alike. Only creating the record is specific to
                    // the missing case.
                    if (formacaoPreco == null)
                    {
                        // referente a primeira tabela de preco
                        formacaoPreco = new FormacaoPrecoVO();
                        formacaoPreco.MakeUnloaded();
                    }

                    // criando a formacao de preco
                    formacaoPreco.TabelaPreco = tabelaPreco;
                    formacaoPreco.ProdutoEmbalagem = produtoEmbalagem;
                    formacaoPreco.UsuarioUltimaAlteracao = PageUtils.GetUsuarioLogado(Page);
                    formacaoPreco.DataUltimaAlteracao = DateTime.Now;
                    formacaoPreco.PrecoCompra = txtPrecoCompra.GetDecimalValue();
                    // This reads the packaging's stored price before the update further down
                    // overwrites it. So with a stored price of 10 and a typed price of 12, this
                    // cost is 10, table two's cost is 12, and the packaging ends at 12.
                    formacaoPreco.PrecoCusto = formacaoPreco.ProdutoEmbalagem.PrecoCompra;
                    // The sale price and markup are saved as typed and are not recalculated.
                    // Editing the markup without pressing calculate can store values that
                    // disagree.
                    formacaoPreco.PrecoVenda = txtPrecoVenda.GetDecimalValue();
                    formacaoPreco.MarkUpPercentual = txtMarkUpPercentual.GetDecimalValue();
                    entityManager.Save(formacaoPreco);

                    // salvando o histórico
                    UsuarioVO loginUser = PageUtils.GetUsuarioLogado(Page);
                    // The history row is built from the formation just saved and stamped with the
                    // time and the logged user. Because it comes after the save, it records the
                    // new values.
                    FormacaoPrecoHistoricoVO historico = new FormacaoPrecoHistoricoVO();
                    historico.ExtendParent(formacaoPreco);
                    historico.DataHora = DateTime.Now;
                    historico.Usuario = loginUser;
                    entityManager.Save(historico);

                    #region Segunda tabela de preço

                    FormacaoPrecoVO formacaoPrecoDois = new FormacaoPrecoVO();

                    // Table two is matched by the fixed id 2, the same id the load uses.
                    // TabelaPreco is also requested, so an existing record keeps its table
                    // reference.
                    formacaoPrecoDois = EntityUtils.GetEntityByCriteria(entityManager,
                        formacaoPrecoDois,
                        ExpressionList.New(new Expression<Func<object>>[]
                                               {
                                                   () =>
                                                   formacaoPrecoDois, () => formacaoPrecoDois.TabelaPreco
                                               }),
                        DetachedCriteria.New(new Expression<Func<bool>>[]
                                                 {
                                                     () =>
                                                     formacaoPrecoDois.ProdutoEmbalagem.Id ==
                                                     produtoEmbalagem.Id,
                                                     () =>
                                                     formacaoPrecoDois.TabelaPreco.Id == (double?) 2
                                                 }));

                    // A new record gets a table reference built from id 2 and marked loaded, not
                    // read from storage.
                    if (formacaoPrecoDois == null)
                    {
                        // referente a segunda tabela de preco
                        formacaoPrecoDois = new FormacaoPrecoVO();
                        var tabelaPrecoDois = new TabelaPrecoVO();
                        tabelaPrecoDois.SetEntityId(2);
                        tabelaPrecoDois.MakeLoaded();
                        formacaoPrecoDois.TabelaPreco = tabelaPrecoDois;
                    }

                    // criando a formacao de preco
                    formacaoPrecoDois.ProdutoEmbalagem = produtoEmbalagem;
                    formacaoPrecoDois.UsuarioUltimaAlteracao = PageUtils.GetUsuarioLogado(Page);
                    formacaoPrecoDois.DataUltimaAlteracao = DateTime.Now;
                    formacaoPrecoDois.PrecoCompra = txtPrecoCompra.GetDecimalValue();
                    formacaoPrecoDois.PrecoCusto = formacaoPrecoDois.PrecoCompra;
                    // This takes table two's sale price field, which CalcularValores never fills,
                    // while the markup is the same one used for the default table.
                    formacaoPrecoDois.PrecoVenda = txtPrecoVendaTabelaDois.GetDecimalValue();
                    formacaoPrecoDois.MarkUpPercentual = txtMarkUpPercentual.GetDecimalValue();
                    entityManager.Save(formacaoPrecoDois);

                    // salvando o histórico
                    historico = new FormacaoPrecoHistoricoVO();
                    historico.ExtendParent(formacaoPrecoDois);
                    historico.DataHora = DateTime.Now;
                    historico.Usuario = loginUser;
                    entityManager.Save(historico);

                    #endregion

                    // This is the same packaging instance assigned to the default formation, now
                    // taking the typed purchase price.
                    produtoEmbalagem = formacaoPreco.ProdutoEmbalagem;
                    produtoEmbalagem.PrecoCompra = formacaoPreco.PrecoCompra;
                    // Only RegraTributaria and PrecoCompra are listed as the properties of this
                    // save.
                    entityManager.Save(produtoEmbalagem,
                                       new Expression<Func<object>>[]
                                           {
                                               () => produtoEmbalagem.RegraTributaria,
                                               () => produtoEmbalagem.PrecoCompra
                                           });

                    // It runs on the same entity manager before commit, so its changes commit or
                    // roll back together with the prices.
                    ProdutoBusiness.AtualizarUnidadeTributavelProdutos(entityManager);

                    entityManager.CommitTransaction();
                }
                catch
                {
                    // The rollback discards both formations, both history rows and the packaging
                    // change before the exception is passed up.
                    entityManager.RollbackTransaction();
                    throw;
                }
            }
        }

        #region Properties

        /// <summary>
        /// Typed access to the master page as WMGenericBase; the cast throws if the page uses a
        /// different master.
        /// </summary>
        public global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get { return ((global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase) (base.Master)); }
        }

        #endregion
    }
}
