/*
 * Declares, for the counter-service page class, static lists of property paths written as lambda
 * expressions over entity objects, plus a pre-init hook. Each getter follows one pattern: create a
 * throwaway template instance, build the list with ExpressionList.New on first access through the
 * null-coalescing operator, store it in the matching static backing field, and return that field.
 * Because the fields are static, every request and page instance shares one collection per
 * property after its first read. OnPreInit runs the base pre-init and then configures the grid
 * panel using the current HTTP context.
 */
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Ext.Net;
using FastReport;
using Newtonsoft.Json;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using PelnoDex.Domain.Entities.Cadastro.Veiculo;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web;
using System.Web.Http;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao : WPGenerica
    {
        /// <summary>
        /// Single-member list that names only the item quantity, for code that needs just that one
        /// field of an attendance item.
        /// </summary>
        private static ICollection<Expression<Func<object>>> AtendimentoItemQuantidadeExpressionList
        {
            get
            {
                // A new template is created on every read, but only the instance from the first
                // read is captured by the lambdas. Later instances go unused once the backing
                // field is set.
                AtendimentoItemVO atendimentoItemExistente = new AtendimentoItemVO();

                // The ?? operator makes construction happen once. The first read finds the backing
                // field null and builds the list, and every later read returns that same
                // collection, so anything that alters it changes it for all later callers.
                atendimentoItemQuantidadeExpressionList = atendimentoItemQuantidadeExpressionList ?? ExpressionList.New
                (
                    () => atendimentoItemExistente.Quantidade
                );

                return atendimentoItemQuantidadeExpressionList;

            }
        }

        /// <summary>
        /// Pairs the state field with the item's own key and the keys of its parent attendance and
        /// that attendance's company, so the state comes together with what identifies the row.
        /// </summary>
        private static ICollection<Expression<Func<object>>> AtendimentoItemEstadoExpressionList
        {
            get
            {
                AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();

                // The lambdas become expression trees and are not run here. Reading
                // Atendimento.Empresa.Id on the template happens only if some later code compiles
                // and invokes them.
                atendimentoItemEstadoExpressionList = atendimentoItemEstadoExpressionList ?? ExpressionList.New
                (
                    () => atendimentoItemVO.Id,
                    () => atendimentoItemVO.Atendimento.Id,
                    () => atendimentoItemVO.Atendimento.Empresa.Id,
                    () => atendimentoItemVO.Estado
                );

                return atendimentoItemEstadoExpressionList;

            }
        }

        /// <summary>
        /// The widest of the item lists. It covers the parent keys; the packaging with its product
        /// and its tax rule (rate and output ICMS CST); the service item and its service; and the
        /// item's own description, state, prices, wholesale threshold and quantity. It also covers
        /// gross and net values and each discount, surcharge and other-expense pair, in value and
        /// percentage form, at item and product level.
        /// </summary>
        private static ICollection<Expression<Func<object>>> AtendimentoItemCheioExpressionList
        {
            get
            {
                AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();

                // Adding a field means adding a lambda to this call. The list is built only once
                // per process and then reused, so nothing appended elsewhere is rebuilt from here.
                atendimentoItemCheioExpressionList = atendimentoItemCheioExpressionList ?? ExpressionList.New
                (
                    () => atendimentoItemVO.Atendimento.Id,
                    () => atendimentoItemVO.Atendimento.Empresa.Id,
                    () => atendimentoItemVO.ProdutoEmbalagem.Produto.Id,
                    () => atendimentoItemVO.ProdutoEmbalagem.Id,
                    () => atendimentoItemVO.ProdutoEmbalagem.Ean,
                    () => atendimentoItemVO.ProdutoEmbalagem.Produto.Descricao,
                    () => atendimentoItemVO.ProdutoEmbalagem.RegraTributaria.Id,
                    () => atendimentoItemVO.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsSaida,
                    () => atendimentoItemVO.ProdutoEmbalagem.RegraTributaria.CstIcmsSaida.Id,
                    
                    () => atendimentoItemVO.ServicoItem.Id,
                    () => atendimentoItemVO.ServicoItem.Descricao,
                    () => atendimentoItemVO.ServicoItem.Servico.Id,
                    () => atendimentoItemVO.ServicoItem.Servico.Descricao,

                    () => atendimentoItemVO.Descricao,
                    () => atendimentoItemVO.Ean,
                    () => atendimentoItemVO.Estado,
                    () => atendimentoItemVO.DataInclusao,
                    () => atendimentoItemVO.PrecoCompra,
                    () => atendimentoItemVO.PrecoCusto,
                    () => atendimentoItemVO.PrecoVenda,
                    () => atendimentoItemVO.PrecoAtacado,
                    () => atendimentoItemVO.QtdeMinimaPrecoAtacado,
                    () => atendimentoItemVO.IdTabelaPreco,
                    () => atendimentoItemVO.Quantidade,
                    () => atendimentoItemVO.ValorUnitarioBruto,
                    () => atendimentoItemVO.ValorTotalBruto,
                    () => atendimentoItemVO.DescontoValor,
                    () => atendimentoItemVO.DescontoPercentual,
                    () => atendimentoItemVO.DescontoProdutoValor,
                    () => atendimentoItemVO.DescontoProdutoPercentual,
                    () => atendimentoItemVO.AcrescimoValor,
                    () => atendimentoItemVO.AcrescimoPercentual,
                    () => atendimentoItemVO.AcrescimoProdutoValor,
                    () => atendimentoItemVO.AcrescimoProdutoPercentual,
                    () => atendimentoItemVO.OutrasDespesasValor,
                    () => atendimentoItemVO.OutrasDespesasPercentual,
                    () => atendimentoItemVO.OutrasDespesasProdutoValor,
                    () => atendimentoItemVO.OutrasDespesasProdutoPercentual,
                    () => atendimentoItemVO.ValorTotalLiquido,
                    () => atendimentoItemVO.ValorUnitarioLiquido
                );

                return atendimentoItemCheioExpressionList;

            }
        }

        /// <summary>
        /// Selects only the output ICMS CST key of a tax rule, rooted at a RegraTributariaVO
        /// template rather than at an item.
        /// </summary>
        private static ICollection<Expression<Func<object>>> PontoEquilibrioRegraTributariaExpressionList
        {
            get
            {
                RegraTributariaVO regraTributariaVO = new RegraTributariaVO();

                pontoEquilibrioRegraTributariaExpressionList = pontoEquilibrioRegraTributariaExpressionList ?? ExpressionList.New
                (
                    () => regraTributariaVO.CstIcmsSaida.Id

                );

                return pontoEquilibrioRegraTributariaExpressionList;

            }
        }

        /// <summary>
        /// Key-only selector for a client.
        /// </summary>
        private static ICollection<Expression<Func<object>>> ClienteIdExpressionList
        {
            get
            {
                ClienteVO clienteVO = new ClienteVO();

                clienteIdExpressionList = clienteIdExpressionList ?? ExpressionList.New
                (
                    () => clienteVO.Id

                );

                return clienteIdExpressionList;

            }
        }

        /// <summary>
        /// Unlike the other client lists, this one is typed on the ClienteVW view. It reads the
        /// name, CPF/CNPJ and a full address, including its type, neighborhood and municipality,
        /// through nested paths.
        /// </summary>
        private static ICollection<Expression<Func<object>>> ClienteEnderecoExpressionList
        {
            get
            {
                
                ClienteVW clienteVW = new ClienteVW();

                clienteEnderecoExpressionList = clienteEnderecoExpressionList ?? ExpressionList.New
                (
                    () => clienteVW.Id,
                    () => clienteVW.Pessoa.NomeRazao,
                    () => clienteVW.Pessoa.CpfCnpj,
                    () => clienteVW.Endereco.EnderecoTipo.Id,
                    () => clienteVW.Endereco.EnderecoTipo.Descricao,
                    () => clienteVW.Endereco.Descricao,
                    () => clienteVW.Endereco.Numero,
                    () => clienteVW.Endereco.Complemento,
                    () => clienteVW.Endereco.Distrito,
                    () => clienteVW.Endereco.Cep,
                    () => clienteVW.Endereco.Bairro.Id,
                    () => clienteVW.Endereco.Bairro.Nome,
                    () => clienteVW.Endereco.Municipio.Id,
                    () => clienteVW.Endereco.Municipio.Nome,
                    () => clienteVW.Endereco.Municipio.Sigla
                );

                return clienteEnderecoExpressionList;

            }
        }

        /// <summary>
        /// The client's display name, read through its person record. The template is ClienteVO, so
        /// the paths must follow that entity and not the view.
        /// </summary>
        private static ICollection<Expression<Func<object>>> ClienteNomeExpressionList
        {
            get
            {
                ClienteVO clienteVO = new ClienteVO();

                clienteNomeExpressionList = clienteNomeExpressionList ?? ExpressionList.New
                (
                    () => clienteVO.Pessoa.NomeRazao

                );

                return clienteNomeExpressionList;

            }
        }

        /// <summary>
        /// Only the name of an authorized person.
        /// </summary>
        private static ICollection<Expression<Func<object>>> PessoaAutorizadaNomeExpressionList
        {
            get
            {
                PessoaAutorizadaVO pessoaAutorizadaVO = new PessoaAutorizadaVO();

                pessoaAutorizadaNomeExpressionList = pessoaAutorizadaNomeExpressionList ?? ExpressionList.New
                (
                    () => pessoaAutorizadaVO.Nome

                );

                return pessoaAutorizadaNomeExpressionList;

            }
        }

        /// <summary>
        /// Key-only selector for a person record.
        /// </summary>
        private static ICollection<Expression<Func<object>>> PessoaIdExpressionList
        {
            get
            {
                PessoaVO pessoaVO = new PessoaVO();

                pessoaIdExpressionList = pessoaIdExpressionList ?? ExpressionList.New
                (
                    () => pessoaVO.Id

                );

                return pessoaIdExpressionList;

            }
        }

        /// <summary>
        /// The same address fields as the client view list, but rooted directly at a person
        /// address. It therefore has no client id, name or document fields.
        /// </summary>
        private static ICollection<Expression<Func<object>>> PessoaEnderecoExpressionList
        {
            get
            {
                PessoaEnderecoVO pessoaEnderecoVO = new PessoaEnderecoVO();

                pessoaEnderecoExpressionList = pessoaEnderecoExpressionList ?? ExpressionList.New
                (
                    () => pessoaEnderecoVO.EnderecoTipo.Id,
                    () => pessoaEnderecoVO.EnderecoTipo.Descricao,
                    () => pessoaEnderecoVO.Cep,
                    () => pessoaEnderecoVO.Descricao,
                    () => pessoaEnderecoVO.Numero,
                    () => pessoaEnderecoVO.Complemento,
                    () => pessoaEnderecoVO.Distrito,
                    () => pessoaEnderecoVO.Bairro.Id,
                    () => pessoaEnderecoVO.Bairro.Nome,
                    () => pessoaEnderecoVO.Municipio.Id,
                    () => pessoaEnderecoVO.Municipio.Nome,
                    () => pessoaEnderecoVO.Municipio.Sigla
                );

                return pessoaEnderecoExpressionList;

            }
        }

        /// <summary>
        /// The seller key plus legal name and nickname, reached through the physical-person record
        /// to the person.
        /// </summary>
        private static ICollection<Expression<Func<object>>> VendedorNomeExpressionList
        {
            get
            {
                VendedorVO vendedorVO = new VendedorVO();

                vendedorNomeExpressionList = vendedorNomeExpressionList ?? ExpressionList.New
                (
                    () => vendedorVO.Id,
                    () => vendedorVO.PessoaFisica.Pessoa.NomeRazao,
                    () => vendedorVO.PessoaFisica.Pessoa.ApelidoFantasia
                );

                return vendedorNomeExpressionList;

            }
        }

        /// <summary>
        /// Only the supervisor's general maximum discount.
        /// </summary>
        private static ICollection<Expression<Func<object>>> SupervisorDescontoMaximoGeralExpressionList
        {
            get
            {
                SupervisorOperacionalVO supervisor = new SupervisorOperacionalVO();

                supervisorDescontoMaximoGeralExpressionList = supervisorDescontoMaximoGeralExpressionList ?? ExpressionList.New
                (
                    () => supervisor.DescontoMaximoGeral
                );

                return supervisorDescontoMaximoGeralExpressionList;

            }
        }

        /// <summary>
        /// The conditional's key, its state and its RetornoCondicional value together.
        /// </summary>
        private static ICollection<Expression<Func<object>>> CondicionalEstadoExpressionList
        {
            get
            {
                CondicionalVO condicionalVO = new CondicionalVO();

                condicionalEstadoExpressionList = condicionalEstadoExpressionList ?? ExpressionList.New
                (
                    () => condicionalVO.Id,
                    () => condicionalVO.Estado,
                    () => condicionalVO.RetornoCondicional
                );

                return condicionalEstadoExpressionList;

            }
        }

        /// <summary>
        /// Calls base.OnPreInit first so that the inherited setup runs before the grid call below.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Passes the request's Context to a static method on UcGridPanel. This runs for each
            // request during pre-init, which comes before control initialization in the page
            // lifecycle.
            UcGridPanel.SetLockingGridView(Context);
        }
    }
}
