/*
 * Lookup helpers for the PDV integrator that read registration data such as clients, addresses,
 * municipalities, fuel nozzles, CFOPs, packaging and cash-register openings. Most lookups follow
 * one pattern: a fresh entity instance serves as the query alias, a default projection of property
 * expressions is built only when the caller passes none, and a criteria on ids or fields is handed
 * to the entity manager, EntityUtils or another business class. The caller supplies and owns the
 * IEntityManager for every query. The NewXLoaded methods take no entity manager and only wrap
 * EntityUtils.NewLoaded around a given id. Some lookups throw InvalidOperationException with a
 * message for the operator instead of returning null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Base;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.NFe.Model.Enums;
using Veltatec.Serialization;
using log4net;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Cadastros.EFD;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.PostoCombustivel;
using System.Web;
using Veltatec.NFe.Util;
using PelnoDex.PDV.Web.Controllers;
using System.Web.Http;
using System.Net.Http;
using System.Web.Http.Results;
using Veltatec.Integrator.Lib;
using PelnoDex.Business.Cadastros.Atendimento;
using Veltatec.Data;


namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class PelnoDexIntegratorBusiness
    {
        /// <summary>
        /// Only the default projection is decided here; the actual query is done by
        /// ClienteBusiness. The default reads the person's id, name, CPF/CNPJ, RG/IE and
        /// IeProdutor, so callers that need other fields must pass their own list.
        /// </summary>
        public static ClienteVW GetClienteByPessoa(IEntityManager em, PessoaVO pessoa, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            // This instance is never filled here; the lambdas below only use it to name the
            // properties to load.
            var cliente = new ClienteVW();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => cliente.Pessoa.Id,
                    () => cliente.Pessoa.NomeRazao,
                    () => cliente.Pessoa.CpfCnpj,
                    () => cliente.Pessoa.RgIe,
                    () => cliente.Pessoa.IeProdutor
                );
            }

            return ClienteBusiness.GetClienteByPessoa(em, pessoa, expressions);
        }

        /// <summary>
        /// Fetches the generic consumer client set in the company preferences. A null result is
        /// turned into an exception, so callers never receive null from this method.
        /// </summary>
        public static ClienteVW GetClienteConsumidor(IEntityManager em, EmpresaVO empresa, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var cliente = new ClienteVW();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => cliente.Pessoa.Id,
                    () => cliente.Pessoa.NomeRazao
                );
            }

            // The false argument is passed through unchanged to the preference lookup.
            cliente = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(em, empresa, expressions, false);

            if (cliente == null)
            {
                throw new InvalidOperationException("Cliente consumidor inválido no Sistema Gestor.");
            }

            return cliente;
        }

        /// <summary>
        /// Narrows the consumer lookup to the Id column alone. If that lookup loads the client but
        /// leaves Id empty, reading Id.Value throws InvalidOperationException, as it does for any
        /// empty nullable.
        /// </summary>
        public static double GetClienteConsumidorId(IEntityManager em, EmpresaVO empresa)
        {
            var cliente = new ClienteVW();

            // The lambda captures the variable cliente, not the instance, so reassigning it here
            // does not affect the projection that was already built.
            cliente = GetClienteConsumidor(em, empresa, ExpressionList.New(() => cliente.Id));

            return (double)cliente.Id.Value;
        }

        /// <summary>
        /// Lists every address of the client's person. Both the client and its Pessoa must be
        /// non-null before the Pessoa.Id filter can be built, which is why they are checked first.
        /// </summary>
        public static IList<PessoaEnderecoVO> GetPessoaEnderecosByCliente(IEntityManager em, ClienteVW cliente, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            if (cliente == null || cliente.Pessoa == null)
            {
                throw new InvalidOperationException("Cliente inválido no Sistema Gestor.");
            }

            var pessoaEndereco = new PessoaEnderecoVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                     () => pessoaEndereco.Descricao,
                     () => pessoaEndereco.Numero,
                     () => pessoaEndereco.Bairro.Nome,
                     () => pessoaEndereco.Complemento,
                     () => pessoaEndereco.Cep,
                     () => pessoaEndereco.Padrao,
                     () => pessoaEndereco.EnderecoTipo.Descricao,
                     () => pessoaEndereco.Municipio.Id,
                     () => pessoaEndereco.Municipio.Nome,
                     () => pessoaEndereco.Municipio.Sigla
               );
            }

            // Ordering is by Padrao and then by Id, so addresses that share the same Padrao value
            // come out in creation-id order.
            return em.GetAllList<PessoaEnderecoVO>(
                pessoaEndereco,
                OrderBy.NewArray(
                    () => pessoaEndereco.Padrao,
                    () => pessoaEndereco.Id
                ),
                expressions,
                DetachedCriteria.New(() => pessoaEndereco.Pessoa.Id == cliente.Pessoa.Id)
            );
        }

        /// <summary>
        /// A single-row lookup by id that by default projects id, name and sigla. The result is
        /// whatever GetEntityByCriteria returns when no row matches.
        /// </summary>
        public static MunicipioVO GetMunicipio(IEntityManager em, double municipioId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var municipio = new MunicipioVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => municipio.Id,
                    () => municipio.Nome,
                    () => municipio.Sigla
                );
            }

            municipio = EntityUtils.GetEntityByCriteria<MunicipioVO>(
                em,
                municipio,
                expressions,
                DetachedCriteria.New(() => municipio.Id == municipioId)
            );

            return municipio;
        }

        /// <summary>
        /// Builds a PontoVendaVO from the id without any IEntityManager, so it can be assigned as a
        /// reference without reading the whole record.
        /// </summary>
        public static PontoVendaVO NewPontoVendaLoaded(object pontoVendaId)
        {
            return EntityUtils.NewLoaded<PontoVendaVO>(pontoVendaId);
        }

        /// <summary>
        /// The default projection holds only the Id, so the result mostly serves to confirm that
        /// the point of sale exists.
        /// </summary>
        public static PontoVendaVO GetPontoVenda(IEntityManager em, double pontoVendaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var pontoVenda = new PontoVendaVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => pontoVenda.Id
                );
            }

            pontoVenda = EntityUtils.GetEntityByCriteria<PontoVendaVO>(
                em,
                pontoVenda,
                expressions,
                DetachedCriteria.New(() => pontoVenda.Id == pontoVendaId)
            );

            return pontoVenda;
        }

        public static CanalVendaVO NewCanalVendaLoaded(object canalVendaId)
        {
            return EntityUtils.NewLoaded<CanalVendaVO>(canalVendaId);
        }

        public static EntregadorVO NewEntregadorLoaded(object entregadorId)
        {
            return EntityUtils.NewLoaded<EntregadorVO>(entregadorId);
        }

        /// <summary>
        /// The nozzle is matched by its own id and by the empresa of its tanque, so a nozzle id
        /// that belongs to a tanque of another empresa is not returned by these criteria. The
        /// default projection includes Tanque.Id so callers can reach the tank.
        /// </summary>
        public static PostoCombustivelBombaBicoVO GetBombaBico(IEntityManager em, double empresaId, double bicoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var bombaBico = new PostoCombustivelBombaBicoVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => bombaBico.Id,
                    () => bombaBico.Tanque.Id
                );
            }

            return EntityUtils.GetEntityByCriteria<PostoCombustivelBombaBicoVO>(
                em,
                bombaBico,
                expressions,
                DetachedCriteria.New(() => bombaBico.Tanque.Empresa.Id == empresaId, () => bombaBico.Id == bicoId)
            );
        }

        /// <summary>
        /// Looks up a fueling record by id and by default projects only its Id.
        /// </summary>
        public static AbastecimentoVO GetAbastecimento(IEntityManager em, double abastecimentoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var abastecimentoElretecVO = new AbastecimentoVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => abastecimentoElretecVO.Id
                );
            }

            return EntityUtils.GetEntityByCriteria<AbastecimentoVO>(
                em,
                abastecimentoElretecVO,
                expressions,
                DetachedCriteria.New(() => abastecimentoElretecVO.Id == abastecimentoId)
            );
        }

        /// <summary>
        /// Finds a person by exact CPF/CNPJ, further narrowed by IeProdutor when one is given. It
        /// returns null when nothing matches and throws when more than one person matches.
        /// </summary>
        public static PessoaVO GetPessoaByCpfCnpj(IEntityManager em, string cpfCnpj, string ieProdutor, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var pessoa = new PessoaVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => pessoa.Id,
                    () => pessoa.NomeRazao,
                    () => pessoa.CpfCnpj
                );
            }

            // The IeProdutor restriction is added only for a non-empty value; with null or an
            // empty string every person sharing the document number is a candidate.
            var query = DetachedCriteria.New(() => (pessoa.CpfCnpj == cpfCnpj));

            if (!string.IsNullOrEmpty(ieProdutor))
            {
                query.Add(() => pessoa.IeProdutor == ieProdutor);
            }

            var pessoas = em.GetAllArray<PessoaVO>(
                pessoa,
                expressions,
                query
            );

            // The label in the message comes from the length of the document: "12345678901" has 11
            // characters and is reported as CPF, while any other length, such as 14 digits, is
            // reported as CNPJ. The input is formatted before it is shown to the operator.
            if (pessoas.Length > 1)
            {
                throw new InvalidOperationException(
                    string.Format("{0} '{1}' com duplicidade.{2}Verifique o cadastro no Sistema Gestor.",
                        cpfCnpj.Length == 11 ? "CPF" : "CNPJ", FormaterUtils.FormatCpfCnpj(cpfCnpj), NewLine(1)));
            }

            // The count is checked just above, so FirstOrDefault gives either the only match or
            // null.
            return pessoas.FirstOrDefault();
        }

        public static EfdCfopVO GetCfop(IEntityManager em, string cfopId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            if (string.IsNullOrEmpty(cfopId))
            {
                cfopId = "5102";
            }

            var cfop = new EfdCfopVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => cfop.Id,
                    () => cfop.IsForaUF
                );
            }

            return EntityUtils.GetEntityByCriteria<EfdCfopVO>(
                em,
                cfop,
                expressions,
                DetachedCriteria.New(() => cfop.Id == ConvertibleUtils.ToDouble(cfopId))
            );
        }

        /// <summary>
        /// Prefers the cost center that the company preferences set for voucher sales. When that
        /// one is null, it falls back to the cost center for cash sales, which may itself be null.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoVendaVale(IEntityManager em, EmpresaVO empresa)
        {
            var cc = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaVale(em, empresa);

            return cc ?? PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaDinheiro(em, empresa);
        }

        /// <summary>
        /// The default projection brings the packaging id and its product id, enough to link an
        /// item to its product.
        /// </summary>
        public static ProdutoEmbalagemVO GetProdutoEmbalagem(IEntityManager em, double produtoEmbalagemId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var produtoEmbalagem = new ProdutoEmbalagemVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => produtoEmbalagem.Id,
                    () => produtoEmbalagem.Produto.Id
               );
            }

            return EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>(
                em,
                produtoEmbalagem,
                expressions,
                DetachedCriteria.New(() => produtoEmbalagem.Id == produtoEmbalagemId)
            );
        }

        /// <summary>
        /// Builds a reference ProdutoEmbalagemVO from an id with no IEntityManager.
        /// </summary>
        public static ProdutoEmbalagemVO NewProdutoEmbalagemLoaded(object produtoEmbalagemId)
        {
            return EntityUtils.NewLoaded<ProdutoEmbalagemVO>(produtoEmbalagemId);
        }

        /// <summary>
        /// Unlike the other lookups there is no default projection, so the caller must always pass
        /// expressions. The row is selected by the combination of empresa, price table and
        /// packaging ids.
        /// </summary>
        public static ProdutoConsultaVW GetProdutoConsulta(IEntityManager em, double emrpesaId, double tabelaPrecoId, double produtoEmbalagemId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions)
        {
            var produtoConsulta = new ProdutoConsultaVW();

            produtoConsulta = EntityUtils.GetEntityByCriteria<ProdutoConsultaVW>(
                em,
                produtoConsulta,
                expressions,
                DetachedCriteria.New(() => produtoConsulta.Empresa.Id == emrpesaId,
                    () => produtoConsulta.TabelaPreco.Id == tabelaPrecoId,
                    () => produtoConsulta.ProdutoEmbalagem.Id == produtoEmbalagemId
                )
            );

            return produtoConsulta;
        }

        /// <summary>
        /// The model code is passed as a string and used directly as the key of the loaded
        /// reference.
        /// </summary>
        public static NotaFiscalModeloVO NewNotaFiscalModeloLoaded(string modelo)
        {
            return EntityUtils.NewLoaded<NotaFiscalModeloVO>(modelo);
        }

        public static ProdutoAdicionalCategoriaItemVO NewProdutoAdicionalCategoriaItemLoaded(object produtoAdicionalCategoriaItemId)
        {
            return EntityUtils.NewLoaded<ProdutoAdicionalCategoriaItemVO>(produtoAdicionalCategoriaItemId);
        }

        /// <summary>
        /// Convenience overload that marks the CFOP as not ForaUF.
        /// </summary>
        public static EfdCfopVO NewCfoploLoaded(object cfopId)
        {
            return NewCfoploLoaded(cfopId, false);
        }

        /// <summary>
        /// Sets IsForaUF on the in-memory object only, without any IEntityManager, so the flag
        /// carries whatever the caller states rather than what is stored for that CFOP.
        /// </summary>
        public static EfdCfopVO NewCfoploLoaded(object cfopId, bool isForaUF)
        {
            var cfop = EntityUtils.NewLoaded<EfdCfopVO>(cfopId);
            cfop.IsForaUF = isForaUF;
            return cfop;
        }

        /// <summary>
        /// Searches for the NFe message that mentions "procon" in its Descricao or in its
        /// Observacao, and projects only Observacao.
        /// </summary>
        public static MensagemNFeVO GetMensagemNFeProcon(IEntityManager em)
        {
            var mensagemNFeProconElretec = new MensagemNFeVO();
            var query = new DetachedCriteria();
            // Each conjunction holds a single LIKE and both go into the disjunction, which gives
            // Descricao LIKE '%procon%' OR Observacao LIKE '%procon%'.
            query.Disjunction = Restrictions.Disjunction();

            var conjunction = Restrictions.Conjunction();
            conjunction.Add(() => mensagemNFeProconElretec.Descricao.IsLike(string.Format("%{0}%", "procon")));
            query.Disjunction.Add(conjunction);

            conjunction = Restrictions.Conjunction();
            conjunction.Add(() => mensagemNFeProconElretec.Observacao.IsLike(string.Format("%{0}%", "procon")));
            query.Disjunction.Add(conjunction);

            // The query is ordered by Id and called with 0 and 1, and FirstOrDefault returns null
            // when no message matches.
            mensagemNFeProconElretec = em.Query(
                mensagemNFeProconElretec,
                ExpressionList.New(
                    () => mensagemNFeProconElretec.Observacao
                ),
                query,
                OrderBy.New(() => mensagemNFeProconElretec.Id), 0, 1).ToArray<MensagemNFeVO>().FirstOrDefault();

            return mensagemNFeProconElretec;
        }

        /// <summary>
        /// Finds the PDV opening of the given register that has not been closed yet, through
        /// RegistradoraBusiness. The alias instance is declared inside the if block because only
        /// the default projection needs it.
        /// </summary>
        public static RegistradoraAberturaVO GetRegistradoraAberturaNaoEncerradaPorRegistradora(IEntityManager em, FinanceiroRegistradoraVO registradora, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            if (expressions == null)
            {
                var registradoraAberturaElretec = new RegistradoraAberturaVO();

                // The default projection includes the opening date, time, initial balance and the
                // user, IP and machine name of the opening, plus the register's id and
                // description.
                expressions = ExpressionList.New(
                    () => registradoraAberturaElretec.Id,
                    () => registradoraAberturaElretec.DataAbertura,
                    () => registradoraAberturaElretec.HoraAbertura,
                    () => registradoraAberturaElretec.SaldoInicial,
                    () => registradoraAberturaElretec.UsuarioAbertura.Id,
                    () => registradoraAberturaElretec.Registradora.Id,
                    () => registradoraAberturaElretec.Registradora.Descricao,
                    () => registradoraAberturaElretec.IpAbertura,
                    () => registradoraAberturaElretec.NomePcAbertura
                );
            }

            return RegistradoraBusiness.GetRegistradoraAberturaPdvNaoEncerradaPorRegistradora(
                em,
                registradora,
                expressions);
        }

        /// <summary>
        /// Passes the movement date and an optional opening id straight to RegistradoraBusiness,
        /// with null as the final argument.
        /// </summary>
        public static RegistradoraAberturaVO GetRegistradoraAbertura(IEntityManager em, FinanceiroRegistradoraVO registradora, DateTime dataMovimento, double? aberturaId)
        {
            return RegistradoraBusiness.GetRegistradoraAberturaPdv(em, registradora, dataMovimento, aberturaId, null);
        }

        /// <summary>
        /// Same delegation as above for the closing lookup, which adds the opening date and initial
        /// balance as parameters and passes null as the final argument.
        /// </summary>
        public static RegistradoraAberturaVO GetRegistradoraAberturaEncerramento(IEntityManager em, FinanceiroRegistradoraVO registradora, DateTime dataAbertura, decimal saldoInicial, double? aberturaId)
        {
            return RegistradoraBusiness.GetRegistradoraAberturaEncerramentoPdv(em, registradora, dataAbertura, saldoInicial, aberturaId, null);
        }
    }
}
