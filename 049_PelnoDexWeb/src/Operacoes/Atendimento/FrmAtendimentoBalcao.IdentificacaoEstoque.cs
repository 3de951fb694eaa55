/*
 * Holds the counter-service screen's customer identification and the checks run before a product
 * or service line is added. Customer identification reads a CPF/CNPJ, name and address from the
 * form. Inside one transaction it creates or reuses the person, creates the client and default
 * address, and stamps the address onto the current service record, identified by the key in
 * HiddenAtendimento. Product and service checks throw exceptions that the caller shows to the
 * user, and each one clears hiddenTipoFinalizacao on the way out.
 * VerificarProdutoEstoqueLiberacoes must run VerificarProdutoEstoque first, because that call
 * fills the shared produtoConsulta field that the stock and discount approval rules then read.
 */
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Pessoa;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Transactions;
using System.Web.UI;
using Veltatec.Mobile.Coletor.Domain;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Services;
using Newtonsoft.Json;
using Ext.Net;
using PelnoDex.Business.Cadastros.Cliente;
using Newtonsoft.Json.Linq;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao : WPGenerica
    {
        /// <summary>
        /// Validates the identification form, then persists person, client and address in a single
        /// transaction and writes the client and address onto the service record. Any failure,
        /// validation included, is shown as an application error after the record's address fields
        /// are cleared.
        /// </summary>
        private void btnConfirmarIdentificacaoCliente_Click(object sender, DirectEventArgs e)
        {
            try
            {
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
                PessoaVO pessoaNovaOuExistente = null;

                // Loaded before any validation so it can serve as the fallback client when no
                // CPF/CNPJ is typed.
                ClienteVW clienteConsumidorGeral = PreferenciaEmpresaClienteBusiness.
                    GetClienteConsumidorGeral(empresa);

                // True means only the address is written to the service record and no person or
                // client is created.
                bool isOnlyCliente = false;

                string clienteDescricao = txtClienteDescricaoIdentificacao.Text;
                string cpfCnpj = StringUtils.OnlyNumericChars(txtCpfCnpjIdentificacao.Text);

                if (StringUtils.IsEmpty(cpfCnpj))
                {
                    isOnlyCliente = true;
                }
                else
                {
                    if (!ValidatorHelper.ValidarCnpjCpf(cpfCnpj))
                    {
                        txtCpfCnpjIdentificacao.Focus();
                        throw new Exception("CPF/CNPJ inválido.");
                    }

                    ClienteVO clienteExistentePorCpfCnpj = new ClienteVO();

                    // A CPF/CNPJ already tied to a client is rejected outright, so each document
                    // maps to at most one client through this screen.
                    clienteExistentePorCpfCnpj = EntityUtils.GetFirst(clienteExistentePorCpfCnpj, ClienteIdExpressionList,
                        DetachedCriteria.New(
                            () => clienteExistentePorCpfCnpj.Pessoa.CpfCnpj == cpfCnpj));

                    if (clienteExistentePorCpfCnpj != null)
                    {
                        txtCpfCnpj.Focus();
                        throw new Exception("O CPF/CNPJ já pertence à um cliente.");
                    }

                    if (StringUtils.IsEmpty(clienteDescricao))
                    {
                        txtClienteDescricaoIdentificacao.Focus();
                        throw new Exception("Nome vazio.");
                    }

                    pessoaNovaOuExistente = new PessoaVO();

                    // A person with this document may exist without a client; if found it is
                    // reused, otherwise the variable stays null and a new person is built inside
                    // the transaction.
                    pessoaNovaOuExistente = EntityUtils.GetFirst(pessoaNovaOuExistente, PessoaIdExpressionList,
                        DetachedCriteria.New(
                            () => pessoaNovaOuExistente.CpfCnpj == cpfCnpj));
                }

                // The record is not fetched: it carries only the key from the hidden field, and
                // the Save call below names exactly which properties to write, so other columns of
                // the service record are left untouched.
                var atendimento = new AtendimentoVO();
                atendimento.SetPrimaryKey(HiddenAtendimento.StatelessValue.FormatString());
                atendimento.MakeLoaded();

                string cep = StringUtils.OnlyNumericChars(txtCep.Text);
                string endereco = txtEndereco.Text;
                string numero = txtNumero.Text;
                string complemento = StringUtils.GetNullIfEmpty(txtComplemento.Text);
                string distrito = StringUtils.GetNullIfEmpty(txtDistrito.Text);
                BairroVO bairro = txtBairro.GetEntityOnlyWithKeys<BairroVO>();
                MunicipioVO municipio = txtMunicipio.GetEntityOnlyWithKeys<MunicipioVO>();

                // Address fields are required in both paths, including the consumer-only path with
                // no CPF/CNPJ, because they are always copied onto the service record.
                if (StringUtils.IsEmpty(cep))
                {
                    txtCep.Focus();
                    throw new Exception("CEP vazio.");
                }

                if (StringUtils.IsEmpty(endereco))
                {
                    txtEndereco.Focus();
                    throw new Exception("Endereço vazio.");
                }

                if (StringUtils.IsEmpty(numero))
                {
                    txtNumero.Focus();
                    throw new Exception("Número vazio.");
                }

                if (bairro == null)
                {
                    txtBairro.Focus();
                    throw new Exception("Bairro inválido.");
                }

                if (municipio == null)
                {
                    txtMunicipio.Focus();
                    throw new Exception("Município inválido.");
                }

                // Person, subtype row, client, address and service-record update share this entity
                // manager, so a failure at any step rolls all of them back together.
                using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        if (!isOnlyCliente)
                        {
                            bool possuiEnderecoPadrao = false;

                            // Only a brand-new person gets the default values below; an existing
                            // person keeps its data and is only checked for a default address.
                            if (pessoaNovaOuExistente == null)
                            {
                                pessoaNovaOuExistente = new PessoaVO();
                                pessoaNovaOuExistente.NomeRazao = clienteDescricao;
                                pessoaNovaOuExistente.CpfCnpj = cpfCnpj;
                                pessoaNovaOuExistente.RgIe = "0";
                                pessoaNovaOuExistente.IndicadorIe = PessoaIndicadorIeEnum.NaoContribuinte;
                                pessoaNovaOuExistente.DataInclusao = DateTime.Now;
                                pessoaNovaOuExistente.DataAlteracao = DateTime.Now;

                                // The CPF test runs first; a document that fails it but passes the
                                // combined CPF/CNPJ check is treated as a company. Each branch
                                // saves the person before the subtype row that references it.
                                if (ValidatorHelper.ValidarCpf(cpfCnpj))
                                {
                                    pessoaNovaOuExistente.TipoPessoa = "F";

                                    entityManager.Save(pessoaNovaOuExistente);

                                    entityManager.Save(new PessoaFisicaVO()
                                    {
                                        Pessoa = pessoaNovaOuExistente,
                                        Sexo = "M",
                                    });
                                }
                                else if (ValidatorHelper.ValidarCnpjCpf(cpfCnpj))
                                {
                                    pessoaNovaOuExistente.TipoPessoa = "J";
                                    pessoaNovaOuExistente.IndicadorIe = PessoaIndicadorIeEnum.ICMSPagamentoAVista;

                                    entityManager.Save(pessoaNovaOuExistente);

                                    entityManager.Save(new PessoaJuridicaVO()
                                    {
                                        Pessoa = pessoaNovaOuExistente,
                                    });
                                }
                                else
                                {
                                    throw new Exception("CPF/CNPJ inválido.");
                                }
                            }
                            else
                            {
                                // An existing person who already has a default address keeps it;
                                // otherwise a new default address is added from the form. For a
                                // new person this flag stays false, so the address is always
                                // added.
                                possuiEnderecoPadrao = PessoaBusiness.GetEnderecoPadrao(entityManager, pessoaNovaOuExistente) != null;
                            }

                            var cliente = new ClienteVO();
                            cliente.Pessoa = pessoaNovaOuExistente;

                            entityManager.Save(cliente);

                            atendimento.Cliente = cliente;

                            txtCliente.SearchEntityWithoutSearch(cliente);

                            if (!possuiEnderecoPadrao)
                            {
                                var enderecoVO = new PessoaEnderecoVO();
                                enderecoVO.Pessoa = pessoaNovaOuExistente;
                                enderecoVO.Cep = cep;
                                enderecoVO.Descricao = endereco;
                                enderecoVO.Numero = numero;
                                enderecoVO.Complemento = complemento;
                                enderecoVO.Distrito = distrito;
                                enderecoVO.Bairro = bairro;
                                enderecoVO.Municipio = municipio;
                                enderecoVO.Padrao = true;

                                entityManager.Save(enderecoVO);
                            }
                        }

                        // When no client was created, the record falls back to the
                        // consumer-general client loaded at the start. Because the record is a
                        // key-only instance, its client is null before this point.
                        atendimento.Cliente = atendimento.Cliente ?? clienteConsumidorGeral;
                        atendimento.EnderecoCep = cep;
                        atendimento.EnderecoLogradouro = endereco;
                        atendimento.EnderecoNumero = numero;
                        atendimento.EnderecoComplemento = complemento;
                        atendimento.EnderecoDistrito = distrito;
                        atendimento.EnderecoBairro = bairro;
                        atendimento.EnderecoMunicipio = municipio;

                        // Only the client and the seven address properties listed here are written
                        // to the service record.
                        entityManager.Save(atendimento, () => atendimento.Cliente, () => atendimento.EnderecoCep, () => atendimento.EnderecoLogradouro,
                            () => atendimento.EnderecoNumero, () => atendimento.EnderecoComplemento, () => atendimento.EnderecoDistrito,
                            () => atendimento.EnderecoBairro, () => atendimento.EnderecoMunicipio);

                        entityManager.CommitTransaction();

                        // Runs after the commit, so the client lookup shows the persisted client,
                        // or the consumer-general one on the consumer-only path.
                        txtCliente.SearchEntity(atendimento.Cliente);

                        ControlUtils.ShowNotification("Cliente cadastrado com sucesso.",
                            icon: Icon.Information);

                        windowCliente.Hide();
                    }
                    catch (Exception ex)
                    {
                        // Undoes every save made in this transaction before the exception passes
                        // to the outer handler.
                        entityManager.RollbackTransaction();
                        throw ex;
                    }
                }

                // Runs only after a successful commit, outside the transaction. An exception here
                // still reaches the outer catch, which clears the address fields even though the
                // client data is already committed.
                ExcluirEAtualizarTodosFaturamentosNaoGeradosEAtualizarInterface(true);
            }
            catch (Exception ex)
            {
                // Clears the address on the service record so a failed identification does not
                // leave a partial address behind.
                LimparEnderecoDoAtendimento();
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Nulls all seven address fields of the current service record in its own save operation,
        /// separate from the rolled-back transaction above. It uses the same key-only instance and
        /// property-list approach as the identification handler.
        /// </summary>
        private void LimparEnderecoDoAtendimento()
        {
            var atendimento = new AtendimentoVO();
            atendimento.SetPrimaryKey(HiddenAtendimento.StatelessValue.FormatString());
            atendimento.MakeLoaded();

            atendimento.EnderecoCep = null;
            atendimento.EnderecoLogradouro = null;
            atendimento.EnderecoNumero = null;
            atendimento.EnderecoComplemento = null;
            atendimento.EnderecoDistrito = null;
            atendimento.EnderecoBairro = null;
            atendimento.EnderecoMunicipio = null;

            atendimento.SaveSingleOperation(() => atendimento.EnderecoCep, () => atendimento.EnderecoLogradouro, () => atendimento.EnderecoNumero,
                () => atendimento.EnderecoComplemento, () => atendimento.EnderecoDistrito, () => atendimento.EnderecoBairro,
                () => atendimento.EnderecoMunicipio);
        }

        /// <summary>
        /// Failures from saving are shown as a notification instead of the application-error dialog
        /// used by the identification handler.
        /// </summary>
        private void btnSalvarAtendimento_Click(object sender, DirectEventArgs e)
        {
            try
            {
                SaveAtendimento();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Wraps the service checks so that any failure also resets the chosen finalization type;
        /// the bare throw keeps the original exception and stack.
        /// </summary>
        protected void VerificarServicoEstoqueLiberacoes()
        {
            try
            {
                VerificarServicoEstoque();
            }
            catch
            {
                hiddenTipoFinalizacao.StatelessValue = null;
                throw;
            }
        }

        /// <summary>
        /// Runs the basic product checks, then decides which supervisor approvals the new quantity
        /// and discount require. Approvals are queued on OperacaoLiberacaoControl instead of
        /// throwing, so the caller can ask for them afterwards.
        /// </summary>
        protected void VerificarProdutoEstoqueLiberacoes()
        {
            try
            {
                VerificarProdutoEstoque();

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

                decimal itemQuantidade = txtProdutoQuantidade.GetDecimalValue();

                // Reloads the record with client and seller, which the missing-product log below
                // needs.
                this.Atendimento = this.Atendimento.FillEntity(AtendimentoClienteVendedorExpressionList);

                AtendimentoItemVO atendimentoItemSelecionado = new AtendimentoItemVO();

                // The selected grid line is the one being edited, if any; only its discount and
                // quantity are loaded.
                atendimentoItemSelecionado = gridAtendimentoItens.GridPanel.GetSelectedEntity<AtendimentoItemVO>(
                    ExpressionList.New(() => atendimentoItemSelecionado.DescontoProdutoValor,
                    () => atendimentoItemSelecionado.Quantidade));

                bool realizarAtendimentoSemEstoque =
                    PreferenciaEmpresaAtendimentoBusiness.IsRealizarAtendimentoSemEstoque(empresa);

                bool pedirSupervisorChecarEstoqueEmbalagensAtendimentosAbertos = PreferenciaEmpresaAtendimentoBusiness.IsPedirSupervisorChecarEstoqueEmbalagensAtendimentoAbertos(empresa);

                decimal produtosEmAbertos = 0;

                // When the company checks open quantities, units already sitting in other open
                // service records count against current stock.
                if (pedirSupervisorChecarEstoqueEmbalagensAtendimentosAbertos)
                {
                    produtosEmAbertos = AtendimentoBusiness.
                        AtendimentoItensEmAbertoCount(empresa, produtoConsulta.ProdutoEmbalagem);

                    // The edited line's own quantity is already among the open units and is being
                    // replaced by the typed quantity, so it is removed to avoid counting it twice.
                    // With no selection the null-conditional comparison is false and nothing is
                    // subtracted.
                    if (atendimentoItemSelecionado?.Quantidade > 0)
                    {
                        produtosEmAbertos -= atendimentoItemSelecionado.Quantidade;
                    }
                }

                // Example: stock 10, typed quantity 3, open units 8 gives 10 - (3 + 8) = -1, which
                // is below zero and triggers the shortage path. Without the open-units preference,
                // open units stay 0 and only 10 - 3 is tested.
                if (produtoConsulta.EstoqueAtual - (itemQuantidade + produtosEmAbertos) < 0)
                {
                    // The shortage log depends on a per-user preference and is written even when
                    // the company allows selling without stock.
                    if (PreferenciaUsuarioEstoqueBusiness.IsGerarLogProdutoEmFalta(PageUtils.GetEmpresaLogada(Page), usuario))
                    {
                        EstoqueBusiness.GerarLogProdutoEmFalta(
                            Atendimento, produtoConsulta.ProdutoEmbalagem, produtoConsulta.EstoqueAtual, itemQuantidade,
                            usuario, Atendimento.Cliente, Atendimento.Vendedor);
                    }

                    // An approval is required only when the company does not allow selling without
                    // stock. The variant chosen depends on whether open quantities were included,
                    // and it receives the stock already reduced by them.
                    if (realizarAtendimentoSemEstoque == false)
                    {
                        if (pedirSupervisorChecarEstoqueEmbalagensAtendimentosAbertos)
                        {
                            OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.
                                ProdutoSemEstoqueComputandoEmAbertos(produtoConsulta.ProdutoEmbalagem, produtoConsulta.EstoqueAtual - produtosEmAbertos, itemQuantidade, produtosEmAbertos));
                        }
                        else
                        {
                            OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.
                                ProdutoSemEstoque(produtoConsulta.ProdutoEmbalagem, produtoConsulta.EstoqueAtual, itemQuantidade));
                        }
                    }
                }

                decimal descontoTotalPercentual = GetProdutoDescontoTotalPercentual();

                // Because && binds tighter than ||, approval is needed when the discount exceeds
                // the product's maximum, or when any discount above zero is given on a product
                // with an active promotion. Example: maximum 5, discount 3 and promotion active
                // triggers it; the same discount without a promotion does not.
                if (
                    descontoTotalPercentual > produtoConsulta.ProdutoEmbalagem.Produto.DescontoMaximoNaVendaPercentual
                    ||
                    (descontoTotalPercentual > 0) && (produtoConsulta.IsPromocaoAtiva)
                    )
                {
                    OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.
                        ProdutoEmbalagemDescontoMaximoAtingido(
                            produtoConsulta.ProdutoEmbalagem, produtoConsulta.ProdutoEmbalagem.Produto.DescontoMaximoNaVendaPercentual, descontoTotalPercentual));
                }
            }
            catch
            {
                hiddenTipoFinalizacao.StatelessValue = null;
                throw;
            }
        }

        /// <summary>
        /// Checks that the service lookup is loaded, client and seller are chosen, the resulting
        /// quantity is positive and the net price matches the discount. The first failure throws,
        /// after the finalization type is reset.
        /// </summary>
        protected void VerificarServicoEstoque()
        {
            try
            {
                if (!txtServicoConsulta.IsPopulated)
                {
                    txtServicoConsulta.Focus();
                    throw new Exception("A seleção do serviço está incompleta, é necessário carregar o serviço escolhido.");
                }

                var cliente = txtCliente.GetEntityOnlyWithKeys<ClienteVO>();

                if (cliente == null)
                {
                    throw new Exception("Selecione um cliente antes de incluir/editar serviços.");
                }

                var vendedor = txtVendedor.GetEntityOnlyWithKeys<VendedorVO>();

                if (vendedor == null)
                {
                    throw new Exception("Selecione um vendedor antes de incluir/editar serviços.");
                }

                // Reuses the service already held in the field and queries only when it is null.
                servicoConsulta = servicoConsulta ?? GetServicoConsulta();

                if (servicoConsulta == null)
                    throw new Exception("Selecione um serviço.");

                decimal servicoQuantidade = txtServicoQuantidade.GetDecimalValue();

                bool manterJanelaAberta = chkManterJanela.Checked;
                bool isEdicao = !StringUtils.IsEmpty(hiddenServicoPrimaryKey.StatelessValue.FormatString());

                ServicoItemVO servicoItemExistente = new ServicoItemVO();

                // On a new line, or when the window stays open for repeated entry, the quantity of
                // an existing line for the same service in this record is added. The positivity
                // check then applies to the combined total; the query is capped to the first line
                // by id.
                if (isEdicao == false || manterJanelaAberta == true)
                {
                    servicoItemExistente = EntityUtils.GetAll(servicoItemExistente, ServicoItemQuantidadeExpressionList,
                        DetachedCriteria.New(

                            () => servicoItemExistente.Atendimento.Id == Atendimento.Id,
                            () => servicoItemExistente.Atendimento.Empresa.Id == Atendimento.Empresa.Id,
                            () => servicoItemExistente.Servico.Id == servicoConsulta.Id

                            ), OrderBy.New(() => servicoItemExistente.Id), 1).FirstOrDefault();

                    if (servicoItemExistente != null)
                    {
                        servicoQuantidade += servicoItemExistente.Quantidade;
                    }
                }

                // Example: typed -2 with an existing line of 5 gives 3 and passes; typed -2 with
                // no existing line gives -2 and fails.
                if (servicoQuantidade <= 0)
                {
                    throw new Exception("A quantidade deve ser maior do que zero.");
                }

                // The typed net price must equal exactly the value computed from price and
                // discount, with no tolerance.
                if (txtServicoPrecoLiquido.GetDecimalValue() != GetServicoPrecoLiquidoTotal())
                {
                    throw new Exception("O preço liquido não bate com o desconto informado.");
                }
            }
            catch
            {
                hiddenTipoFinalizacao.StatelessValue = null;
                throw;
            }
        }

        /// <summary>
        /// Product counterpart of the service check. It also requires positive gross and net prices
        /// and rejects fractional quantities for packagings without fractional stock. It fills
        /// produtoConsulta, which VerificarProdutoEstoqueLiberacoes reads afterwards.
        /// </summary>
        protected void VerificarProdutoEstoque()
        {
            try
            {
                if (!txtProdutoConsulta.IsPopulated)
                {
                    txtProdutoConsulta.Focus();
                    throw new Exception("A seleção do produto está incompleta, é necessário carregar o produto escolhido.");
                }

                var cliente = txtCliente.GetEntityOnlyWithKeys<ClienteVO>();

                if (cliente == null)
                {
                    throw new Exception("Selecione um cliente antes de incluir/editar produtos.");
                }

                var vendedor = txtVendedor.GetEntityOnlyWithKeys<VendedorVO>();

                if (vendedor == null)
                {
                    throw new Exception("Selecione um vendedor antes de incluir/editar produtos.");
                }

                // Reuses the product already held in the field and queries only when it is null; a
                // result without a packaging counts as no selection.
                produtoConsulta = produtoConsulta ?? GetProdutoConsulta();

                if (produtoConsulta?.ProdutoEmbalagem == null)
                    throw new Exception("Selecione um produto.");

                if (txtProdutoPreco.GetDecimalValue() <= 0)
                {
                    throw new Exception("O preço do produto deve ser maior do que zero.");
                }

                if (txtProdutoPrecoLiquido.GetDecimalValue() <= 0)
                {
                    throw new Exception("O preço liquido do item deve ser maior do que zero.");
                }

                bool leitorProdutoValidacao = chkLeitorProduto.Checked;
                bool isEdicao = !StringUtils.IsEmpty(hiddenProdutoPrimaryKey.StatelessValue.FormatString());

                decimal produtoQuantidade = txtProdutoQuantidade.GetDecimalValue();

                ProdutoEmbalagemVO produtoEmbalagem = produtoConsulta.ProdutoEmbalagem;
                AtendimentoItemVO atendimentoItemExistente = new AtendimentoItemVO();

                // The barcode-reader mode behaves like a new line: an existing line for the same
                // packaging has its quantity added before the checks below.
                if (isEdicao == false || leitorProdutoValidacao == true)
                {
                    atendimentoItemExistente = EntityUtils.GetAll(atendimentoItemExistente, AtendimentoItemQuantidadeExpressionList,
                        DetachedCriteria.New(

                            () => atendimentoItemExistente.Atendimento.Id == Atendimento.Id,
                            () => atendimentoItemExistente.Atendimento.Empresa.Id == Atendimento.Empresa.Id,
                            () => atendimentoItemExistente.ProdutoEmbalagem.Id == produtoEmbalagem.Id

                            ), OrderBy.New(() => atendimentoItemExistente.Id), 1).FirstOrDefault();

                    if (atendimentoItemExistente != null)
                    {
                        produtoQuantidade += atendimentoItemExistente.Quantidade;
                    }
                }

                if (produtoQuantidade <= 0)
                {
                    throw new Exception("A quantidade deve ser maior do que zero.");
                }

                long longQuantidade;

                // The decimal is turned into invariant text and parsed as a long that may contain
                // a decimal point, which succeeds only when the fractional digits are zero.
                // Example: 5.000 parses and passes, while 2.5 fails and throws unless the
                // packaging allows fractional stock.
                if (long.TryParse(Convert.ToString(produtoQuantidade, CultureInfo.InvariantCulture), NumberStyles.AllowDecimalPoint,
                                  CultureInfo.InvariantCulture, out longQuantidade) == false && produtoEmbalagem.IsEstoqueFracionado == false)
                {
                    throw new Exception($"Produto '{produtoEmbalagem.Id}' ({((Entity)produtoEmbalagem).DefaultText}) não permite efetuar operação com quantidade fracionada.");
                }

                if (txtProdutoPrecoLiquido.GetDecimalValue() != GetPrecoLiquidoTotal())
                {
                    throw new Exception("O preço liquido não bate com o desconto informado.");
                }
            }
            catch
            {
                hiddenTipoFinalizacao.StatelessValue = null;
                throw;
            }
        }

        /// <summary>
        /// Throws when any valid item of the record was priced with a table other than the
        /// currently valid one. Only existence matters, so the query fetches a single row and
        /// reports its table id.
        /// </summary>
        private void VerificarTabelaPreco(AtendimentoVO atendimento)
        {
            TabelaPrecoVO tabelaPreco = GetTabelaPrecoValida();

            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();

            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                QueryCommand queryCommand = QueryCommand.Of(entityManager, atendimentoItem);

                queryCommand.Select(() => atendimentoItem.IdTabelaPreco);

                queryCommand.Where(
                    () => atendimentoItem.Atendimento.Id == atendimento.Id,
                    () => atendimentoItem.Atendimento.Empresa.Id == atendimento.Empresa.Id,
                    () => atendimentoItem.Estado == AtendimentoItemEstadoEnum.Valido,
                    () => atendimentoItem.IdTabelaPreco != tabelaPreco.Id
                    );

                // One row is enough to prove a conflicting table exists.
                queryCommand.Max(1);

                AtendimentoItemVO[] result = queryCommand.ToArray<AtendimentoItemVO>();

                if (result.Length > 0)
                    throw new InvalidOperationException(
                        $"Atendimento já contém item(s) com outra tabela de preços [{result[0].IdTabelaPreco}].");
            }
        }
    }
}
