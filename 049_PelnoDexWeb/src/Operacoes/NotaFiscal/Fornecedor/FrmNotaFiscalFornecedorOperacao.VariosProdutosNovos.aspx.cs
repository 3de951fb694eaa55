/*
 * Handles the supplier-invoice screen's item grids and the creation of new products from invoice
 * items that have no registered product. Selecting a row in the product grid enables or disables
 * the fuel-distribution and grade buttons. The distribution button opens the distribution grid for
 * the selected item, and the edit button opens that item's product registration in edit mode. The
 * "several new products" menu prepares windowVariosProduto according to how many unregistered rows
 * are selected. Its confirm button then either opens the assembled grade window or saves the
 * products inside one database transaction.
 */
using Ext.Net;
using Newtonsoft.Json.Linq;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Sistema;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Grade;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Gui.Enumeradores;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorOperacao : WPGenerica
    {
        /// <summary>
        /// Loads only the two fields the buttons need, the product's fuel flag and the grade column
        /// id, from the item view whose key is the selected row id.
        /// </summary>
        private void gridProdutos_RowSelect(object sender, DirectEventArgs e)
        {
            String idProduto = gridProdutos.GetSelectedId();

            NotaFiscalFornecedorItemVW vw = new NotaFiscalFornecedorItemVW();
            // The fresh vw instance is needed only to build the field expressions and the key
            // criteria, and is then replaced by the loaded entity.
            vw = vw.GetEntityByCriteria<NotaFiscalFornecedorItemVW>(ExpressionList.New(
                () => vw.ProdutoEmbalagem.Produto.IsCombustivel
                , () => vw.ProdutoEmbalagem.GradeColuna.Id)
                , DetachedCriteria.NewFromKeys<NotaFiscalFornecedorItemVW>(vw, idProduto));
            // Fuel distribution stays disabled unless the item's product is marked as fuel.
            btnProdutoDistribuirCombustivel.Disabled = !vw.ProdutoEmbalagem.Produto.IsCombustivel;
            // Grade editing is enabled only when the item's packaging has a grade column.
            btnProdutoGrade.Disabled = vw.ProdutoEmbalagem.GradeColuna == null;
        }

        private void btnProdutoDistribuirCombustivel_Click(object sender, DirectEventArgs e)
        {
            try
            {
                String idProduto = gridProdutos.GetSelectedId();
                // GetSelectedId gives null when no row is selected; the thrown message reaches the
                // user through the message box in the catch.
                if (idProduto == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }
                // The item id goes into the hidden field before the grid reloads and the window
                // opens, so the reload sees the current selection.
                hiddenProdutoItemDistribuicao.SetValueCall(idProduto);
                gridProdutosDistribuicaoCombustivel.Reload();
                windowDistribuicaoCombustivelGrid.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        private void btnProdutoEditarCadastro_Click(object sender, DirectEventArgs e)
        {
            try
            {
                String idProduto = gridProdutos.GetSelectedId();
                if (idProduto == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                // The selected id is an invoice item key, not a product key, so the product id is
                // read through the item's packaging.
                NotaFiscalFornecedorItemVO vo = new NotaFiscalFornecedorItemVO();
                vo = vo.GetEntityByCriteria<NotaFiscalFornecedorItemVO>(ExpressionList.New(() => vo.ProdutoEmbalagem.Produto.Id),
                    DetachedCriteria.NewFromKeys<NotaFiscalFornecedorItemVO>(vo, idProduto));

                ProdutoVO produtoVO = new ProdutoVO();
                OperacaoTipoEnum pOperacao = OperacaoTipoEnum.Editar;
                String pTipoCadastro_Consulta = produtoVO.GetType().FullName;
                String tabIdParent = "parent." + TabId;
                // From here on idProduto holds the product's own primary key, which is what the
                // registration page expects.
                idProduto = vo.ProdutoEmbalagem.Produto.PrimaryKey;
                // The page record is looked up by the product listing path; its numeric Id is
                // passed into the URL below.
                PageVO page = PelnoDex.Core.Repository.Paginas["~/Cadastros/Produto/FrmCad_Produto.aspx"];
                // Builds the URL of the product operation page with the encrypted entity type name
                // and product key, edit mode, an empty string argument and the parent tab id.
                String url = UcCadastroConsulta.GetCadastroUrl("~/Cadastros/Produto/FrmCad_ProdutoOperacao.aspx",
                    pTipoCadastro_Consulta.Encrypt(),
                    idProduto.Encrypt(),
                    pOperacao,
                    "",
                    tabIdParent,
                    page.Id.ToInteger());
                // Opens the built URL as an edit operation attached to the parent tab.
                UcCadastroConsulta.SetCadastroOperacao(tabIdParent, this.Page, url, pOperacao, idProduto);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        private void menuCadastrarVariosProdutosNovos_Click(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel rowSelectionModel = gridProdutosNaoCadastrados.RowSelecionModel;
                // With no selected row, the error is shown and the window is not opened.
                if (rowSelectionModel.SelectedRows.Count == 0)
                {
                    throw new Exception("É necessário selecionar pelo menos uma linha do grid!");
                }

                // Every field in the window is cleared first, so values from an earlier use do not
                // carry over.
                ControlUtils.LimpaTodosOsCamposNoContainer(windowVariosProduto);
                // With several rows there is no single description or grade to edit, so the
                // per-product fields and the open-registration checkbox are hidden.
                if (rowSelectionModel.SelectedRows.Count > 1)
                {
                    txtDescricaoVarios.Hidden = true;
                    chkUtilizarEstaEmbalagemComoBaseVarios.Hidden = true;
                    compositeProdutoEmbalagemGradeBaseVarios.Hidden = true;
                    compositeGradeVarios.Hidden = true;
                    compositeGradeColunaVarios.Hidden = true;
                    compositeGradeLinhaVarios.Hidden = true;
                    chkAbrirCadastroProdutoVarios.Hidden = true;
                }
                else
                {
                    txtDescricaoVarios.Hidden = false;
                    // Grade-related fields are revealed only when the logged company has the
                    // "Confeccoes" module; otherwise they keep their current visibility.
                    if (ModuloBusiness.HasModulo(this.Page.GetEmpresaLogada(), "Confeccoes"))
                    {
                        chkUtilizarEstaEmbalagemComoBaseVarios.Hidden = false;
                        compositeProdutoEmbalagemGradeBaseVarios.Hidden = false;
                        compositeGradeVarios.Hidden = false;
                        compositeGradeColunaVarios.Hidden = false;
                        compositeGradeLinhaVarios.Hidden = false;
                    }
                    chkAbrirCadastroProdutoVarios.Hidden = false;
                    // Only the description of the single selected record is loaded, to prefill the
                    // description field.
                    NotaFiscalFornecedorItemNaoCadastradoVO vo = new NotaFiscalFornecedorItemNaoCadastradoVO();
                    vo = vo.GetEntityByCriteria<NotaFiscalFornecedorItemNaoCadastradoVO>(ExpressionList.New(() => vo.Descricao),
                        DetachedCriteria.NewFromKeys<NotaFiscalFornecedorItemNaoCadastradoVO>(vo, rowSelectionModel.SelectedRecordID));
                    txtDescricaoVarios.SetTextValue(vo.Descricao);
                    txtDescricaoVarios.Focus();
                }
                // The open-registration option starts checked, even when it is hidden for a
                // multi-row selection.
                chkAbrirCadastroProdutoVarios.Checked = true;
                windowVariosProduto.Show();


                // If the company's EFD preferences define a default tax rule, the tax rule field
                // is prefilled with it after the window is shown.
                EmpresaVO empresa = this.Page.GetEmpresaLogada();
                RegraTributariaVO regraTributaria = PreferenciaEmpresaEFDBusiness.GetRegraTributariaPadrao(empresa);
                if (regraTributaria != null)
                {
                    this.txtRegraTributariaVarios.SearchEntity<RegraTributariaVO>(regraTributaria);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void btnConfirmarVariosProdutosNovos_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Quantity and description come from SelectedRow, the single selected record.
                SelectedRow selectedRow = gridProdutosNaoCadastrados.RowSelecionModel.SelectedRow;

                GradeVO grade = new GradeVO();
                // The grade is loaded together with its description, which the grade window title
                // uses.
                grade = txtGradeVarios.GetEntity<GradeVO>(ExpressionList.New(() => grade.Descricao));

                // Column and line only need their keys, because they are tested only for null
                // here.
                GradeColunaVO gradeColunaVO = txtGradeColunaVarios.GetEntityOnlyWithKeys<GradeColunaVO>();
                GradeLinhaVO gradeLinhaVO = txtGradeLinhaVarios.GetEntityOnlyWithKeys<GradeLinhaVO>();
                NotaFiscalFornecedorItemNaoCadastradoVO vo = new NotaFiscalFornecedorItemNaoCadastradoVO();
                vo = vo.GetEntityByCriteria<NotaFiscalFornecedorItemNaoCadastradoVO>(ExpressionList.New(() => vo.Quantidade, () => vo.Descricao),
                    DetachedCriteria.NewFromKeys<NotaFiscalFornecedorItemNaoCadastradoVO>(vo, selectedRow.RecordID));
                // The grade window opens only when the base-packaging option is checked, a grade
                // is chosen, and neither a column nor a line is chosen. For example, a grade with
                // column 5 set skips the grade window and saves at once.
                if (chkUtilizarEstaEmbalagemComoBaseVarios.Checked
                    && grade != null
                    && gradeColunaVO == null
                    && gradeLinhaVO == null)
                {
                    // An empty description becomes null, so the label falls back to the item's own
                    // description.
                    String novaDescricao = (txtDescricaoVarios.Text.IsEmpty() ? null : txtDescricaoVarios.Text);
                    // For example, grade 12 described as "Tamanhos" gives the title "Grade: 12 -
                    // Tamanhos".
                    windowGrade.Title = String.Format("Grade: {0:0} - {1}", grade.Id, grade.Descricao);
                    lblGradeEmbalagem.Text = "Cadastro de Produtos Novos: " + (novaDescricao ?? vo.Descricao);
                    // The format keeps up to four decimals with no trailing zeros: 12.5 shows as
                    // "12.5" and 3 shows as "3".
                    lblGradeQuantidade.Text = String.Format("Quantidade Restante: {0:0.####}", vo.Quantidade);
                    // The item's full quantity is passed to the grade window, and
                    // windowVariosProduto stays open.
                    AbrirGradeMontada(grade, null, vo.Quantidade, true);
                }
                else
                {
                    // The window is hidden only after a successful save; an exception skips the
                    // Hide and shows the error instead.
                    this.ConfirmarVariosProdutosNovos(grade);
                    windowVariosProduto.Hide();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Wraps the overload that takes an entity manager in one transaction; gradeData is null
        /// when no grade data is supplied.
        /// </summary>
        private void ConfirmarVariosProdutosNovos(GradeVO grade, JObject gradeData = null)
        {
            // The using block disposes the manager whether the commit succeeds or fails.
            using (IEntityManager eManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    eManager.BeginTransaction();
                    this.ConfirmarVariosProdutosNovos(eManager, grade, gradeData);
                    eManager.CommitTransaction();
                }
                catch
                {
                    // Rolls back every change made in the transaction, then rethrows so the
                    // calling handler shows the error.
                    eManager.RollbackTransaction();
                    throw;
                }
            }
        }
    }
}
