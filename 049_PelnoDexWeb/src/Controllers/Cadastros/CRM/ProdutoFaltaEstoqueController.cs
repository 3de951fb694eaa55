/*
 * Serves the JSON endpoints for items recorded as out of stock. They load data for the include,
 * edit and detail screens, save an item, fill stock and description from a chosen package, and
 * move an item to finished or cancelled. Reads go through GetProdutoFaltaEstoque and are mapped by
 * GetProdutoFaltaEstoqueViewModel, while state changes go through ChangeProdutoFaltaEstoqueEstado.
 * Each database step runs inside EntityManagerExtensions.DoTransaction. Rule violations raise
 * ValidationException, which each catching action turns into an InternalServerError response built
 * from the exception.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Extension;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Web.MVC.Controllers;
using PelnoDex.Web.Presentation.Cadastros.CRM;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.ViewModels.Cadastros.CRM;
using System;
using System.Linq;
using System.Web.Http;
using PelnoDex.Domain.Enums.CRM;
using PelnoDex.Domain.Contracts;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Enums.Estoque;
using System.Collections.Generic;

namespace PelnoDex.Web.Controllers.Cadastros.CRM
{
    public class ProdutoFaltaEstoqueController : PelnoDex.Web.MVC.Controllers.BaseAuthenticatedApiController
    {

        #region Actions

        /// <summary>
        /// Fills only the company field for a new item. The current Empresa is loaded by key with
        /// the fields in its DefaultTextExpressions, so the search field has text to show.
        /// </summary>
        [HttpPost]
        public IHttpActionResult GetDataOnInclude()
        {
            EmpresaVO empresa = new EmpresaVO();
            ProdutoFaltaEstoqueViewModel vm = new ProdutoFaltaEstoqueViewModel();
            EntityManagerExtensions.DoTransaction(typeof(PelnoDexEntity), (IEntityManager em) =>
            {
                empresa = EntityUtils.FillEntity<EmpresaVO>(empresa, Empresa.PrimaryKey, em, empresa.DefaultTextExpressions.ToArray());

            });
            vm.Empresa = PEntitySearchField.GetViewModel(empresa);
            return Json(vm);
        }

        [HttpPost]
        public IHttpActionResult GetDataOnEdit(ProdutoFaltaEstoquePrimaryKeyPresentation produtoFaltaEstoquePrimaryKeyPresentation)
        {
            try
            {
                ProdutoFaltaEstoqueVO produtoFaltaEstoque = GetProdutoFaltaEstoque(produtoFaltaEstoquePrimaryKeyPresentation.ProdutoFaltaEstoquePrimaryKey);
                // Editing is limited to open items. The state's Description() is put into the
                // message, so a finished item yields a sentence naming the finished state.
                if (produtoFaltaEstoque.Estado != ProdutoFaltaEstoqueEstadoEnum.Aberto)
                {
                    throw new PelnoDex.Web.Error.ValidationException("O item selecionado está [" + produtoFaltaEstoque.Estado.Description() + "], só é possivel editar itens abertos.");
                }
                ProdutoFaltaEstoqueViewModel vm = GetProdutoFaltaEstoqueViewModel(produtoFaltaEstoque);
                vm.ProdutoFaltaEstoquePrimaryKey = produtoFaltaEstoquePrimaryKeyPresentation.ProdutoFaltaEstoquePrimaryKey;
                return Json(vm);
            }
            catch (PelnoDex.Web.Error.ValidationException e)
            {
                // Validation failures come back as an HTTP 500 result built from the exception, so
                // the client must read the error body to get the message.
                return InternalServerError(e);
            }
        }

        [HttpPost]
        public IHttpActionResult GetDataOnDetail(ProdutoFaltaEstoquePrimaryKeyPresentation produtoFaltaEstoquePrimaryKeyPresentation)
        {
            // Unlike GetDataOnEdit, this has no state check, so finished and cancelled items can
            // still be viewed.
            ProdutoFaltaEstoqueViewModel vm = GetProdutoFaltaEstoqueViewModel(GetProdutoFaltaEstoque(produtoFaltaEstoquePrimaryKeyPresentation.ProdutoFaltaEstoquePrimaryKey));
            return Json(vm);
        }

        [HttpPost]
        public IHttpActionResult SaveProdutoFaltaEstoque(ProdutoFaltaEstoquePrimaryKeyPresentation produtoFaltaEstoquePrimaryKeyPresentation)
        {
            try
            {
                // Starts with the insert wording and switches to the edit wording when a key is
                // sent. The final sentence is built after the save.
                string mensagem = "inserido";
                EntityManagerExtensions.DoTransaction(typeof(PelnoDexEntity), (IEntityManager em) =>
                {
                    EmpresaVO empresa = new EmpresaVO();
                    ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                    ClienteVO cliente = new ClienteVO();
                    VendedorVO vendedor = new VendedorVO();
                    // Company is the only required reference. Package, customer and salesperson
                    // stay as empty new VOs when their id is null. For each one, only the Id is
                    // fetched, plus the Descricao for the package.
                    if (produtoFaltaEstoquePrimaryKeyPresentation.EmpresaId != null)
                    {
                        empresa = em.GetEntity(empresa, ExpressionList.New(() => empresa.Id), DetachedCriteria.New(() => empresa.Id == produtoFaltaEstoquePrimaryKeyPresentation.EmpresaId));
                    }
                    else
                    {
                        throw new PelnoDex.Web.Error.ValidationException("É necessário selecionar uma empresa.");
                    }
                    if (produtoFaltaEstoquePrimaryKeyPresentation.ProdutoEmbalagemId != null)
                    {
                        produtoEmbalagem = em.GetEntity(produtoEmbalagem, ExpressionList.New(() => produtoEmbalagem.Id, () => produtoEmbalagem.Descricao), DetachedCriteria.New(() => produtoEmbalagem.Id == produtoFaltaEstoquePrimaryKeyPresentation.ProdutoEmbalagemId));
                    }
                    if (produtoFaltaEstoquePrimaryKeyPresentation.ClienteId != null)
                    {
                        cliente = em.GetEntity(cliente, ExpressionList.New(() => cliente.Id), DetachedCriteria.New(() => cliente.Id == produtoFaltaEstoquePrimaryKeyPresentation.ClienteId));
                    }
                    if (produtoFaltaEstoquePrimaryKeyPresentation.VendedorId != null)
                    {
                        vendedor = em.GetEntity(vendedor, ExpressionList.New(() => vendedor.Id), DetachedCriteria.New(() => vendedor.Id == produtoFaltaEstoquePrimaryKeyPresentation.VendedorId));
                    }
                    string descricao = produtoFaltaEstoquePrimaryKeyPresentation.Descricao;
                    decimal estoque = produtoFaltaEstoquePrimaryKeyPresentation.Estoque;
                    decimal quantidade = produtoFaltaEstoquePrimaryKeyPresentation.Quantidade;
                    // Rejects zero and negative quantities: 0 and -1 both fail before any item
                    // entity is built or saved.
                    if (quantidade <= 0)
                    {
                        throw new PelnoDex.Web.Error.ValidationException("A quantidade deve ser maior que zero");
                    }

                    ProdutoFaltaEstoqueVO produtoFaltaEstoque = new ProdutoFaltaEstoqueVO();
                    // A non-empty key means the item already exists. The key is assigned to a
                    // fresh VO and MakeLoaded is called instead of reading the row, and the
                    // message switches to the edit wording.
                    if (!StringUtils.IsEmpty(produtoFaltaEstoquePrimaryKeyPresentation.ProdutoFaltaEstoquePrimaryKey))
                    {
                        ManagedEntityUtils.SetPrimaryKey<ProdutoFaltaEstoqueVO>(produtoFaltaEstoque, produtoFaltaEstoquePrimaryKeyPresentation.ProdutoFaltaEstoquePrimaryKey);
                        produtoFaltaEstoque.MakeLoaded();
                        mensagem = "editado";
                    }
                    produtoFaltaEstoque.Empresa = empresa;
                    produtoFaltaEstoque.ProdutoEmbalagem = produtoEmbalagem;
                    produtoFaltaEstoque.Descricao = descricao;
                    produtoFaltaEstoque.Estoque = estoque;
                    produtoFaltaEstoque.Quantidade = quantidade;
                    produtoFaltaEstoque.Cliente = cliente;
                    produtoFaltaEstoque.Vendedor = vendedor;
                    // Data and DataHora get the current time on every save, edits included, and
                    // Usuario is overwritten each time.
                    produtoFaltaEstoque.Data = DateTime.Now;
                    produtoFaltaEstoque.DataHora = DateTime.Now;
                    produtoFaltaEstoque.Usuario = Usuario;
                    em.Save(produtoFaltaEstoque);
                    // Formatted after em.Save, so the Id in the text is read from the saved
                    // entity. For example, editing item 15 gives a sentence with [15] and the edit
                    // wording.
                    mensagem = string.Format("Item [{0}] {1} com sucesso.",
                           produtoFaltaEstoque.Id, mensagem);
                });
                return Json(new ProdutoFaltaEstoqueViewModel() { Mensagem = mensagem });
            }
            catch (PelnoDex.Web.Error.ValidationException e)
            {
                return InternalServerError(e);
            }
        }

        [HttpPost]
        public IHttpActionResult ProdutoEmbalagemSearchComplete(ProdutoFaltaEstoquePrimaryKeyPresentation produtoFaltaEstoquePrimaryKeyPresentation)
        {
            try
            {
                #region TabelaPreco

                // Stock is looked up through the company's default price table, so without one the
                // search fails with a validation error before any query runs.
                TabelaPrecoVO tabelaPrecoDefaultEmpresa = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(Empresa);
                if (tabelaPrecoDefaultEmpresa is null)
                {
                    throw new PelnoDex.Web.Error.ValidationException("Tabela de preço padrão não cadastrada.");
                }            
                #endregion
                #region ProdutoConsulta
                ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();
                // Reads the product view for this package, the current company and the default
                // price table. Only current stock and package description are fetched, and the
                // first match is taken.
                produtoConsulta = EntityUtils.GetAll(produtoConsulta, ExpressionList.New(() => produtoConsulta.EstoqueAtual, () => produtoConsulta.ProdutoEmbalagem.Descricao),
                    DetachedCriteria.New(() => produtoConsulta.ProdutoEmbalagem.Id == produtoFaltaEstoquePrimaryKeyPresentation.ProdutoEmbalagemId,
                                            () => produtoConsulta.Empresa.Id == Empresa.Id, () => produtoConsulta.TabelaPreco.Id == tabelaPrecoDefaultEmpresa.Id
                                            ),1).FirstOrDefault();
                #endregion

                // The response carries only Estoque and Descricao; the other view model fields
                // keep their defaults.
                return Json(new ProdutoFaltaEstoqueViewModel() { Estoque = produtoConsulta.EstoqueAtual, Descricao = produtoConsulta.ProdutoEmbalagem.Descricao } );

            }
            catch (PelnoDex.Web.Error.ValidationException e)
            {
                return InternalServerError(e);
            }
        }

        [HttpPost]
        public IHttpActionResult FinalizarProdutoFaltaEstoque(ProdutoFaltaEstoquePrimaryKeyPresentation produtoFaltaEstoquePrimaryKeyPresentation)
        {
            try
            {
                string mensagem = "";
                // An empty key skips all work and still returns a normal response with an empty
                // Mensagem.
                if (!StringUtils.IsEmpty(produtoFaltaEstoquePrimaryKeyPresentation.ProdutoFaltaEstoquePrimaryKey))
                {
                    ProdutoFaltaEstoqueVO produtoFaltaEstoque = new ProdutoFaltaEstoqueVO();
                    // Only Estado is loaded, because the check below is the only use of this read.
                    produtoFaltaEstoque = GetProdutoFaltaEstoque(produtoFaltaEstoquePrimaryKeyPresentation.ProdutoFaltaEstoquePrimaryKey,
                        ExpressionList.New(() => produtoFaltaEstoque.Estado));
                    // Only open items can be finished. The state change itself runs in a separate
                    // transaction inside ChangeProdutoFaltaEstoqueEstado.
                    if (produtoFaltaEstoque.Estado != ProdutoFaltaEstoqueEstadoEnum.Aberto)
                    {
                        throw new PelnoDex.Web.Error.ValidationException("O item selecionado está [" + produtoFaltaEstoque.Estado.Description() + "], só é possivel finalizar itens abertos.");
                    }
                    produtoFaltaEstoque = ChangeProdutoFaltaEstoqueEstado(produtoFaltaEstoquePrimaryKeyPresentation.ProdutoFaltaEstoquePrimaryKey, ProdutoFaltaEstoqueEstadoEnum.Finalizado);

                    mensagem = string.Format("Item [{0}] finalizado com sucesso.",
                           produtoFaltaEstoque.Id);
                }
                return Json(new ProdutoFaltaEstoqueViewModel() { Mensagem = mensagem });
            }
            catch (PelnoDex.Web.Error.ValidationException e)
            {
                return InternalServerError(e);
            }
        }

        [HttpPost]
        public IHttpActionResult CancelarProdutoFaltaEstoque(ProdutoFaltaEstoquePrimaryKeyPresentation produtoFaltaEstoquePrimaryKeyPresentation)
        {
            try
            {
                string mensagem = "";
                if (!StringUtils.IsEmpty(produtoFaltaEstoquePrimaryKeyPresentation.ProdutoFaltaEstoquePrimaryKey))
                {
                    ProdutoFaltaEstoqueVO produtoFaltaEstoque = new ProdutoFaltaEstoqueVO();
                    produtoFaltaEstoque = GetProdutoFaltaEstoque(produtoFaltaEstoquePrimaryKeyPresentation.ProdutoFaltaEstoquePrimaryKey,
                        ExpressionList.New(() => produtoFaltaEstoque.Estado));
                    // Cancelling is looser than finishing: open and finished items can both be
                    // cancelled, and only an item already cancelled is rejected.
                    if (produtoFaltaEstoque.Estado == ProdutoFaltaEstoqueEstadoEnum.Cancelado)
                    {
                        throw new PelnoDex.Web.Error.ValidationException("O item selecionado já está cancelado.");
                    }
                    produtoFaltaEstoque = ChangeProdutoFaltaEstoqueEstado(produtoFaltaEstoquePrimaryKeyPresentation.ProdutoFaltaEstoquePrimaryKey, ProdutoFaltaEstoqueEstadoEnum.Cancelado);

                    mensagem = string.Format("Item [{0}] cancelado com sucesso.",
                           produtoFaltaEstoque.Id);
                }
                return Json(new ProdutoFaltaEstoqueViewModel() { Mensagem = mensagem });
            }
            catch (PelnoDex.Web.Error.ValidationException e)
            {
                return InternalServerError(e);
            }
        }

        #endregion Actions

        #region Métodos

        /// <summary>
        /// Writes a state change without reading the record first. The key is put on a fresh VO,
        /// MakeLoaded is called, and em.Save is limited to Estado plus that state's date, date-time
        /// and user fields, so the other columns are left out of the save. The returned VO holds
        /// only the key and the fields set here.
        /// </summary>
        public ProdutoFaltaEstoqueVO ChangeProdutoFaltaEstoqueEstado(string primaryKey, ProdutoFaltaEstoqueEstadoEnum produtoFaltaEstoqueEstado)
        {
            ProdutoFaltaEstoqueVO produtoFaltaEstoque = new ProdutoFaltaEstoqueVO();
            EntityManagerExtensions.DoTransaction(typeof(PelnoDexEntity), (IEntityManager em) =>
            {
                ManagedEntityUtils.SetPrimaryKey<ProdutoFaltaEstoqueVO>(produtoFaltaEstoque, primaryKey);
                produtoFaltaEstoque.MakeLoaded();
                produtoFaltaEstoque.Estado = produtoFaltaEstoqueEstado;
                // Only Finalizado and Cancelado have a case. Any other state, such as Aberto, sets
                // Estado on the object but reaches no em.Save, so nothing is written.
                switch (produtoFaltaEstoqueEstado)
                {
                    case ProdutoFaltaEstoqueEstadoEnum.Finalizado:
                        produtoFaltaEstoque.DataFinalizado = DateTime.Now;
                        produtoFaltaEstoque.DataHoraFinalizado = DateTime.Now;
                        produtoFaltaEstoque.UsuarioFinalizado = Usuario;
                        em.Save(produtoFaltaEstoque, () => produtoFaltaEstoque.Estado, () => produtoFaltaEstoque.DataFinalizado, () => produtoFaltaEstoque.DataHoraFinalizado, () => produtoFaltaEstoque.UsuarioFinalizado);
                        break;
                    case ProdutoFaltaEstoqueEstadoEnum.Cancelado:
                        produtoFaltaEstoque.DataCancelamento = DateTime.Now;
                        produtoFaltaEstoque.DataHoraCancelamento = DateTime.Now;
                        produtoFaltaEstoque.UsuarioCancelamento = Usuario;
                        em.Save(produtoFaltaEstoque, () => produtoFaltaEstoque.Estado, () => produtoFaltaEstoque.DataCancelamento, () => produtoFaltaEstoque.DataHoraCancelamento, () => produtoFaltaEstoque.UsuarioCancelamento);
                        break;

                }
            });
            return produtoFaltaEstoque;
        }

        /// <summary>
        /// Maps the entity to the screen model: each reference becomes a search-field view model,
        /// and DataHora is exposed as Hora.
        /// </summary>
        public ProdutoFaltaEstoqueViewModel GetProdutoFaltaEstoqueViewModel(ProdutoFaltaEstoqueVO produtoFaltaEstoque)
        {
            ProdutoFaltaEstoqueViewModel vm = new ProdutoFaltaEstoqueViewModel();
            vm.Empresa = PEntitySearchField.GetViewModel(produtoFaltaEstoque.Empresa);
            vm.Cliente = PEntitySearchField.GetViewModel(produtoFaltaEstoque.Cliente);
            vm.Vendedor = PEntitySearchField.GetViewModel(produtoFaltaEstoque.Vendedor);
            vm.ProdutoEmbalagem = PEntitySearchField.GetViewModel(produtoFaltaEstoque.ProdutoEmbalagem);
            vm.Estoque = produtoFaltaEstoque.Estoque;
            vm.Descricao = produtoFaltaEstoque.Descricao;
            vm.Quantidade = produtoFaltaEstoque.Quantidade;
            vm.Data = produtoFaltaEstoque.Data;
            vm.Hora = produtoFaltaEstoque.DataHora;
            return vm;
        }

        /// <summary>
        /// Loads one item by key inside its own transaction. With no expression list, it fetches
        /// the default set: ids and display names of company, customer and salesperson, package id
        /// and description, the item's own values and Estado. That is enough for
        /// GetProdutoFaltaEstoqueViewModel. A caller passing a list, as finish and cancel do with
        /// only Estado, gets just those fields.
        /// </summary>
        public ProdutoFaltaEstoqueVO GetProdutoFaltaEstoque(string primaryKey, ICollection<System.Linq.Expressions.Expression<Func<object>>> expressionList = null)
        {
            ProdutoFaltaEstoqueVO produtoFaltaEstoque = new ProdutoFaltaEstoqueVO();
            EntityManagerExtensions.DoTransaction(typeof(PelnoDexEntity), (IEntityManager em) =>
            {
                // The lambdas point at produtoFaltaEstoque itself, so the default list names
                // property paths of this entity type. ToArray turns either list into the array
                // that FillEntity takes.
                produtoFaltaEstoque = EntityUtils.FillEntity(produtoFaltaEstoque, primaryKey, em, expressionList != null ? expressionList.ToArray() : ExpressionList.New(() => produtoFaltaEstoque.Empresa.Id, () => produtoFaltaEstoque.Empresa.PessoaJuridica.Pessoa.NomeRazao,
                    () => produtoFaltaEstoque.Cliente.Id, () => produtoFaltaEstoque.Cliente.Pessoa.NomeRazao, () => produtoFaltaEstoque.Vendedor.Id, () => produtoFaltaEstoque.Vendedor.PessoaFisica.Pessoa.NomeRazao,
                    () => produtoFaltaEstoque.ProdutoEmbalagem.Id, () => produtoFaltaEstoque.ProdutoEmbalagem.Descricao, () => produtoFaltaEstoque.Descricao, () => produtoFaltaEstoque.Estoque, () => produtoFaltaEstoque.Quantidade,
                    () => produtoFaltaEstoque.Data, () => produtoFaltaEstoque.DataHora, () => produtoFaltaEstoque.Estado
                    ).ToArray());
            });
            return produtoFaltaEstoque;
        }

        #endregion Métodos
    }
}
