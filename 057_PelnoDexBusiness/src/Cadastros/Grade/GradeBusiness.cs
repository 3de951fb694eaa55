/*
 * Records grade definitions and splits one supplier invoice item into several items, one per grade
 * entry, and also checks and resolves a grade's columns and rows. Methods without an
 * IEntityManager open their own and commit on success, or roll back and rethrow on any exception;
 * the check goes through DoTransaction instead. The overloads that take an IEntityManager work
 * inside whatever transaction the caller holds. The split reads the item twice and checks the JSON
 * quantities against it. It then saves a new item per entry with its amounts proportioned and
 * deletes the original at the end.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Extension;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Newtonsoft.Json.Linq;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Grade;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.UI;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.Business.Cadastros.Grade
{
    public static class GradeBusiness
    {
        /// <summary>
        /// Runs the IEntityManager overload in its own transaction; any exception rolls it back and
        /// is rethrown unchanged, so no grade stays saved.
        /// </summary>
        public static GradeVO LancarGrade(GradeArgs args)
        {
            GradeVO retorno;
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    retorno = LancarGrade(em, args);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
            return retorno;
        }

        /// <summary>
        /// Builds a new grade from the args, copying ColunaNome into Coluna and LinhaNome into
        /// Linha. It saves the grade with the caller's entity manager without committing and
        /// returns the saved object.
        /// </summary>
        public static GradeVO LancarGrade(IEntityManager em, GradeArgs args)
        {
            GradeVO retorno = new GradeVO();
            retorno.Descricao = args.Descricao;
            retorno.Coluna = args.ColunaNome;
            retorno.Linha = args.LinhaNome;

            em.Save(retorno);

            return retorno;
        }
        /// <summary>
        /// Same commit-or-roll-back wrapper as LancarGrade, so a quantity mismatch thrown by the
        /// overload leaves the invoice item as it was.
        /// </summary>
        public static void LancarItensNotaFiscalFornecedor(String nfItemPrimaryKey, JObject gradeData)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    LancarItensNotaFiscalFornecedor(em, nfItemPrimaryKey, gradeData);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// For an item of quantity 10 with entries of 4 and 6, two new items of 4 and 6 are saved
        /// and the original row is deleted. An empty gradeData sums to 0, so it passes only for an
        /// item of quantity 0; then nothing is saved and the item is still deleted.
        /// </summary>
        public static void LancarItensNotaFiscalFornecedor(IEntityManager em, String nfItemPrimaryKey, JObject gradeData)
        {
            var expression = ExpressionList.FromArray(NotaFiscalFornecedorBusiness.NotaFiscalFornecedorItemExpression);
            NotaFiscalFornecedorItemVO queryFilter = new NotaFiscalFornecedorItemVO();

            NotaFiscalFornecedorItemVO NotaFiscalFornecedorItem = EntityUtils.GetEntityByCriteria(em, queryFilter, expression,
                        DetachedCriteria.NewFromKeys<NotaFiscalFornecedorItemVO>(queryFilter, nfItemPrimaryKey));

            // Captured before the loop because every Proporcional call needs the old total, such
            // as 10 in the 4 + 6 case, while the working copy's Quantidade is overwritten on each
            // pass.
            decimal quantidadeTotalAntiga = NotaFiscalFornecedorItem.Quantidade;
            // Sums the Quantidade of every child's first token. Each grade quantity is read as
            // decimal, so a fractional quantity such as 2.5 counts as 2.5 in this check, as the
            // loop below saves it.
            decimal quantidadeTotalItensJson = gradeData.Children().Sum(x => (decimal)((dynamic)x.First).Quantidade);

            // With entries of 4 and 5 against an item of 10, the sum of 9 differs and the
            // exception reports both formatted values before anything is saved or deleted.
            if (quantidadeTotalItensJson != NotaFiscalFornecedorItem.Quantidade)
            {
                throw new Exception("A quantidade lançada na grade[" + FormaterUtils.FormatDecimal(quantidadeTotalItensJson)
                                     + "] não bate com a quantidade do item na nota[" + FormaterUtils.FormatDecimal(NotaFiscalFornecedorItem.Quantidade) + "].");
            }

            // A second read of the same key gives the object that the loop mutates and saves,
            // while NotaFiscalFornecedorItem is only read from and finally deleted.
            NotaFiscalFornecedorItemVO queryFilter2 = new NotaFiscalFornecedorItemVO();
            NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = EntityUtils.GetEntityByCriteria(em, queryFilter2, expression,
                        DetachedCriteria.NewFromKeys<NotaFiscalFornecedorItemVO>(queryFilter2, nfItemPrimaryKey));

            foreach (JToken jToken in gradeData.Children())
            {
                // Each child of the object is a property; First takes its value, which is read
                // dynamically for Embalagem and Quantidade.
                dynamic itemGradeData = jToken.First;

                double? embalagemId = itemGradeData.Embalagem;
                decimal itemQuantidade = itemGradeData.Quantidade;

                // The same object is reused for every entry, so its Id, load state and nItem are
                // reset on each pass before the new values go in and it is saved again.
                notaFiscalFornecedorItem.Id = null;
                notaFiscalFornecedorItem.MakeUnloaded();

                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                // Loads only the Id, Descricao and Ean of the packaging the entry names, and these
                // become the new item's product fields.
                var produtoEmbalagem_entity = EntityUtils.GetEntityByCriteria(em, produtoEmbalagem, ExpressionList.New(
                                                                                                () => produtoEmbalagem.Id,
                                                                                                () => produtoEmbalagem.Descricao,
                                                                                                () => produtoEmbalagem.Ean
                                                                                              ),
                                                                                              DetachedCriteria.New(
                                                                                                () => produtoEmbalagem.Id == embalagemId
                                                                                              )
                );

                notaFiscalFornecedorItem.nItem = null;
                notaFiscalFornecedorItem.ProdutoEmbalagem = produtoEmbalagem_entity;
                notaFiscalFornecedorItem.Descricao = produtoEmbalagem_entity.Descricao;
                notaFiscalFornecedorItem.Ean = produtoEmbalagem_entity.Ean;
                notaFiscalFornecedorItem.Quantidade = itemQuantidade;
                // Replaces the loaded product code with the packaging Id formatted as integer
                // text.
                notaFiscalFornecedorItem.CodigoProduto = FormaterUtils.FormatInteger(produtoEmbalagem_entity.Id);

                // Every amount is computed from the original item's value, the old total and this
                // entry's quantity. Reading the amounts from notaFiscalFornecedorItem instead
                // would pick up values already replaced by the previous entry.
                notaFiscalFornecedorItem.DescontoValor = MathUtils.Proporcional(quantidadeTotalAntiga, itemQuantidade, NotaFiscalFornecedorItem.DescontoValor);
                notaFiscalFornecedorItem.ValorTotalLiquido = MathUtils.Proporcional(quantidadeTotalAntiga, itemQuantidade, NotaFiscalFornecedorItem.ValorTotalLiquido);
                notaFiscalFornecedorItem.ValorTotalBruto = MathUtils.Proporcional(quantidadeTotalAntiga, itemQuantidade, NotaFiscalFornecedorItem.ValorTotalBruto);
                notaFiscalFornecedorItem.FreteValor = MathUtils.Proporcional(quantidadeTotalAntiga, itemQuantidade, NotaFiscalFornecedorItem.FreteValor);
                notaFiscalFornecedorItem.OutrasDespesas = MathUtils.Proporcional(quantidadeTotalAntiga, itemQuantidade, NotaFiscalFornecedorItem.OutrasDespesas);
                notaFiscalFornecedorItem.BaseCalculoCofins = MathUtils.Proporcional(quantidadeTotalAntiga, itemQuantidade, NotaFiscalFornecedorItem.BaseCalculoCofins);
                notaFiscalFornecedorItem.BaseCalculoIcms = MathUtils.Proporcional(quantidadeTotalAntiga, itemQuantidade, NotaFiscalFornecedorItem.BaseCalculoIcms);
                notaFiscalFornecedorItem.BaseCalculoIcmsSt = MathUtils.Proporcional(quantidadeTotalAntiga, itemQuantidade, NotaFiscalFornecedorItem.BaseCalculoIcmsSt);
                notaFiscalFornecedorItem.BaseCalculoIpi = MathUtils.Proporcional(quantidadeTotalAntiga, itemQuantidade, NotaFiscalFornecedorItem.BaseCalculoIpi);
                notaFiscalFornecedorItem.BaseCalculoPis = MathUtils.Proporcional(quantidadeTotalAntiga, itemQuantidade, NotaFiscalFornecedorItem.BaseCalculoPis);

                notaFiscalFornecedorItem.CofinsValor = MathUtils.Proporcional(quantidadeTotalAntiga, itemQuantidade, NotaFiscalFornecedorItem.CofinsValor);
                notaFiscalFornecedorItem.IcmsValor = MathUtils.Proporcional(quantidadeTotalAntiga, itemQuantidade, NotaFiscalFornecedorItem.IcmsValor);
                notaFiscalFornecedorItem.IcmsDesoneradoValor = MathUtils.Proporcional(quantidadeTotalAntiga, itemQuantidade, NotaFiscalFornecedorItem.IcmsDesoneradoValor);
                notaFiscalFornecedorItem.IcmsStCreditoValor = MathUtils.Proporcional(quantidadeTotalAntiga, itemQuantidade, NotaFiscalFornecedorItem.IcmsStCreditoValor);
                notaFiscalFornecedorItem.IcmsStValor = MathUtils.Proporcional(quantidadeTotalAntiga, itemQuantidade, NotaFiscalFornecedorItem.IcmsStValor);
                notaFiscalFornecedorItem.IpiValor = MathUtils.Proporcional(quantidadeTotalAntiga, itemQuantidade, NotaFiscalFornecedorItem.IpiValor);
                notaFiscalFornecedorItem.PisValor = MathUtils.Proporcional(quantidadeTotalAntiga, itemQuantidade, NotaFiscalFornecedorItem.PisValor);

                em.Save(notaFiscalFornecedorItem);
            }
            // The original item is removed only after all entries are saved; through the wrapper,
            // a failure on any entry rolls back and leaves it in place.
            em.Delete(NotaFiscalFornecedorItem);
        }
        /// <summary>
        /// Runs the check through DoTransaction with the entity manager of PelnoDexEntity.
        /// </summary>
        public static void CheckGradeLinhaColunaQtd(GradeVO grade)
        {
            typeof(PelnoDexEntity).DoTransaction(em => CheckGradeLinhaColunaQtd(em, grade));
        }

        /// <summary>
        /// Counts only the grade's active columns and rows, those with IsInativo false. Columns are
        /// checked first, so a grade with neither reports the missing columns. It returns without
        /// effect when both counts are above zero.
        /// </summary>
        public static void CheckGradeLinhaColunaQtd(IEntityManager em, GradeVO grade)
        {
            GradeColunaVO gradeColuna = new GradeColunaVO();
            int gradeColunaQtd = EntityUtils.Count(em, gradeColuna,
                                                                 ExpressionList.New(
                                                                    () => gradeColuna.Id),
                                                                 DetachedCriteria.New(
                                                                     () => gradeColuna.Grade.Id == grade.Id,
                                                                     () => gradeColuna.IsInativo == false
                                                                 )
                                                                 );
            if (gradeColunaQtd == 0)
            {
                throw new Exception("A grade não possui Colunas cadastradas.");
            }

            GradeLinhaVO gradeLinha = new GradeLinhaVO();
            int gradeLinhaQtd = EntityUtils.Count(em, gradeLinha,
                                                                 ExpressionList.New(
                                                                    () => gradeLinha.Id),
                                                                 DetachedCriteria.New(
                                                                     () => gradeLinha.Grade.Id == grade.Id,
                                                                     () => gradeLinha.IsInativo == false
                                                                 )
                                                                 );
            if (gradeLinhaQtd == 0)
            {
                throw new Exception("A grade não possui Linhas cadastradas.");
            }
        }

        /// <summary>
        /// Detaches the packaging from its grade base, column and row, and stamps when and by which
        /// user this was done.
        /// </summary>
        public static void LimparGradeEmbalagemAnterior(IEntityManager em, UsuarioVO usuario, ProdutoEmbalagemVO produtoEmbalagem, GradeColunaVO gradeColuna, GradeLinhaVO gradeLinha)
        {
            produtoEmbalagem.ProdutoEmbalagemGradeBase = null;
            produtoEmbalagem.GradeColuna = null;
            produtoEmbalagem.GradeLinha = null;
            produtoEmbalagem.DataGrade = DateTime.Now;
            produtoEmbalagem.UsuarioGrade = usuario;

            produtoEmbalagem.MakeLoaded();

            // The property list passed to Save names exactly the five fields set above.
            em.Save(produtoEmbalagem,
                () => produtoEmbalagem.ProdutoEmbalagemGradeBase,
                () => produtoEmbalagem.GradeColuna,
                () => produtoEmbalagem.GradeLinha,
                () => produtoEmbalagem.DataGrade,
                () => produtoEmbalagem.UsuarioGrade
            );
        }

        /// <summary>
        /// Resolves the column by Id before the row by name and throws on the first one not found.
        /// linhaName comes back with underscores replaced by spaces, while colunaId is left as
        /// given.
        /// </summary>
        public static void GetLinhaColunaByName(IEntityManager em, GradeVO grade, out GradeLinhaVO gradeLinha, ref String linhaName, out GradeColunaVO gradeColuna, ref String colunaId)
        {

            gradeColuna = GetColunaById(em, grade, ref colunaId);
            if (gradeColuna == null)
            {
                throw new Exception("A Coluna da Grade é inválida.");
            }

            gradeLinha = GetLinhaByName(em, grade, ref linhaName);
            if (gradeLinha == null)
            {
                throw new Exception("A Linha da Grade é inválida.");
            }
        }

        public static GradeColunaVO GetColunaById(IEntityManager em, GradeVO grade, ref String colunaId)
        {
            // The ref parameter cannot be captured by the query lambda, so it is first converted
            // into a local double that is compared with the column Id. Unlike the count check,
            // this lookup does not filter out inactive columns.
            double valueColunaId = ConvertibleUtils.ToDouble(colunaId);

            GradeColunaVO gradeColuna = new GradeColunaVO();
            gradeColuna = EntityUtils.GetEntityByCriteria(em, gradeColuna, ExpressionList.New(
                                                        () => gradeColuna.Id,
                                                        () => gradeColuna.Descricao
                                                        ),
                                                        DetachedCriteria.New(
                                                             () => gradeColuna.Grade.Id == grade.Id,
                                                             () => gradeColuna.Id == valueColunaId)
            );
            return gradeColuna;
        }

        public static GradeLinhaVO GetLinhaByName(IEntityManager em, GradeVO grade, ref String linhaName)
        {
            // Underscores become spaces, for example A_B becomes A B, and the caller sees the
            // changed name through ref. The copy into a local is needed because a lambda cannot
            // capture a ref parameter.
            linhaName = linhaName.Replace("_", " ");
            string valuelinhaNome = linhaName;

            GradeLinhaVO gradeLinha = new GradeLinhaVO();
            // Matches Descricao exactly within the given grade, and inactive rows are not
            // excluded.
            gradeLinha = EntityUtils.GetEntityByCriteria(em, gradeLinha, ExpressionList.New(
                                                        () => gradeLinha.Id,
                                                        () => gradeLinha.Descricao
                                                        ),
                                                        DetachedCriteria.New(
                                                             () => gradeLinha.Grade.Id == grade.Id,
                                                             () => gradeLinha.Descricao == valuelinhaNome)
            );
            return gradeLinha;
        }
    }
}
