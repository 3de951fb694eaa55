/*
 * Handles the counter-service form's events for choosing a price table, client and salesperson,
 * and for showing break-even values. Both break-even buttons use the same release flow. A click
 * stores an encrypted operation marker in a hidden field. It then subscribes a verification
 * handler, which adds a supervisor release request, and an accept handler, which does the
 * calculation. Finally it clears the release control and raises verification. Client and
 * salesperson changes reload the attendance from the key in HiddenAtendimento, save only the
 * changed property and rebuild unbilled invoicing. Most handlers catch exceptions and show them as
 * application errors or notifications instead of rethrowing.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Serialization.Serializers;
using Ext.Net;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Cliente;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao
    {
        /// <summary>
        /// Checks a chosen price table against client exclusivity. If the table is exclusive and
        /// the current client is not among its clients, it warns, clears and refocuses the field
        /// and enables cpfTabelaPreco. If the table is exclusive and the current client is among
        /// them, it disables cpfTabelaPreco. A non-exclusive table leaves everything unchanged.
        /// This handler has no try/catch.
        /// </summary>
        private void TxtTabelaPreco_SearchComplete(IEntity entity)
        {
            // The new instance only anchors the Id expression; GetEntity replaces it and returns
            // null when no client is selected.
            ClienteVW clienteAtual = new ClienteVW();
            clienteAtual = txtCliente.GetEntity<ClienteVW>(ExpressionList.New(() => clienteAtual.Id));

            // With no client selected, exclusivity cannot be checked, so the chosen table is kept
            // without any message.
            if (null == clienteAtual)
            {
                return;
            }

            TabelaPrecoVO tabelaPrecoSelecionada = (TabelaPrecoVO)entity;
            (bool isTabelaPrecoExclusiva, IList<ClienteVO> clientes) = ProdutoBusiness.IsTabelaPrecoExclusivaDeCliente(tabelaPrecoSelecionada);

            if (isTabelaPrecoExclusiva)
            {
                // This is null when the current client is in the exclusive list, or when the list
                // holds no client at all. Example: clients {10, 20} with current 10 gives null, so
                // the panel is disabled. With current 30 it gives client 10, so the warning names
                // client 10.
                ClienteVO clienteComTabelaExclusiva = clientes.Any(x => x.Id == clienteAtual.Id) ? null : clientes.FirstOrDefault(x => x.Id != clienteAtual.Id);

                if (null != clienteComTabelaExclusiva)
                {
                    ControlUtils.ShowMessageBox($"Tabela de preços [{tabelaPrecoSelecionada.Id}] ({tabelaPrecoSelecionada.DefaultText}) é exclusiva do cliente [{clienteComTabelaExclusiva.Id}] ({clienteComTabelaExclusiva.DefaultText}).", null);
                    this.txtTabelaPreco.Clear();
                    this.txtTabelaPreco.Focus();

                    // Re-enables the panel so the user can choose another table after the rejected
                    // one is cleared.
                    cpfTabelaPreco.Disabled = false;
                }
                else
                {
                    // The exclusive table belongs to the current client (or no client is listed),
                    // so the selection stands and the panel is locked.
                    cpfTabelaPreco.Disabled = true;
                }
            }
        }

        /// <summary>
        /// The handlers must be attached before OnVerificarLiberacoes runs, because that call
        /// raises the verification that adds the release. CalcularPontoEquilibrio runs only when
        /// the release is accepted.
        /// </summary>
        private void btnCalcularPontoEquilibrio_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Records, encrypted, which operation the pending release flow belongs to, before
                // the flow starts.
                hiddenTipoFinalizacao.StatelessValue = EncryptUtils.Encrypt(FormaterUtils.FormatString(CALCULAR_PONTO_EQUILIBRIO));
                OperacaoLiberacaoControl.LiberacaoAceita += CalcularPontoEquilibrio;
                OperacaoLiberacaoControl.VerificarLiberacoes += VerificarPontoEquilibrio;
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception exceptionApplication)
            {
                ControlUtils.ShowApplicationError(exceptionApplication);
            }
        }

        private void VerificarPontoEquilibrio()
        {
            // The supervisor release is built from the current attendance and carries the text
            // shown to the approver.
            OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.CalcularPontoEnquilibrio(Atendimento, "Permitir o Cálculo do Ponto de Equilíbrio."));
        }

        /// <summary>
        /// Shows the footer's break-even field, then sums, for every item, the per-unit break-even
        /// from the tax calculation times the item quantity. Example: unit break-even 5.00 with
        /// quantity 3 plus 2.50 with quantity 2 gives 20.00. Any item lacking a tax rule or price
        /// formation throws, which aborts the whole sum before SetEquilibrioValor is reached.
        /// </summary>
        private void CalcularPontoEquilibrio()
        {
            try
            {
                ucAtendimentoInformacoesFooter.MostrarEquilibrioValor(true);
                IList<AtendimentoItemVO> itensList = AtendimentoBusiness.GetAtendimentoItems(Atendimento);

                decimal equilibrioValorTotal = 0;

                foreach (AtendimentoItemVO itemAtendimento in itensList)
                {
                    // Loads the item fields listed in
                    // PontoEquilibrioAtendimentoItemExpressionList, including the packaging, tax
                    // rule, price table id and quantity used below.
                    AtendimentoItemVO atendimentoItem = EntityUtils.FillEntity(itemAtendimento, PontoEquilibrioAtendimentoItemExpressionList);

                    if (null == atendimentoItem.ProdutoEmbalagem.RegraTributaria)
                    {
                        throw new Exception($"Produto sem regra tributária. Produto {atendimentoItem.ProdutoEmbalagem.Produto.Id:0}.");
                    }

                    RegraTributariaVO regraTributariaVO = EntityUtils.FillEntity(atendimentoItem.ProdutoEmbalagem.RegraTributaria, PontoEquilibrioRegraTributariaExpressionList);

                    FormacaoPrecoVO formacaoPrecoVO = new FormacaoPrecoVO();
                    // The lookup uses the item's own price table, so items priced from different
                    // tables each use their own formation.
                    formacaoPrecoVO = formacaoPrecoVO.GetEntityByCriteria<FormacaoPrecoVO>(
                        FormacaoPrecoBusiness.FormacaoPrecoEquilibrioExpressionList,
                        DetachedCriteria.New(
                            () => formacaoPrecoVO.ProdutoEmbalagem.Id == atendimentoItem.ProdutoEmbalagem.Id,
                            () => formacaoPrecoVO.TabelaPreco.Id == atendimentoItem.IdTabelaPreco));

                    if (null == formacaoPrecoVO)
                    {
                        throw new Exception($"Produto sem formação de preço. Produto {atendimentoItem.ProdutoEmbalagem.Produto.Id:0}.");
                    }

                    TributacaoArgs calcularPontoEquilibrioTributacaoArgs = new TributacaoArgs();
                    calcularPontoEquilibrioTributacaoArgs.PrecoInicial = formacaoPrecoVO.PrecoCompra;
                    // The item's gross unit value is passed as the suggested selling price.
                    calcularPontoEquilibrioTributacaoArgs.PrecoVendaSugerido = atendimentoItem.ValorUnitarioBruto;
                    calcularPontoEquilibrioTributacaoArgs.Quantidade = decimal.One;
                    calcularPontoEquilibrioTributacaoArgs.ImpostoFreteValor = formacaoPrecoVO.FreteValorEntradaValor;
                    calcularPontoEquilibrioTributacaoArgs.ImpostoOutrasDespesasValor = formacaoPrecoVO.OutrasDespesasEntradaValor;
                    calcularPontoEquilibrioTributacaoArgs.ImpostoDescontosValor = decimal.Zero;
                    calcularPontoEquilibrioTributacaoArgs.ImpostoIcmsPercentual = formacaoPrecoVO.AliquotaIcmsEntradaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.ImpostoReducaoIcmsPercentual = formacaoPrecoVO.AliquotaReducaoIcmsEntradaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.ImpostoReducaoIcmsStPercentual = formacaoPrecoVO.AliquotaReducaoIcmsStEntradaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.ImpostoIcmsCreditoStPercentual = formacaoPrecoVO.AliquotaIcmsStCreditoEntradaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.ImpostoIcmsStPercentual = formacaoPrecoVO.AliquotaIcmsStEntradaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.ImpostoMvaStPercentual = formacaoPrecoVO.MvaEntradaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.ImpostoPautaValor = formacaoPrecoVO.PautaEntradaValor;
                    calcularPontoEquilibrioTributacaoArgs.ImpostoIpiPercentual = formacaoPrecoVO.AliquotaIpiEntradaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.ImpostoPisPercentual = formacaoPrecoVO.AliquotaPisEntradaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.ImpostoCofinsPercentual = formacaoPrecoVO.AliquotaCofinsEntradaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.PrecoImpostoRendaPercentual = formacaoPrecoVO.ImpostoRendaSaidaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.PrecoCsllPercentual = formacaoPrecoVO.AliquotaCsllSaidaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.PrecoCppPercentual = formacaoPrecoVO.AliquotaCppSaidaPercentual;
                    // The output ICMS CST comes from the packaging's tax rule rather than the
                    // price formation, which is why the rule had to be loaded above.
                    calcularPontoEquilibrioTributacaoArgs.PrecoCstIcms = regraTributariaVO.CstIcmsSaida.Id;
                    calcularPontoEquilibrioTributacaoArgs.PrecoIcmsPercentual = formacaoPrecoVO.AliquotaIcmsSaidaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.PrecoReducaoIcmsPercentual = formacaoPrecoVO.AliquotaReducaoIcmsSaidaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.PrecoReducaoIcmsStPercentual = formacaoPrecoVO.AliquotaReducaoIcmsStSaidaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.PrecoIcmsCreditoStPercentual = decimal.Zero;
                    calcularPontoEquilibrioTributacaoArgs.PrecoIcmsStPercentual = formacaoPrecoVO.AliquotaIcmsStSaidaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.PrecoMvaStPercentual = formacaoPrecoVO.MvaSaidaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.PrecoPautaValor = formacaoPrecoVO.PautaSaidaValor;
                    calcularPontoEquilibrioTributacaoArgs.PrecoIpiPercentual = formacaoPrecoVO.AliquotaIpiSaidaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.PrecoPisPercentual = formacaoPrecoVO.AliquotaPisSaidaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.PrecoCofinsPercentual = formacaoPrecoVO.AliquotaCofinsSaidaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.PrecoCustoFuncionalPercentual = formacaoPrecoVO.CustoFuncionalPercentual;
                    calcularPontoEquilibrioTributacaoArgs.PrecoComissaoPercentual = formacaoPrecoVO.ComissaoSaidaPercentual;
                    calcularPontoEquilibrioTributacaoArgs.PrecoLucroPercentual = formacaoPrecoVO.LucroPercentual;
                    // The fiscal regime of the logged-in company is looked up again on each loop
                    // pass.
                    calcularPontoEquilibrioTributacaoArgs.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(PageUtils.GetEmpresaLogada(Page), false).Id;

                    TributacaoResult tributacaoResult = TributacaoBusiness.CalcularValores(calcularPontoEquilibrioTributacaoArgs);

                    // The per-unit break-even is multiplied by the item quantity and added to the
                    // running total.
                    equilibrioValorTotal += tributacaoResult.PrecoEquilibrio * atendimentoItem.Quantidade;
                }

                ucAtendimentoInformacoesFooter.SetEquilibrioValor(equilibrioValorTotal);
            }
            catch (Exception exceptionApplication)
            {
                ControlUtils.ShowApplicationError(exceptionApplication);
            }
        }


        /// <summary>
        /// Resets the button caption to "P.E.", replacing any value shown by
        /// ExibirPontoEquilibrioItem. The button is visible only when the attendance's company
        /// preference enables break-even calculation.
        /// </summary>
        private void Configurar_btnExibirPontoEquilibrioItem()
        {
            this.btnExibirPontoEquilibrioItem.Text = "P.E.";

            if (PreferenciaEmpresaAtendimentoBusiness.IsCalculaPontoEquilibrioAtendimento(Atendimento.Empresa))
            {
                this.btnExibirPontoEquilibrioItem.Hidden = false;
            }
            else
            {
                this.btnExibirPontoEquilibrioItem.Hidden = true;
            }
        }

        /// <summary>
        /// Requires a selected packaging and passes ChecarSeTabelaDePrecosEstaVazia before any
        /// release is requested, so those failures stop the flow here. The lambda captures the
        /// selected product so the release message names that packaging.
        /// </summary>
        private void btnExibirPontoEquilibrioItem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();
                produtoConsulta = this.txtProdutoConsulta.GetEntity<ProdutoConsultaVW>(produtoConsulta.DefaultTextExpressions);
                if (null == produtoConsulta)
                {
                    throw new Exception("É necessário selecionar uma embalagem.");
                }

                ChecarSeTabelaDePrecosEstaVazia();

                hiddenTipoFinalizacao.StatelessValue = EncryptUtils.Encrypt(FormaterUtils.FormatString(EXIBIR_PONTO_EQUILIBRIO_ITEM));
                OperacaoLiberacaoControl.LiberacaoAceita += ExibirPontoEquilibrioItem;
                OperacaoLiberacaoControl.VerificarLiberacoes += () => VerificarPontoEquilibrioItem(produtoConsulta);
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception exceptionApplication)
            {
                ControlUtils.ShowApplicationError(exceptionApplication);
            }
        }

        /// <summary>
        /// Builds the same supervisor release as the whole-attendance calculation, with a message
        /// naming the packaging id and description.
        /// </summary>
        private void VerificarPontoEquilibrioItem(ProdutoConsultaVW produtoConsulta)
        {
            OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.CalcularPontoEnquilibrio(Atendimento, $"Permitir exibir o Ponto de Equilíbrio da Embalagem [{produtoConsulta.ProdutoEmbalagem.Id:0} - {produtoConsulta.ProdutoEmbalagem.Descricao}]."));
        }

        /// <summary>
        /// Runs after the release is accepted. It re-reads the product from the field instead of
        /// using the captured one, and uses the PrecoEquilibrio stored on the price formation
        /// rather than the tax calculation. Example: 4.20 × quantity 3 gives 12.60, shown on the
        /// button with two decimals.
        /// </summary>
        private void ExibirPontoEquilibrioItem()
        {
            try
            {
                decimal quantidade = txtProdutoQuantidade.GetDecimalValue();

                ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();
                produtoConsulta = this.txtProdutoConsulta.GetEntity<ProdutoConsultaVW>(produtoConsulta.DefaultTextExpressions);
                if (null == produtoConsulta)
                {
                    throw new Exception("É necessário selecionar uma embalagem.");
                }

                ProdutoEmbalagemVO produtoEmbalagem = produtoConsulta.ProdutoEmbalagem;
                TabelaPrecoVO tabelaPreco = GetTabelaPrecoValida();

                FormacaoPrecoVO formacaoPrecoVO = new FormacaoPrecoVO();
                FormacaoPrecoVO formacaoPreco = formacaoPrecoVO.GetEntityByCriteria<FormacaoPrecoVO>(FormacaoPrecoBusiness.FormacaoPrecoEquilibrioExpressionList,
                        DetachedCriteria.New(
                            () => formacaoPrecoVO.ProdutoEmbalagem.Id == produtoEmbalagem.Id,
                            () => formacaoPrecoVO.TabelaPreco.Id == tabelaPreco.Id));


                // Without a price formation for this packaging and table, the error is shown and
                // the button text is left unchanged.
                if (null == formacaoPreco)
                {
                    throw new Exception($"Embalagem sem formação de preço. Embalagem {produtoEmbalagem.Id:0}.");
                }
                decimal pontoEquilibrio = formacaoPreco.PrecoEquilibrio * quantidade;

                btnExibirPontoEquilibrioItem.Text = pontoEquilibrio.FormatDecimalPTBR(2, true);
            }
            catch (Exception exceptionApplication)
            {
                ControlUtils.ShowApplicationError(exceptionApplication);
            }
        }

        /// <summary>
        /// Changes the salesperson only outside detail mode, when a salesperson was given and it
        /// differs from the current one. An attendance that is not open throws. Only the Vendedor
        /// property is saved, then unbilled invoicing is rebuilt and the interface refreshed.
        /// </summary>
        private void AtualizarVendedor(AtendimentoVO atendimento, VendedorVO vendedor)
        {
            if (OperacaoTipoEnum.Detalhar != OperacaoTipo && null != vendedor && atendimento.Vendedor.Id != vendedor.Id)
            {
                if (atendimento.Estado != AtendimentoEstadoEnum.Aberto)
                {
                    throw new Exception("Não é possível alterar o cliente de um atendimento que não está aberto.");
                }

                atendimento.Vendedor = vendedor;
                atendimento.SaveSingleOperation(() => atendimento.Vendedor);
                ExcluirEAtualizarTodosFaturamentosNaoGeradosEAtualizarInterface(true);
            }
        }

        /// <summary>
        /// Loads the attendance by the key in HiddenAtendimento with the salesperson expression
        /// list before updating it. Failures become notifications rather than application errors.
        /// </summary>
        private void txtVendedor_SearchComplete(IEntity obj)
        {
            try
            {
                VendedorVO vendedor = (VendedorVO)obj;


                AtendimentoVO atendimento = new AtendimentoVO();
                atendimento = atendimento.GetEntityByCriteria<AtendimentoVO>(
                    AtendimentoVendedorExpressionList,
                    DetachedCriteria.NewFromKeys(atendimento, FormaterUtils.FormatString(HiddenAtendimento.StatelessValue)));

                AtualizarVendedor(atendimento, vendedor);
            }
            catch (Exception exceptionApplication)
            {
                ControlUtils.ShowNotificationError(exceptionApplication.Message);
            }
        }

        /// <summary>
        /// Same rules as AtualizarVendedor, applied to the client: detail mode, a null client or
        /// the same client leave the attendance untouched.
        /// </summary>
        private void AtualizarCliente(AtendimentoVO atendimento, ClienteVO cliente)
        {
            if (OperacaoTipoEnum.Detalhar != OperacaoTipo && null != cliente && atendimento.Cliente.Id != cliente.Id)
            {
                if (atendimento.Estado != AtendimentoEstadoEnum.Aberto)
                {
                    throw new Exception("Não é possível alterar o cliente de um atendimento que não está aberto.");
                }

                atendimento.Cliente = cliente;
                atendimento.SaveSingleOperation(() => atendimento.Cliente);
                ExcluirEAtualizarTodosFaturamentosNaoGeradosEAtualizarInterface(true);
            }
        }

        /// <summary>
        /// Processes a chosen client in this order: fill the form from the client view with
        /// address, save the client on the attendance, show the credit limit, list authorized
        /// persons, then reload the price table for the client and the attendance's company. An
        /// exception at any step skips the remaining steps and shows a notification.
        /// </summary>
        private void TxtCliente_SearchComplete(IEntity entity)
        {
            try
            {
                ClienteVO cliente = (ClienteVO)entity;
                ClienteVW clienteVW = new ClienteVW();
                clienteVW = clienteVW.GetEntityByCriteria<ClienteVW>(ClienteEnderecoExpressionList,
                        DetachedCriteria.New(
                            () => clienteVW.Id == cliente.Id));



                FillFormCliente(clienteVW);



                AtendimentoVO atendimento = new AtendimentoVO();
                atendimento = atendimento.GetEntityByCriteria<AtendimentoVO>(
                    AtendimentoClienteExpressionList,
                    DetachedCriteria.NewFromKeys(atendimento, FormaterUtils.FormatString(HiddenAtendimento.StatelessValue)));


                // The view loaded with the address fields is what gets assigned to the attendance,
                // not the searched entity.
                AtualizarCliente(atendimento, clienteVW);


                decimal limiteTotal = ClienteOperacaoBusiness.GetLimiteTotal(cliente);
                decimal limiteUsado = ClienteOperacaoBusiness.GetLimiteUsado(cliente);
                // The limit panel is shown only for a positive total limit. Example: total 1000
                // and used 350 sends ["1000","650"], total and available. Values use ToString with
                // the current culture.
                if (limiteTotal > 0)
                {
                    string[] arrayString = { limiteTotal.ToString(), (limiteTotal - limiteUsado).ToString() };
                    string cArrayString = JsonSerializer.ToJson(arrayString);
                    ControlUtils.Call("showPessoaLimite(" + cArrayString + ");");
                }

                PessoaAutorizadaVO pesssoaAutorizadaVO = new PessoaAutorizadaVO();
                List<PessoaAutorizadaVO> pessoaAutorizadaList = pesssoaAutorizadaVO.GetAll<PessoaAutorizadaVO>(PessoaAutorizadaNomeExpressionList,
                        DetachedCriteria.New(
                            () => pesssoaAutorizadaVO.Pessoa.Id == clienteVW.Pessoa.Id)).ToList();

                // The client-side call is made only when the client's person has at least one
                // authorized person; only the names are sent.
                if (pessoaAutorizadaList.Count > 0)
                {
                    var names = pessoaAutorizadaList.Select(pessoaAutorizada => pessoaAutorizada.Nome);
                    string cArrayString = JsonSerializer.ToJson(names);
                    ControlUtils.Call("showPessoasAutoziadas(" + cArrayString + ");");
                }


                // Runs after the attendance's client was saved, so the price table loads for the
                // new client and the attendance's company.
                CarregarTabelaPreco(cliente, atendimento.Empresa);
            }
            catch (Exception exceptionApplication)
            {
                ControlUtils.ShowNotificationError(exceptionApplication.Message);
            }
        }
    }
}
