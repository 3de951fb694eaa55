/*
 * Handles server-side Ext.Net direct events for a supplier invoice operation page. It opens grid
 * windows for an item's packaging, writes grid positions inside a database transaction, and swaps
 * an item's packaging while rescaling its quantity and unit prices. It also keeps the freight, tax
 * and other-charges percentage and value fields consistent against the total shown in lblTotal.
 * Most handlers rebuild a NotaFiscalFornecedorItemVO for the selected gridProdutos row with
 * EntityUtils.FillEntity, loading only the listed properties. Writes use their own entity manager:
 * commit on success, or roll back and rethrow, and grids reload and windows hide only after the
 * commit.
 */
using Veltatec.Api.Boleto.Client;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Cadastros.Grade;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Grade;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Liberacao.Model;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Data.SqlClient;
using System.Web.UI;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorOperacao : WPGenerica
    {
        #region Events

        /// <summary>
        /// Passes the invoice key held in hiddenNotaPrimaryKey to the sanitation user control so
        /// its grid reloads for this invoice before the window is shown; any failure is reported as
        /// an application error.
        /// </summary>
        private void btnCalreLiaSaneamento_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ucProdutoSaneamentoPorDescricaoCalreLia.SetNotaFiscalFornecedorPrimaryKeyAndReloadGrid(hiddenNotaPrimaryKey.StatelessValue.FormatString());
                windowCalreLiaSaneamento.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// After a packaging search completes in the multi-product form, fills txtGradeVarios with
        /// the grid reached through the packaging's grid column; the null-conditional chain passes
        /// null when the entity, its GradeColuna or its Grade is missing.
        /// </summary>
        private void txtProdutoEmbalagemGradeBaseVarios_AddSearchComplete(IEntity obj)
        {
            var entity = (ProdutoEmbalagemVO)obj;

            txtGradeVarios.SearchEntityWithoutSearch(entity?.GradeColuna?.Grade);
        }

        /// <summary>
        /// Opens the grid window for the selected invoice item; throwing when no row is selected
        /// sends the message to the catch instead of reading an empty selection.
        /// </summary>
        private void btnProdutoGrade_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var selectionModel = gridProdutos.RowSelecionModel;
                if (selectionModel.SelectedRows.Count == 0)
                {
                    throw new Exception("É necessário selecionar pelo menos uma linha do grid.");
                }

                NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();

                // FillEntity loads only the listed properties for the selected record's key, so
                // quantity, packaging id and description, the grid id and description and the base
                // packaging id are what later lines can rely on.
                notaFiscalFornecedorItem = EntityUtils.FillEntity(notaFiscalFornecedorItem, selectionModel.SelectedRecordID,
                                                                  ExpressionList.New(() => notaFiscalFornecedorItem.Quantidade,
                                                                                     () => notaFiscalFornecedorItem.ProdutoEmbalagem.Id,
                                                                                     () => notaFiscalFornecedorItem.ProdutoEmbalagem.Descricao,
                                                                                     () => notaFiscalFornecedorItem.ProdutoEmbalagem.GradeColuna.Grade.Id,
                                                                                     () => notaFiscalFornecedorItem.ProdutoEmbalagem.GradeColuna.Grade.Descricao,
                                                                                     () => notaFiscalFornecedorItem.ProdutoEmbalagem.ProdutoEmbalagemGradeBase.Id));

                // GradeColuna may be null when the packaging has no grid column; grade then stays
                // null and AbrirGradeMontada shows a message instead of the window.
                GradeVO grade = notaFiscalFornecedorItem.ProdutoEmbalagem.GradeColuna?.Grade;

                lblGradeEmbalagem.Text = string.Format("Embalagem: {0} - {1}", notaFiscalFornecedorItem.ProdutoEmbalagem.Id, notaFiscalFornecedorItem.ProdutoEmbalagem.Descricao);
                // The 0.#### format prints up to four decimals and drops trailing zeros, so
                // 12.5000 is shown as 12.5 (separator per current culture).
                lblGradeQuantidade.Text = string.Format("Quantidade Restante: {0:0.####}", notaFiscalFornecedorItem.Quantidade);

                // False is passed as isCadastroNovo, the same name btnConfirmarGrade_Click reads
                // from its extra parameters to choose between the existing-item branch and the
                // new-products branch.
                AbrirGradeMontada(grade, notaFiscalFornecedorItem.ProdutoEmbalagem.ProdutoEmbalagemGradeBase, notaFiscalFornecedorItem.Quantidade, false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Prepares and shows the grid window only when a grid exists; the query and base packaging
        /// id are set on gridGrade before CarregarGradeMontada loads it, and the client-side flag
        /// goes out in the same response.
        /// </summary>
        private void AbrirGradeMontada(GradeVO grade, ProdutoEmbalagemVO produtoEmbalagemGradeBase, decimal quantidade, bool isCadastroNovo)
        {
            if (grade != null)
            {
                gridGrade.Query = SqlQueryGrade;
                gridGrade.ProdutoEmbalagemBaseId = produtoEmbalagemGradeBase?.Id;
                // Emits a JavaScript assignment onto the client grid object; FormatBoolean
                // supplies the literal embedded in that script.
                ControlUtils.Call($"{gridGrade.ClientID}.IsCadastroNovo = {isCadastroNovo.FormatBoolean()};");

                // Inside this branch grade is known to be non-null, so its Id is passed through.
                CarregarGradeMontada(grade?.Id, quantidade);

                windowGrade.Show();
            }
            else
            {
                ControlUtils.ShowMessageBox("Esta Embalagem não possui grade.");
            }
        }

        /// <summary>
        /// Loads the grid rows for the given id, then writes the quantity onto the client grid
        /// object; JsonConvert writes the decimal with invariant formatting, e.g. 12.5m as 12.5, so
        /// the emitted script does not depend on the server culture.
        /// </summary>
        private void CarregarGradeMontada(double? gradeId, decimal quantidade)
        {
            gridGrade.CarregarGradeMontada(gradeId);
            ControlUtils.Call($"{gridGrade.ClientID}.Quantidade = {JsonConvert.SerializeObject(quantidade)};");
        }

        /// <summary>
        /// Receives the positions as a JSON object in the data extra parameter plus the
        /// isCadastroNovo flag and writes them in one transaction; JObject.Parse throws on
        /// malformed JSON or a non-object, which reaches the outer catch before any transaction
        /// opens.
        /// </summary>
        private void btnConfirmarGrade_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var selectionModel = gridProdutos.RowSelecionModel;
                string posicoesJson = e.ExtraParams["data"];
                var posicoes = JObject.Parse(posicoesJson);
                bool isCadastroNovo = e.ExtraParams["isCadastroNovo"].ToBoolean();

                using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = null;

                        if (isCadastroNovo)
                        {
                            // For new products the grid comes from txtGradeVarios, and
                            // ConfirmarVariosProdutosNovos receives the same entity manager so its
                            // writes share this transaction.
                            var gradeVO = txtGradeVarios.GetEntityOnlyWithKeys<GradeVO>();
                            notaFiscalFornecedorItem = ConfirmarVariosProdutosNovos(entityManager, gradeVO, posicoes);
                        }
                        else
                        {
                            // For an existing item the positions are posted against the selected
                            // row's record id as the item key.
                            GradeBusiness.LancarItensNotaFiscalFornecedor(entityManager, notaFiscalFornecedorItem?.PrimaryKey ?? selectionModel.SelectedRecordID, posicoes);
                        }

                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        // Rolling back and rethrowing discards partial writes and lets the outer
                        // catch report the error, which also skips the grid reloads and window
                        // hides below.
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }

                // Both grids reload only after a successful commit, and both windows are hidden
                // whichever branch ran.
                gridProdutos.Reload();
                gridProdutosNaoCadastrados.Reload();

                windowGrade.Hide();
                windowVariosProduto.Hide();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Opens windowAlterarEmbalagem with the selected item's current packaging shown in the
        /// search field; an empty selection throws and is shown in a message box.
        /// </summary>
        public void menuAlterarEmbalagem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var selectionModel = gridProdutos.RowSelecionModel;
                if (selectionModel.SelectedRows.Count == 0)
                {
                    throw new Exception("É necessário selecionar pelo menos uma linha do grid.");
                }

                ControlUtils.LimpaTodosOsCamposNoContainer(windowAlterarEmbalagem);

                var notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
                // Only packaging id, description and unit abbreviation are loaded, which is what
                // the search field needs to display the current packaging.
                notaFiscalFornecedorItem = EntityUtils.FillEntity(notaFiscalFornecedorItem, selectionModel.SelectedRecordID,
                    ExpressionList.New(() => notaFiscalFornecedorItem.ProdutoEmbalagem.Id,
                                       () => notaFiscalFornecedorItem.ProdutoEmbalagem.Descricao,
                                       () => notaFiscalFornecedorItem.ProdutoEmbalagem.ProdutoUnidade.Sigla));

                // Preenchendo o campo Embalagem
                txtProdutoEmbalagemAlterar.SearchEntity(notaFiscalFornecedorItem.ProdutoEmbalagem);

                windowAlterarEmbalagem.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Replaces the packaging of the selected item and rescales quantity and unit prices so the
        /// line still describes the same goods and the same total.
        /// </summary>
        private void btnConfirmarAlterarEmbalagem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var selectionModel = gridProdutos.RowSelecionModel;
                if (selectionModel.SelectedRows.Count == 0)
                {
                    throw new Exception("É necessário selecionar pelo menos uma linha do grid.");
                }

                var notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
                // Loads the current quantity, gross and net unit price and the old packaging's
                // QtdeEmbalagem, all needed by the rescaling before ProdutoEmbalagem is
                // overwritten.
                notaFiscalFornecedorItem = EntityUtils.FillEntity(notaFiscalFornecedorItem, selectionModel.SelectedRecordID,
                                                                  ExpressionList.New(() => notaFiscalFornecedorItem.Quantidade,
                                                                                     () => notaFiscalFornecedorItem.ValorUnitarioBruto,
                                                                                     () => notaFiscalFornecedorItem.ValorUnitarioLiquido,
                                                                                     () => notaFiscalFornecedorItem.ProdutoEmbalagem.Id,
                                                                                     () => notaFiscalFornecedorItem.ProdutoEmbalagem.Descricao,
                                                                                     () => notaFiscalFornecedorItem.ProdutoEmbalagem.QtdeEmbalagem));

                // Preenchendo o campo Embalagem
                var produtoEmbalagem = new ProdutoEmbalagemVO();
                // Reads the chosen packaging with every field copied into the item, including the
                // product's NCM id and QtdeEmbalagem; a null result means no packaging was chosen.
                produtoEmbalagem = txtProdutoEmbalagemAlterar.GetEntity<ProdutoEmbalagemVO>(
                    ExpressionList.New(
                        () => produtoEmbalagem.Id,
                        () => produtoEmbalagem.Descricao,
                        () => produtoEmbalagem.Ean,
                        () => produtoEmbalagem.ProdutoUnidade.Sigla,
                        () => produtoEmbalagem.Produto.NCM.Id,
                        () => produtoEmbalagem.QtdeEmbalagem));

                if (produtoEmbalagem == null)
                {
                    txtProdutoEmbalagemAlterar.Focus();
                    throw new Exception("É necessário selecionar uma embalagem.");
                }

                using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        entityManager.BeginTransaction();
                        notaFiscalFornecedorItem.Descricao = produtoEmbalagem.Descricao;
                        notaFiscalFornecedorItem.Unidade = produtoEmbalagem.ProdutoUnidade.Sigla;
                        notaFiscalFornecedorItem.Ean = produtoEmbalagem.Ean;
                        notaFiscalFornecedorItem.Ncm = produtoEmbalagem.Produto.NCM.Id;

                        // Calcular a nova quantidade como proporção da quantidade anterior
                        var qtdeAntiga = notaFiscalFornecedorItem.ProdutoEmbalagem.QtdeEmbalagem;
                        // Quantity scales by old over new package size so total units stay the
                        // same: 10 packs of 6 moved to packs of 12 gives 10 * 6 / 12 = 5.
                        notaFiscalFornecedorItem.Quantidade = notaFiscalFornecedorItem.Quantidade * qtdeAntiga / produtoEmbalagem.QtdeEmbalagem;
                        // Unit prices scale by the inverse ratio so quantity times price is
                        // unchanged: 3.00 per pack of 6 becomes 3.00 * (12 / 6) = 6.00 per pack of
                        // 12, and 5 * 6.00 equals 10 * 3.00.
                        notaFiscalFornecedorItem.ValorUnitarioBruto = notaFiscalFornecedorItem.ValorUnitarioBruto * (produtoEmbalagem.QtdeEmbalagem / qtdeAntiga);
                        notaFiscalFornecedorItem.ValorUnitarioLiquido = notaFiscalFornecedorItem.ValorUnitarioLiquido * (produtoEmbalagem.QtdeEmbalagem / qtdeAntiga);
                        // ProdutoEmbalagem is replaced only after the old package size was
                        // captured in qtdeAntiga and used, so the ratios above still refer to the
                        // old packaging.
                        notaFiscalFornecedorItem.ProdutoEmbalagem = produtoEmbalagem;

                        // Only the listed properties are passed to Save, covering every field
                        // changed in this block.
                        entityManager.Save(notaFiscalFornecedorItem, () => notaFiscalFornecedorItem.Descricao,
                                                                     () => notaFiscalFornecedorItem.Unidade,
                                                                     () => notaFiscalFornecedorItem.Ean,
                                                                     () => notaFiscalFornecedorItem.Ncm,
                                                                     () => notaFiscalFornecedorItem.Quantidade,
                                                                     () => notaFiscalFornecedorItem.ValorUnitarioBruto,
                                                                     () => notaFiscalFornecedorItem.ValorUnitarioLiquido,
                                                                     () => notaFiscalFornecedorItem.ProdutoEmbalagem);

                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        throw;
                    }

                }

                gridProdutos.Reload();

                windowAlterarEmbalagem.Hide();
            }
            catch (Exception ex)
            {
                // This handler shows only the exception message in a message box, while the grid
                // handlers above use ShowApplicationError.
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Opens the product registration operation page in include mode with a new empty
        /// ProdutoVO; the page id passed along is read from the Core.Repository.Paginas entry keyed
        /// by the product listing page path.
        /// </summary>
        private void menuAtalhoIncluirNovoProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var entity = new ProdutoVO();
                var tabid = "parent." + TabId;
                var pom = Core.Repository.Paginas["~/Cadastros/Produto/FrmCad_Produto.aspx"];

                UcCadastroConsulta.ShowCadastroOperacao(tabid,
                    Page, entity, "", "~/Cadastros/Produto/FrmCad_ProdutoOperacao.aspx",
                                                    OperacaoTipoEnum.Incluir, pom.Id.ToInteger());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Turns the freight percentage into a value against the total in lblTotal, capped at that
        /// total: 10 percent of 250.00 gives 25.00, while 150 percent gives 375.00, capped to
        /// 250.00. A zero percentage writes zero.
        /// </summary>
        private void txtFreteFaturamentoPercentual_Blur(object sender, DirectEventArgs e)
        {
            bool fireTotalLiquido = false;

            // fireTotalLiquido becomes true only when the element focused at blur time has the
            // client id of txtOutrosFaturamentoValor; it is passed as the second argument of
            // SetTextValue.
            string controlId = e.ExtraParams["documentActiveElement"];
            if (controlId == txtOutrosFaturamentoValor.ClientID)
            {
                fireTotalLiquido = true;
            }
            // The label text is parsed with the Brazilian format, so 1.234,56 reads as 1234.56.
            decimal valorTotal = ((Label)lblTotal).Text.ToDecimalPTBR();

            decimal valorPercentual = txtFreteFaturamentoPercentual.GetDecimalValue();

            if (valorPercentual != 0)
            {
                decimal valorFrete = (valorPercentual / 100) * valorTotal;
                if (valorFrete > valorTotal)
                {
                    valorFrete = valorTotal;
                }
                this.txtFreteFaturamentoValor.SetTextValue(valorFrete, fireTotalLiquido);
            }
            else
            {
                this.txtFreteFaturamentoValor.SetTextValue(0, fireTotalLiquido);
            }
        }

        /// <summary>
        /// Inverse of the percentage handler: 25.00 freight on a 250.00 total gives 25 * 100 / 250
        /// = 10 percent. The result is not capped, so a value above the total yields more than 100.
        /// </summary>
        private void txtFreteFaturamentoValor_Blur(object sender, DirectEventArgs e)
        {
            decimal valorTotal = ((Label)lblTotal).Text.ToDecimalPTBR();
            decimal valorFrete = txtFreteFaturamentoValor.GetDecimalValue();

            if (valorFrete != 0 && valorTotal != 0)
            {
                decimal valorPercentualFrete = ((valorFrete * 100) / valorTotal);
                this.txtFreteFaturamentoPercentual.SetTextValue(valorPercentualFrete);
            }
            else
            {
                // A zero value or a zero total resets the percentage to zero without dividing.
                this.txtFreteFaturamentoPercentual.SetTextValue(0);
            }
        }

        /// <summary>
        /// Same percentage-to-value conversion as freight, applied to taxes, with the same cap at
        /// the total and the same focus check deciding fireTotalLiquido.
        /// </summary>
        private void txtImpostosFaturamentoPercentual_Blur(object sender, DirectEventArgs e)
        {
            bool fireTotalLiquido = false;

            string controlId = e.ExtraParams["documentActiveElement"];
            if (controlId == txtOutrosFaturamentoValor.ClientID)
            {
                fireTotalLiquido = true;
            }
            decimal valorTotal = ((Label)lblTotal).Text.ToDecimalPTBR();

            decimal valorPercentual = txtImpostosFaturamentoPercentual.GetDecimalValue();

            if (valorPercentual != 0)
            {
                decimal valorImposto = (valorPercentual / 100) * valorTotal;
                if (valorImposto > valorTotal)
                {
                    valorImposto = valorTotal;
                }
                this.txtImpostosFaturamentoValor.SetTextValue(valorImposto, fireTotalLiquido);
            }
            else
            {
                this.txtImpostosFaturamentoValor.SetTextValue(0, fireTotalLiquido);
            }
        }

        /// <summary>
        /// Tax value back to percentage; both zero checks guard the division, e.g. 50.00 on a
        /// 200.00 total gives 25.
        /// </summary>
        private void txtImpostosFaturamentoValor_Blur(object sender, DirectEventArgs e)
        {
            decimal valorTotal = ((Label)lblTotal).Text.ToDecimalPTBR();
            decimal valorImposto = txtImpostosFaturamentoValor.GetDecimalValue();

            if (valorImposto != 0 && valorTotal != 0)
            {
                decimal valorPercentualImposto = ((valorImposto * 100) / valorTotal);
                this.txtImpostosFaturamentoPercentual.SetTextValue(valorPercentualImposto);
            }
            else
            {
                this.txtImpostosFaturamentoPercentual.SetTextValue(0);
            }
        }

        /// <summary>
        /// Other-charges percentage to value, capped at the total; here the focus check compares
        /// against this field's own value control.
        /// </summary>
        private void txtOutrosFaturamentoPercentual_Blur(object sender, DirectEventArgs e)
        {
            bool fireTotalLiquido = false;

            string controlId = e.ExtraParams["documentActiveElement"];
            if (controlId == txtOutrosFaturamentoValor.ClientID)
            {
                fireTotalLiquido = true;
            }
            decimal valorTotal = ((Label)lblTotal).Text.ToDecimalPTBR();
            decimal valorPercentual = txtOutrosFaturamentoPercentual.GetDecimalValue();

            if (valorPercentual != 0)
            {
                decimal valorOutros = (valorPercentual / 100) * valorTotal;
                if (valorOutros > valorTotal)
                {
                    valorOutros = valorTotal;
                }
                this.txtOutrosFaturamentoValor.SetTextValue(valorOutros, fireTotalLiquido);
            }
            else
            {
                this.txtOutrosFaturamentoValor.SetTextValue(0, fireTotalLiquido);
            }
        }

        /// <summary>
        /// Other-charges value back to percentage, e.g. 5.00 on a 200.00 total gives 2.5.
        /// </summary>
        private void txtOutrosFaturamentoValor_Blur(object sender, DirectEventArgs e)
        {
            decimal valorTotal = ((Label)lblTotal).Text.ToDecimalPTBR();
            decimal valorOutros = txtOutrosFaturamentoValor.GetDecimalValue();

            if (valorOutros != 0 && valorTotal != 0)
            {
                decimal valorPercentualOutros = ((valorOutros * 100) / valorTotal);
                this.txtOutrosFaturamentoPercentual.SetTextValue(valorPercentualOutros);
            }
            else
            {
                this.txtOutrosFaturamentoPercentual.SetTextValue(0);
            }
        }

        /// <summary>
        /// When an existing packaging is found, loads the tax rule of its product's taxable unit
        /// into txtRegraTributariaProdutoExistente; a failed cast or a null Produto surfaces as a
        /// message box.
        /// </summary>
        private void txtProdutoEmbalagemExistente_SearchComplete(IEntity entity)
        {
            try
            {
                var produtoEmbalagemVO = (ProdutoEmbalagemVO)entity;
                txtRegraTributariaProdutoExistente.SearchEntity(produtoEmbalagemVO.Produto.RegraTributariaUnidadeTributavel);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        private void btnImprimirProdutosNaoCadastrados_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The event arguments are handed to the grid's print method; any failure is shown
                // in a message box.
                gridProdutosNaoCadastrados.ImprimirRegistros(e);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Shows the selected product in windowProduto for viewing: it is filled first, then
        /// WindowProdutosBlock(true) locks the inputs.
        /// </summary>
        private void menuDetalharProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                FillWindowProduto();
                WindowProdutosBlock(true);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Hides the window, unlocks the inputs and then resets its fields through ControlUtils, so
        /// the next opening starts editable.
        /// </summary>
        private void btnVoltarProduto_Click(object sender, DirectEventArgs e)
        {
            windowProduto.Hide();
            WindowProdutosBlock(false);
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
        }

        /// <summary>
        /// True hides Confirmar and Cancelar, shows Voltar and disables each listed input; false
        /// reverses all of it. A field added to windowProduto stays editable in view mode unless it
        /// is added here.
        /// </summary>
        private void WindowProdutosBlock(bool value)
        {
            btnConfirmarProduto.Hidden = value;
            btnCancelarProduto.Hidden = value;
            btnVoltarProduto.Hidden = !value;

            txtProdutoEmbalagem.Disabled = value;
            txtProdutoDataVencimento.Disabled = value;
            txtProdutoCfop.Disabled = value;

            txtProdutoQuantidade.Disabled = value;
            txtProdutoPrecoUnitarioBruto.Disabled = value;
            txtProdutoDescontoValor.Disabled = value;
            txtProdutoFreteValor.Disabled = value;
            txtProdutoOutrasDespesasValor.Disabled = value;
            txtProdutoPrecoTotalLiquido.Disabled = value;

            txtProdutoDescontoPercentual.Disabled = value;
            txtProdutoCstIcms.Disabled = value;
            txtProdutoIcmsPercentual.Disabled = value;
            txtProdutoReducaoIcmsPercentual.Disabled = value;
            txtProdutoBaseCalculoIcms.Disabled = value;
            txtProdutoIcmsValor.Disabled = value;
            txtProdutoIcmsDesoneradoValor.Disabled = value;

            cmbModalidadeSt.Disabled = value;
            txtProdutoMvaPercentual.Disabled = value;
            txtProdutoPautaValor.Disabled = value;
            txtProdutoIcmsStPercentual.Disabled = value;
            txtProdutoReducaoIcmsPercentual.Disabled = value;
            txtProdutoBaseCalculoIcmsSt.Disabled = value;
            txtProdutoIcmsStValor.Disabled = value;
            txtProdutoFcpStValor.Disabled = value;

            txtProdutoCstIpi.Disabled = value;
            txtProdutoIpiPercentual.Disabled = value;
            txtProdutoBaseCalculoIpi.Disabled = value;
            txtProdutoIpiValor.Disabled = value;

            txtProdutoCstPis.Disabled = value;
            txtProdutoPisPercentual.Disabled = value;
            txtProdutoBaseCalculoPis.Disabled = value;
            txtProdutoPisValor.Disabled = value;

            txtProdutoCstCofins.Disabled = value;
            txtProdutoCofinsPercentual.Disabled = value;
            txtProdutoBaseCalculoCofins.Disabled = value;
            // Two controls are toggled on this line: the COFINS value and the ICMS ST credit
            // percentage.
            txtProdutoCofinsValor.Disabled = value; txtProdutoIcmsStCreditoPercentual.Disabled = value;

            cmbEmbalagens.Disabled = value;
            txtProdutoFretePercentual.Disabled = value;
            txtProdutoOutrasDespesasPercentual.Disabled = value;
            txtProdutoReducaoIcmsStPercentual.Disabled = value;
        }
        #endregion
    }
}
