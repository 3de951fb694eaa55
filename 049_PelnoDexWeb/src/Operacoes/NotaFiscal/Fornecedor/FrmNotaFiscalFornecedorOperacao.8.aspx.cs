using Veltatec.Business.Argument.Validation;
using Veltatec.Business.Exceptions;
using Veltatec.Business.TaskManagement;
using Veltatec.Business.TaskManagement.Orders.StatusChangeOrder;
using Veltatec.Business.TaskManagement.Sagas;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts;
using Veltatec.Domain.Contracts.BO;
using Veltatec.Domain.Exceptions;
using Veltatec.Helpers;
using Veltatec.Task.Execution;
using Helpers.Argument.Validation;
using PelnoDex.Business.Cadastro.Produto;
using PelnoDex.Business.Exceptions;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Contracts.BO.Cadastro.Veiculo;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Endereco;
using PelnoDex.Domain.Entities.Cadastro.PlanoContaFolha;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Veiculo;
using PelnoDex.Domain.Entities.Cadastro.Veiculo.Manutencao;
using PelnoDex.Domain.Entities.Fiscal.NFEntrada;
using PelnoDex.Domain.Entities.Financeiro;
using PelnoDex.Domain.Entities.Geral;
using PelnoDex.Domain.Entities.Operacoes.NotaFiscal;
using PelnoDex.Domain.Entities.Operacoes.NotaFiscalEntradaTEF;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Cadastro;
using PelnoDex.Domain.Enums.Cadastro.Veiculo;
using PelnoDex.Domain.Enums.Fiscal;
using PelnoDex.Domain.Enums.Fiscal.Aliquotas;
using PelnoDex.Domain.Enums.Fiscal.Inventario;
using PelnoDex.Domain.Enums.Fiscal.SpedTxt;
using PelnoDex.Domain.Enums.Operacoes.NotaFiscal;
using PelnoDex.Web.Business;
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
            // Opens an entity manager of its own for this call, so the link never joins an outer
            // transaction; disposing it at the end of the using block releases the connection
            // whether the call succeeds or throws.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
            {
                try
                {
                    // The transaction starts before the overload that does the work runs, so every
                    // write it makes through this manager falls inside the same unit and is
                    // committed or undone together.
                    em.BeginTransaction();

                    this.VincularProdutoNaoCadastrado(em, args, produtoEmbalagem);

                    // Commits only after the overload has returned without error; nothing is kept
                    // if it fails partway.
                    em.CommitTransaction();
                }
                catch
                {
                    // Any failure, including one raised by the commit itself, rolls back the whole
                    // link.
                    em.RollbackTransaction();
                    // Rethrows the original exception unchanged so the screen still sees why the
                    // link failed.
                    throw;
                }
            }
        }
    }
}
