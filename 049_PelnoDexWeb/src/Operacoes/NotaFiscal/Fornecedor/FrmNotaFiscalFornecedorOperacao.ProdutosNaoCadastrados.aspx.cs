/*
 * Handles rows of a supplier invoice that are not yet linked to a registered product. A row can be
 * split into two by quantity, or turned into a new packaging of an existing product. The two "open
 * window" handlers copy the selected row's key into hiddenProdutoNaoCadastradoPrimaryKey.
 * btnConfirmarCadastrarNovaEmbalagem_Click reads that key back, so a window must be opened before
 * its confirm handler runs. Registering goes through EfetivarProdutoNaoCadastrado: create the
 * product data, link it to the invoice item, recalculate the invoice totals, then open the
 * product's edit tab.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Ext.Net;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Extension;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Mobile.Web;
using PelnoDex.Business.Operacoes;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Mobile;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorOperacao : WPGenerica
    {

        #region BtnsMenu

        /// <summary>
        /// Splits the selected row into two rows. The selected row keeps the remainder, a new row
        /// gets the entered quantity, and the money fields are shared between them in proportion to
        /// quantity.
        /// </summary>
        private void btnConfirmarDividirProdutoNaoCadastrado_Click(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sel = gridProdutosNaoCadastrados.RowSelecionModel;
                // Zero or several selected rows are rejected, because the split always works on
                // exactly one record.
                if (sel.SelectedRows.Count != 1) throw new Exception("É necessário selecionar apenas uma linha do grid.");
                SelectedRow selectedRow = sel.SelectedRow;
                                
                NotaFiscalFornecedorItemNaoCadastradoVO notaFiscalFornecedorItemNaoCadastrado = new NotaFiscalFornecedorItemNaoCadastradoVO();
                // Loads the full record behind the selected grid row by its key.
                notaFiscalFornecedorItemNaoCadastrado = EntityUtils.GetEntityByCriteria(notaFiscalFornecedorItemNaoCadastrado, ExpressionList
                    .New(() => notaFiscalFornecedorItemNaoCadastrado)
                    , DetachedCriteria.NewFromKeys(notaFiscalFornecedorItemNaoCadastrado, selectedRow.RecordID));

                NotaFiscalFornecedorItemNaoCadastradoVO notaFiscalFornecedorItemNaoCadastradoNovo = new NotaFiscalFornecedorItemNaoCadastradoVO();
                // Loads the same record a second time into a separate variable. This copy is used
                // as the template for the new row inserted below.
                notaFiscalFornecedorItemNaoCadastradoNovo = EntityUtils.GetEntityByCriteria(notaFiscalFornecedorItemNaoCadastradoNovo, ExpressionList
                   .New(() => notaFiscalFornecedorItemNaoCadastradoNovo)
                   , DetachedCriteria.NewFromKeys(notaFiscalFornecedorItemNaoCadastradoNovo, selectedRow.RecordID));

                decimal quantidadeInserida = txtQuantidadeDividirProdutoNaoCadastrado.GetDecimalValue();
                // The quantity must be strictly between zero and the original. With an original of
                // 10, the values 10, 12, 0 and -1 are rejected, so both resulting rows keep a
                // positive quantity. With an original of 0, every input fails, so
                // RecalcularNotaFiscalFornecedorItemNaoCadastrado never divides by zero.
                if (quantidadeInserida >= notaFiscalFornecedorItemNaoCadastrado.Quantidade || quantidadeInserida <= decimal.Zero)
                    throw new Exception("Para dividir este produto é necessário inserir uma quantidade menor que a original e maior que zero.");

                // The update of the existing row and the insert of the new one both run inside
                // this one DoTransaction callback.
                typeof(PelnoDexEntity).DoTransaction((em) =>
                {
                    // The original quantity is captured before the subtraction, because both
                    // recalculations need it as the base of their factor.
                    decimal quantidadeOriginal = notaFiscalFornecedorItemNaoCadastrado.Quantidade;
                    notaFiscalFornecedorItemNaoCadastrado.Quantidade -= quantidadeInserida;
                    // Original 10, entered 4: the remainder is 6 and the factor is 6/10 = 0.6, so
                    // a freight of 20.00 becomes 12.00.
                    RecalcularNotaFiscalFornecedorItemNaoCadastrado(notaFiscalFornecedorItemNaoCadastrado, quantidadeOriginal, notaFiscalFornecedorItemNaoCadastrado.Quantidade);
                    // Saves only the quantity and the fields that the recalculation changes. No
                    // other column of the existing row is written.
                    em.Save(notaFiscalFornecedorItemNaoCadastrado, 
                        () => notaFiscalFornecedorItemNaoCadastrado.Quantidade
                        , () => notaFiscalFornecedorItemNaoCadastrado.DescontoValor
                        , () => notaFiscalFornecedorItemNaoCadastrado.FreteValor
                        , () => notaFiscalFornecedorItemNaoCadastrado.OutrasDespesas
                        , () => notaFiscalFornecedorItemNaoCadastrado.SeguroValor
                        , () => notaFiscalFornecedorItemNaoCadastrado.ValorTotalBruto
                        , () => notaFiscalFornecedorItemNaoCadastrado.ValorTotalLiquido
                        , () => notaFiscalFornecedorItemNaoCadastrado.BaseCalculoIcms
                        , () => notaFiscalFornecedorItemNaoCadastrado.IcmsValor
                        , () => notaFiscalFornecedorItemNaoCadastrado.IcmsDesoneradoValor
                        , () => notaFiscalFornecedorItemNaoCadastrado.PautaValor
                        , () => notaFiscalFornecedorItemNaoCadastrado.BaseCalculoIcmsSt
                        , () => notaFiscalFornecedorItemNaoCadastrado.IcmsStValor
                        , () => notaFiscalFornecedorItemNaoCadastrado.FcpStValor
                        , () => notaFiscalFornecedorItemNaoCadastrado.ValorReducaoIcms
                        , () => notaFiscalFornecedorItemNaoCadastrado.IcmsStCreditoValor
                        , () => notaFiscalFornecedorItemNaoCadastrado.BaseCalculoIpi
                        , () => notaFiscalFornecedorItemNaoCadastrado.IpiValor
                        , () => notaFiscalFornecedorItemNaoCadastrado.BaseCalculoPis
                        , () => notaFiscalFornecedorItemNaoCadastrado.PisValor
                        , () => notaFiscalFornecedorItemNaoCadastrado.BaseCalculoCofins
                        , () => notaFiscalFornecedorItemNaoCadastrado.CofinsValor
                    );

                    // The Id is cleared and MakeUnloaded is called before Insert, so the template
                    // loaded from the selected row is written as a new record.
                    notaFiscalFornecedorItemNaoCadastradoNovo.Id = null;
                    notaFiscalFornecedorItemNaoCadastradoNovo.MakeUnloaded();
                    notaFiscalFornecedorItemNaoCadastradoNovo.Quantidade = quantidadeInserida;
                    // The factor here is 4/10 = 0.4, so the freight becomes 8.00. Together with
                    // the 12.00 kept on the existing row, this adds back up to the original 20.00.
                    RecalcularNotaFiscalFornecedorItemNaoCadastrado(notaFiscalFornecedorItemNaoCadastradoNovo, quantidadeOriginal, quantidadeInserida);
                    em.Insert(notaFiscalFornecedorItemNaoCadastradoNovo);
                });

                // The window is closed and the grid reloaded only after the transaction completes.
                // Any exception skips both and goes to the catch below.
                windowDividirProdutoNaoCadastrado.Hide();
                gridProdutosNaoCadastrados.ReloadSync();
            }
            catch (Exception ex)
            {
                // On any failure, focus returns to the quantity field so the user can correct the
                // value.
                txtQuantidadeDividirProdutoNaoCadastrado.Focus();
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Scales every money and tax field by quantidadeInserida / quantidadeOriginal. The caller
        /// must guarantee a non-zero original. Only the gross and net totals are rounded to 2
        /// decimals, while the other fields keep full decimal precision. For example, a gross total
        /// of 10.00 split 2 of 3 and 1 of 3 gives 6.666… rounded to 6.67, and 3.333… rounded to
        /// 3.33.
        /// </summary>
        private void RecalcularNotaFiscalFornecedorItemNaoCadastrado(NotaFiscalFornecedorItemNaoCadastradoVO notaFiscalFornecedorItemNaoCadastrado, decimal quantidadeOriginal, decimal quantidadeInserida)
        {
            decimal fator = quantidadeInserida / quantidadeOriginal;
            notaFiscalFornecedorItemNaoCadastrado.DescontoValor *= fator;
            notaFiscalFornecedorItemNaoCadastrado.FreteValor *= fator;
            notaFiscalFornecedorItemNaoCadastrado.OutrasDespesas *= fator;
            notaFiscalFornecedorItemNaoCadastrado.SeguroValor *= fator;
            notaFiscalFornecedorItemNaoCadastrado.ValorTotalBruto = (notaFiscalFornecedorItemNaoCadastrado.ValorTotalBruto * fator).RoundD(2);
            notaFiscalFornecedorItemNaoCadastrado.ValorTotalLiquido = (notaFiscalFornecedorItemNaoCadastrado.ValorTotalLiquido * fator).RoundD(2);
            notaFiscalFornecedorItemNaoCadastrado.BaseCalculoIcms *= fator;
            notaFiscalFornecedorItemNaoCadastrado.IcmsValor *= fator;
            notaFiscalFornecedorItemNaoCadastrado.IcmsDesoneradoValor *= fator;
            notaFiscalFornecedorItemNaoCadastrado.PautaValor *= fator;
            notaFiscalFornecedorItemNaoCadastrado.BaseCalculoIcmsSt *= fator;
            notaFiscalFornecedorItemNaoCadastrado.IcmsStValor *= fator;
            notaFiscalFornecedorItemNaoCadastrado.ValorReducaoIcms *= fator;
            notaFiscalFornecedorItemNaoCadastrado.IcmsStCreditoValor *= fator;
            notaFiscalFornecedorItemNaoCadastrado.FcpStValor *= fator;
            notaFiscalFornecedorItemNaoCadastrado.BaseCalculoIpi *= fator;
            notaFiscalFornecedorItemNaoCadastrado.IpiValor *= fator;
            notaFiscalFornecedorItemNaoCadastrado.BaseCalculoPis *= fator;
            notaFiscalFornecedorItemNaoCadastrado.PisValor *= fator;
            notaFiscalFornecedorItemNaoCadastrado.BaseCalculoCofins *= fator;
            notaFiscalFornecedorItemNaoCadastrado.CofinsValor *= fator;
        }

        /// <summary>
        /// Opens the window for registering the selected row as a new packaging of an existing
        /// product. The row key is stored in the hidden field for the confirm handler.
        /// </summary>
        private void btnCadastrarEmbalagemProdutoExistente_Click(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sel = gridProdutosNaoCadastrados.RowSelecionModel;
                if (sel.SelectedRows.Count != 1) throw new Exception("É necessário selecionar apenas uma linha do grid!");

                hiddenProdutoNaoCadastradoPrimaryKey.StatelessValue = sel.SelectedRows.First().RecordID;

                ControlUtils.LimpaTodosOsCamposNoContainer(windowCadastrarEmbalagemProdutoExistente);
                // The packaging quantity defaults to 1 after the container's fields are cleared.
                txtQtdEmbalagemProdutoExistente.SetTextValue(1);
                // The "replace references" checkbox starts from the logged company's preference.
                // The user may change it before confirming.
                chkIsSubstituirReferenciasCadastrar.Checked = PreferenciaEmpresaEFDBusiness.IsSubstituirReferenciaFornecedorImportacao(PageUtils.GetEmpresaLogada(Page));
                windowCadastrarEmbalagemProdutoExistente.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Validates the tax rule, the packaging and the quantity in that order. Each failure
        /// focuses its field and throws, and the message is shown through ShowMessageBox.
        /// </summary>
        private void btnConfirmarCadastrarNovaEmbalagem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                RegraTributariaVO regraTributaria = new RegraTributariaVO();
                regraTributaria = txtRegraTributariaProdutoExistente.GetEntity<RegraTributariaVO>(ExpressionList.New(() => regraTributaria.Id));
                if (regraTributaria == null)
                {
                    txtRegraTributariaProdutoExistente.Focus();
                    throw new Exception("É necessário selecionar uma regra tributaria.");
                }

                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                // Only the packaging Id and its product's Id are loaded. The product reference is
                // what gets passed on in the args.
                produtoEmbalagem = txtProdutoEmbalagemExistente.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagem.Id, () => produtoEmbalagem.Produto.Id));
                if (produtoEmbalagem == null)
                {
                    txtProdutoEmbalagemExistente.Focus();
                    throw new Exception("É necessário selecionar uma embalagem.");
                }

                // A quantity of zero or less is rejected before any record is read or written.
                int quantidadeEmbalagem = txtQtdEmbalagemProdutoExistente.GetIntegerValue();
                if (quantidadeEmbalagem <= 0)
                {
                    txtQtdEmbalagemProdutoExistente.Focus();
                    throw new Exception("A quantidade embalagem deve ser maior que zero.");
                }

                // Reads the row key stored by btnCadastrarEmbalagemProdutoExistente_Click, rather
                // than the current grid selection.
                string primaryKey = hiddenProdutoNaoCadastradoPrimaryKey.StatelessValue.FormatString();
                NotaFiscalFornecedorItemNaoCadastradoVO notaFiscalFornecedorItemNaoCadastrado = new NotaFiscalFornecedorItemNaoCadastradoVO();
                notaFiscalFornecedorItemNaoCadastrado = EntityUtils.GetEntityByCriteria(notaFiscalFornecedorItemNaoCadastrado, ExpressionList
                    .New(() => notaFiscalFornecedorItemNaoCadastrado)
                    , DetachedCriteria.NewFromKeys(notaFiscalFornecedorItemNaoCadastrado, primaryKey));

                // The item's whole quantity is passed. The reference flag comes from the
                // SubstituirReferenciasCadastrar property.
                EfetivarProdutoNaoCadastrado(new CadastrarProdutoNotaFiscalFornecedorArgs()
                {
                    NotaFiscalItemNaoCadastrado = notaFiscalFornecedorItemNaoCadastrado,
                    RegraTributaria = regraTributaria,
                    Produto = produtoEmbalagem.Produto,
                    QtdEmbalagem = quantidadeEmbalagem,
                    Quantidade = notaFiscalFornecedorItemNaoCadastrado.Quantidade,
                    DefinirRefenciaComoPadrao = this.SubstituirReferenciasCadastrar
                });

                windowCadastrarEmbalagemProdutoExistente.Hide();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Runs the registration in an explicit transaction, rolling back and rethrowing on any
        /// exception. The product edit tab is opened only after a successful commit and after the
        /// entity manager is disposed.
        /// </summary>
        private void EfetivarProdutoNaoCadastrado(CadastrarProdutoNotaFiscalFornecedorArgs args)
        {
            NotaFiscalFornecedorItemVO notaFiscalItemFinal = null;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    notaFiscalItemFinal = EfetivarProdutoNaoCadastrado(em, args);
                    em.CommitTransaction();
                }
                catch { em.RollbackTransaction(); throw; }
            }

            // notaFiscalItemFinal is only reached here when the inner call returned without an
            // exception.
            AbrirCadastroProduto(notaFiscalItemFinal.ProdutoEmbalagem.Produto);
        }

        /// <summary>
        /// Three steps share the caller's entity manager, so they commit or roll back together.
        /// First the product data is created from the item, then the item is linked to that
        /// packaging, then the totals of NotaFiscalFornecedor are recalculated.
        /// </summary>
        private NotaFiscalFornecedorItemVO EfetivarProdutoNaoCadastrado(IEntityManager em, CadastrarProdutoNotaFiscalFornecedorArgs args)
        {
            ProdutoEmbalagemVO produtoEmbalagemInserido = NotaFiscalFornecedorBusiness.CadastrarProdutoFromNotaItemNaoCadastrado(em, args);
            NotaFiscalFornecedorItemVO notaFiscalItemFinal = VincularProdutoNaoCadastrado(em, args, produtoEmbalagemInserido);
            CalcularTotais(em, this.NotaFiscalFornecedor);
            return notaFiscalItemFinal;
        }

        /// <summary>
        /// Builds the edit URL for the product register page and opens it in a tab. The class name
        /// and primary key are encrypted into the URL.
        /// </summary>
        private void AbrirCadastroProduto(ProdutoVO produto)
        {
            OperacaoTipoEnum operacaoTipo = OperacaoTipoEnum.Editar;
            string className = produto.GetType().FullName;
            // The "parent." prefix is added to this page's TabId, and the result is passed as the
            // tab panel id for both the URL and SetCadastroOperacao.
            string tabId = "parent." + TabId;
            string primaryKeyValue = produto.PrimaryKey;
            
            // The page id from the product register entry is used as the father page of the edit
            // tab.
            PageVO page = Repository.Paginas["~/Cadastros/Produto/FrmCad_Produto.aspx"];
            string url = UcCadastroConsulta.GetCadastroUrl("~/Cadastros/Produto/FrmCad_ProdutoOperacao.aspx", className.Encrypt(), primaryKeyValue.Encrypt(), operacaoTipo, string.Empty, tabPanelId: tabId, fatherPageId: page.Id.ToInteger());
            UcCadastroConsulta.SetCadastroOperacao(tabId, Page, url, operacaoTipo, primaryKeyValue);
        }

        /// <summary>
        /// Opens the window for linking the selected row to a packaging. As with registering, the
        /// row key is stored in the hidden field first.
        /// </summary>
        private void menuVincularEmbalagem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sel = gridProdutosNaoCadastrados.RowSelecionModel;
                if (sel.SelectedRows.Count != 1) throw new Exception("É necessário selecionar apenas uma linha do grid!");

                hiddenProdutoNaoCadastradoPrimaryKey.StatelessValue = sel.SelectedRows.First().RecordID;

                ControlUtils.LimpaTodosOsCamposNoContainer(windowVincularEmbalagem);
                // The checkbox starts from the company's reference-replacement preference, as in
                // the register window.
                chkIsSubstituirReferenciasVincular.Checked = PreferenciaEmpresaEFDBusiness.IsSubstituirReferenciaFornecedorImportacao(PageUtils.GetEmpresaLogada(Page));
                windowVincularEmbalagem.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion
    }
}
