/*
 * Registers products for supplier-invoice items that have no product yet, driven by the rows
 * selected in gridProdutosNaoCadastrados and the shared "Varios" form fields.
 * ConfirmarVariosProdutosNovos loads each selected item and creates its product through
 * EfetivarProdutoNaoCadastrado. When exactly one row is selected and a grade is given, it either
 * splits that item over the gradeData cells or passes the new packaging to
 * ConfigurarGradeEmEmbalagem. ConfigurarGradeEmEmbalagem checks the base packaging, grade, column
 * and line taken from the form, then saves that placement on the packaging. The split menu handler
 * only checks that one row is selected and opens a cleared dialog.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Ext.Net;
using Newtonsoft.Json.Linq;
using PelnoDex.Business.Cadastros.Grade;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorOperacao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Returns the item created for the last processed row, or null when no row is selected.
        /// grade and gradeData only matter when exactly one row is selected; with several rows
        /// every item is created plainly and both are ignored.
        /// </summary>
        private NotaFiscalFornecedorItemVO ConfirmarVariosProdutosNovos(IEntityManager em, PelnoDex.Domain.Entities.Cadastro.Grade.GradeVO grade, JObject gradeData = null)
        {
            // An empty description becomes null rather than an empty string, so args.Descricao is
            // either real text or null.
            var descricao = StringUtils.IsEmpty(txtDescricaoVarios.Text) ? null : txtDescricaoVarios.Text;
            var regraTributaria = txtRegraTributariaVarios.GetEntityOnlyWithKeys<PelnoDex.Domain.Entities.Cadastro.EFD.RegraTributariaVO>();

            // The tax rule is the only classification field that is required; it is checked before
            // anything is loaded or created, so a missing rule leaves no partial products.
            if (regraTributaria == null)
            {
                throw new Exception("É necessário selecionar uma regra tributária para cadastrar o produto.");
            }

            // Brand, group, subgroup, family, line and section are optional and may be null; they
            // are read once and shared by every created product.
            var marca = txtMarcaVarios.GetEntityOnlyWithKeys<ProdutoMarcaVO>();
            var grupo = txtGrupoVarios.GetEntityOnlyWithKeys<ProdutoGrupoVO>();
            var subGrupo = txtSubGrupoVarios.GetEntityOnlyWithKeys<ProdutoSubGrupoVO>();
            var familia = txtFamiliaVarios.GetEntityOnlyWithKeys<ProdutoFamiliaVO>();
            var linha = txtLinhaVarios.GetEntityOnlyWithKeys<ProdutoLinhaVO>();
            var secao = txtSecaoVarios.GetEntityOnlyWithKeys<ProdutoSecaoVO>();

            NotaFiscalFornecedorItemVO nfItem = null;

            UsuarioVO userLogado = PageUtils.GetUsuarioLogado(Page);
            RowSelectionModel gridProdutosNaoCadastradosSelectionModel = gridProdutosNaoCadastrados.RowSelecionModel;

            // Counts the products created across all rows and grade cells. It decides whether the
            // product form opens at the end, and a value of 0 marks the first grade cell.
            int quantidadeFormProdutosNaoCadastradosEncontrados = 0;
            PelnoDex.Domain.Entities.Cadastro.Grade.GradeLinhaVO gradeLinha = null;
            PelnoDex.Domain.Entities.Cadastro.Grade.GradeColunaVO gradeColuna = null;
            foreach (SelectedRow selectedRowNP in gridProdutosNaoCadastradosSelectionModel.SelectedRows)
            {
                var notaFiscalFornecedorItemNaoCadastrado =
                    new NotaFiscalFornecedorItemNaoCadastradoVO();
                // Reloads the selected item by the row's RecordID, also fetching its CFOP id and
                // entry/return flags, so args carries a fully loaded entity rather than grid data.
                notaFiscalFornecedorItemNaoCadastrado =
                    EntityUtils.GetEntityByCriteria(em, notaFiscalFornecedorItemNaoCadastrado,
                        ExpressionList.New(() => notaFiscalFornecedorItemNaoCadastrado,
                        () => notaFiscalFornecedorItemNaoCadastrado.Cfop.Id,
                        () => notaFiscalFornecedorItemNaoCadastrado.Cfop.IsEntrada,
                        () => notaFiscalFornecedorItemNaoCadastrado.Cfop.IsDevolucao),
                        DetachedCriteria.NewFromKeys(notaFiscalFornecedorItemNaoCadastrado, selectedRowNP.RecordID));

                // args is built once per row and passed unchanged to each call, except in the
                // gradeData branch, which overwrites Quantidade for each cell.
                var args = new CadastrarProdutoNotaFiscalFornecedorArgs
                {
                    Descricao = descricao,
                    NotaFiscalItemNaoCadastrado = notaFiscalFornecedorItemNaoCadastrado,
                    RegraTributaria = regraTributaria,
                    Marca = marca,
                    Grupo = grupo,
                    SubGrupo = subGrupo,
                    Familia = familia,
                    Linha = linha,
                    Secao = secao,
                    Modelo = txtModeloVarios.Text,
                    Cor = txtCorVarios.Text,
                    Quantidade = notaFiscalFornecedorItemNaoCadastrado.Quantidade,
                    QuantidadeSelecionadaGrid = gridProdutosNaoCadastradosSelectionModel.SelectedRows.Count
                };

                // Grade handling applies only when a single row is selected;
                // QuantidadeSelecionadaGrid still reports the real selection count to the business
                // layer.
                if (gridProdutosNaoCadastradosSelectionModel.SelectedRows.Count == 1)
                {
                    if (grade != null)
                    {
                        // With a grade, every created packaging is given a freshly generated valid
                        // EAN through this callback, so that grade cells do not share one barcode.
                        args.GetEanCustom = item =>
                        {
                            return EanUtils.GerarNovoEanValido();
                        };

                        if (gradeData != null)
                        {
                            ProdutoEmbalagemVO produtoEmbalagemMatriz = null;
                            // Sums the Quantidade of every cell object in gradeData. For example,
                            // cells of 4 and 6 give 10.
                            var somatorioQuantidadeGrid = gradeData.Children().Sum(x => (decimal)((dynamic)x.First).Quantidade);

                            // The check runs before any product is created. For an item of
                            // quantity 10, cells 4+6 pass, while 4+5 throws and nothing is
                            // registered.
                            if (args.Quantidade != somatorioQuantidadeGrid)
                            {
                                throw new Exception("É necessário distribuir a quantidade integral na grade.");
                            }

                            foreach (var item in gradeData.Children())
                            {
                                dynamic __codigo = item.First;
                                // From here args.Quantidade holds this cell's share instead of the
                                // item total, so each created product receives only its part.
                                args.Quantidade = __codigo.Quantidade;

                                string linhaGrade = (string)__codigo.Linha;
                                string colunaGrade = (string)__codigo.Coluna;

                                // Resolves the cell's row and column names into gradeLinha and
                                // gradeColuna through out parameters; the description and grade
                                // fields set below depend on these being filled.
                                GradeBusiness.GetLinhaColunaByName(em, grade, out gradeLinha,
                                    ref linhaGrade, out gradeColuna, ref colunaGrade);

                                // Each cell creates its own product and packaging from the same
                                // item data.
                                nfItem = EfetivarProdutoNaoCadastrado(em, args);

                                // Writes the new packaging id back into the cell object, so the
                                // gradeData passed in leaves this method carrying the id for each
                                // cell.
                                __codigo.Embalagem = nfItem.ProdutoEmbalagem.Id;

                                var produtoEmbalagem = nfItem.ProdutoEmbalagem;

                                // The first cell's packaging becomes the base for every later
                                // cell, and it also points to itself as its own base.
                                produtoEmbalagemMatriz = produtoEmbalagemMatriz ?? produtoEmbalagem;
                                // Appends the line and column descriptions, e.g. "Shirt" in line
                                // "Blue" and column "M" becomes "Shirt - Blue/M".
                                produtoEmbalagem.Descricao = $"{produtoEmbalagem.Descricao} - {gradeLinha.Descricao}/{gradeColuna.Descricao}";
                                produtoEmbalagem.GradeLinha = gradeLinha;
                                produtoEmbalagem.GradeColuna = gradeColuna;
                                produtoEmbalagem.ProdutoEmbalagemGradeBase = produtoEmbalagemMatriz;
                                produtoEmbalagem.UsuarioGrade = userLogado;
                                produtoEmbalagem.DataGrade = DateTime.Now;

                                // Only the first cell takes the supplier's EAN from the invoice
                                // item, when it has one; the other cells keep the EAN they were
                                // created with.
                                if (quantidadeFormProdutosNaoCadastradosEncontrados == 0
                                    && !StringUtils.IsEmpty(notaFiscalFornecedorItemNaoCadastrado.Ean))
                                {
                                    produtoEmbalagem.Ean = notaFiscalFornecedorItemNaoCadastrado.Ean;
                                }

                                // Only the listed properties are passed to Save, which are the
                                // ones changed in this loop.
                                em.Save(produtoEmbalagem, () => produtoEmbalagem.Descricao,
                                    () => produtoEmbalagem.Ean,
                                    () => produtoEmbalagem.GradeLinha,
                                    () => produtoEmbalagem.GradeColuna,
                                    () => produtoEmbalagem.ProdutoEmbalagemGradeBase,
                                    () => produtoEmbalagem.UsuarioGrade,
                                    () => produtoEmbalagem.DataGrade);

                                quantidadeFormProdutosNaoCadastradosEncontrados++;
                            }
                        }
                        else
                        {
                            // Without cell data the single product is placed in the grade using
                            // the grade, column, line and base packaging chosen on the form.
                            nfItem = EfetivarProdutoNaoCadastrado(em, args);
                            ConfigurarGradeEmEmbalagem(em, nfItem.ProdutoEmbalagem);
                            quantidadeFormProdutosNaoCadastradosEncontrados++;
                        }
                    }
                    else
                    {
                        // Without a grade, or with more than one row selected, each item becomes a
                        // single product with no grade placement.
                        nfItem = EfetivarProdutoNaoCadastrado(em, args);
                        quantidadeFormProdutosNaoCadastradosEncontrados++;
                    }
                }
                else
                {
                    nfItem = EfetivarProdutoNaoCadastrado(em, args);
                    quantidadeFormProdutosNaoCadastradosEncontrados++;
                }
            }

            // The product form opens only when at most one product was created, the checkbox is
            // set and exactly one row was selected. A grade split into two or more cells skips it.
            if (quantidadeFormProdutosNaoCadastradosEncontrados < 2)
            {
                if (chkAbrirCadastroProdutoVarios.Checked)
                {
                    if (gridProdutosNaoCadastradosSelectionModel.SelectedRows.Count == 1)
                    {
                        // Opens the product of the last created item; here that is the only one.
                        AbrirCadastroProduto(nfItem.ProdutoEmbalagem.Produto);
                        return nfItem;
                    }
                }
            }

            return nfItem;
        }

        /// <summary>
        /// Reads the grade, column, line and base packaging from the form and stores them on the
        /// given packaging. Each validation failure throws, so nothing is saved until all checks
        /// pass.
        /// </summary>
        public void ConfigurarGradeEmEmbalagem(IEntityManager em, ProdutoEmbalagemVO produtoEmbalagemASerConfigurada = null)
        {
            try
            {
                var produtoEmbalagemBase = new ProdutoEmbalagemVO();

                // When checked, the packaging being configured is its own base. With the checkbox
                // set and no packaging passed, the base is null and the next check throws.
                if (chkUtilizarEstaEmbalagemComoBaseVarios.Checked)
                {
                    produtoEmbalagemBase = produtoEmbalagemASerConfigurada;
                }
                else
                {
                    // Otherwise the base is loaded from the base-packaging field, with its grade
                    // column, line and base ids, for the checks below.
                    produtoEmbalagemBase = txtProdutoEmbalagemGradeBaseVarios.GetEntity<ProdutoEmbalagemVO>(em,
                        () => produtoEmbalagemBase.Id,
                        () => produtoEmbalagemBase.Descricao,
                        () => produtoEmbalagemBase.GradeColuna.Id,
                        () => produtoEmbalagemBase.GradeLinha.Id,
                        () => produtoEmbalagemBase.ProdutoEmbalagemGradeBase.Id);
                }

                if (produtoEmbalagemBase == null)
                {
                    throw new Exception("É necessário preencher a Embalagem Base.");
                }

                // A base other than the packaging itself must already have a grade column, which
                // means the base has to be configured in the grade before any packaging that
                // points to it.
                if (produtoEmbalagemBase.Id != produtoEmbalagemASerConfigurada?.Id)
                {
                    if (produtoEmbalagemBase.GradeColuna == null)
                    {
                        throw new Exception($"A Embalagem Base [{produtoEmbalagemBase.Id:0} - {produtoEmbalagemBase.Descricao}] precisa ser a primeira a ser configurada na Grade.");
                    }
                }

                // Each missing grade field moves the focus to its control before throwing, so the
                // user lands on the field to fill in.
                var grade = txtGradeVarios.GetEntityOnlyWithKeys<PelnoDex.Domain.Entities.Cadastro.Grade.GradeVO>();
                if (grade == null)
                {
                    txtGradeVarios.Focus();
                    throw new Exception("É necessário selecionar uma grade.");
                }

                var gradeColuna = txtGradeColunaVarios.GetEntityOnlyWithKeys<PelnoDex.Domain.Entities.Cadastro.Grade.GradeColunaVO>();
                if (gradeColuna == null)
                {
                    txtGradeColunaVarios.Focus();
                    throw new Exception("É necessário selecionar uma coluna de grade.");
                }

                var gradeLinha = txtGradeLinhaVarios.GetEntityOnlyWithKeys<PelnoDex.Domain.Entities.Cadastro.Grade.GradeLinhaVO>();
                if (gradeLinha == null)
                {
                    txtGradeLinhaVarios.Focus();
                    throw new Exception("É necessário selecionar uma linha de grade.");
                }

                // Looks for another packaging with the same base, grade, column and line; one base
                // can hold only one packaging per cell.
                var produtoEmbalagemExistenteNestaConfiguracaoDeGrade = new ProdutoEmbalagemVO();
                produtoEmbalagemExistenteNestaConfiguracaoDeGrade =
                                                        EntityUtils.GetEntityByCriteria(em, produtoEmbalagemExistenteNestaConfiguracaoDeGrade,
                                                        ExpressionList.New(() => produtoEmbalagemExistenteNestaConfiguracaoDeGrade.Id,
                                                        () => produtoEmbalagemExistenteNestaConfiguracaoDeGrade.Descricao),
                                                        DetachedCriteria.New(() => produtoEmbalagemExistenteNestaConfiguracaoDeGrade.ProdutoEmbalagemGradeBase.Id == produtoEmbalagemBase.Id,
                                                        () => produtoEmbalagemExistenteNestaConfiguracaoDeGrade.GradeColuna.Grade.Id == grade.Id,
                                                        () => produtoEmbalagemExistenteNestaConfiguracaoDeGrade.GradeColuna.Id == gradeColuna.Id,
                                                        () => produtoEmbalagemExistenteNestaConfiguracaoDeGrade.GradeLinha.Id == gradeLinha.Id));
                if (produtoEmbalagemExistenteNestaConfiguracaoDeGrade != null)
                {
                    throw new Exception($"Já existe uma Embalagem[{produtoEmbalagemExistenteNestaConfiguracaoDeGrade.Id:0} - " +
                                        $"{produtoEmbalagemExistenteNestaConfiguracaoDeGrade.Descricao}] configurada para esta Grade, nesta mesma Coluna, nesta mesma Linha.");
                }

                var userLogado = PageUtils.GetUsuarioLogado(Page);

                // Changes are applied only to a packaging that is passed in and loaded; otherwise
                // the method only validates.
                if (produtoEmbalagemASerConfigurada != null && produtoEmbalagemASerConfigurada.IsLoaded)
                {
                    produtoEmbalagemASerConfigurada.ProdutoEmbalagemGradeBase = produtoEmbalagemBase;
                    produtoEmbalagemASerConfigurada.GradeColuna = gradeColuna;
                    produtoEmbalagemASerConfigurada.GradeLinha = gradeLinha;
                    produtoEmbalagemASerConfigurada.DataGrade = DateTime.Now;
                    produtoEmbalagemASerConfigurada.UsuarioGrade = userLogado;
                    em.Save(produtoEmbalagemASerConfigurada,
                    () => produtoEmbalagemASerConfigurada.ProdutoEmbalagemGradeBase,
                    () => produtoEmbalagemASerConfigurada.GradeColuna,
                    () => produtoEmbalagemASerConfigurada.GradeLinha,
                    () => produtoEmbalagemASerConfigurada.DataGrade,
                    () => produtoEmbalagemASerConfigurada.UsuarioGrade);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Opens the split dialog for the selected item not yet registered as a product. Errors are
        /// shown to the user instead of being rethrown.
        /// </summary>
        private void menuDividirProdutoNaoCadastrado_Click(Object sender, DirectEventArgs e)
        {
            try
            {
                var gridSelect = gridProdutosNaoCadastrados.RowSelecionModel;
                // Splitting works on exactly one item, so zero rows and several rows are both
                // rejected.
                if (!(gridSelect.SelectedRows.Count == 1))
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid.");
                }
                // Clears every field left in the dialog from earlier use before showing it, then
                // focuses the quantity field.
                ControlUtils.LimpaTodosOsCamposNoContainer(windowDividirProdutoNaoCadastrado);
                windowDividirProdutoNaoCadastrado.Show();
                txtQuantidadeDividirProdutoNaoCadastrado.Focus();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
    }
}
