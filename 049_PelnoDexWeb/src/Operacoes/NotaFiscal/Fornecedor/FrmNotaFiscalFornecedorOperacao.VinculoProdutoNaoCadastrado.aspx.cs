/*
 * Runs the linking of a product not yet registered, taken from a supplier invoice, inside one
 * database transaction. An entity manager is opened, a transaction begins, and the work is passed
 * to the overload that takes the manager. The transaction is committed on success, or rolled back
 * with the exception rethrown.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Veiculo;
using PelnoDex.Domain.Enums;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity;
using System.Web;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorOperacao : WPGenerica
    {
        /// <summary>
        /// Método para vínculo do produto não cadastrado
        /// </summary>
        /// <param name="produtoEmbalagem">ProdutoEmbalagemVO</param>
        /// <param name="args">CadastrarProdutoNotaFiscalFornecedorArgs</param>
        public void VincularProdutoNaoCadastrado(CadastrarProdutoNotaFiscalFornecedorArgs args, ProdutoEmbalagemVO produtoEmbalagem)
        {
            // The using block disposes the manager after either commit or rollback.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
            {
                try
                {
                    em.BeginTransaction();

                    // Passing em keeps the overload's changes inside this transaction.
                    this.VincularProdutoNaoCadastrado(em, args, produtoEmbalagem);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    // A bare throw keeps the original exception and stack trace for the caller
                    // after rollback.
                    throw;
                }
            }
        }
    }
}
