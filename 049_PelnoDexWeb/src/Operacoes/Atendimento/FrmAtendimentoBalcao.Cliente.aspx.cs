/*
 * Handles the customer part of the counter service page: finding a customer or person by CPF/CNPJ,
 * filling the customer and address fields, choosing the price table and filling an address from a
 * CEP lookup. The trigger handlers validate the typed document, strip it to digits, query the
 * entity, then fill or lock the form controls. Price tables are resolved from the customer first
 * and from the company's stock preferences otherwise. BloquearControles locks or unlocks the whole
 * service screen, and the two Configure methods build the item grids' action menus and wire their
 * handlers.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Integracoes;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Validation;
using PelnoDex.WebUtils.Utils;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao : WPGenerica
    {
        #region DirectEvents

        /// <summary>
        /// Looks up the registered customer by CPF/CNPJ, shows them on the form, attaches them to
        /// the service whose key is in HiddenAtendimento, and then loads the price table for that
        /// service's company.
        /// </summary>
        private void TxtCpfCnpj_TriggerClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Validation runs on the raw text, so punctuation such as dots, slash and dash is
                // accepted here and removed only afterwards.
                var isCpfCnpj = Veltatec.Base.Validators.ValidatorHelper.ValidarCnpjCpf(this.txtCpfCnpj.Text);

                if ( !isCpfCnpj )
                {
                    ControlUtils.ShowNotificationError("CPF/CNPJ inválido.");
                    return;
                }

                // The query compares digits only, so "123.456.789-09" is searched as
                // "12345678909".
                var cpfCnpj = txtCpfCnpj.Text.OnlyNumericChars();

                var cliente = new ClienteVW();
                // ClienteEnderecoExpressionList limits which customer and address properties are
                // loaded; the view carries Pessoa and Endereco, which FillFormCliente reads.
                cliente = EntityUtils.GetEntityByCriteria(cliente, ClienteEnderecoExpressionList, DetachedCriteria.New(
                        () => cliente.Pessoa.CpfCnpj == cpfCnpj
                ));

                if ( cliente == null )
                {
                    ControlUtils.ShowNotificationError("Cliente inexistente.");
                }

                FillFormCliente(cliente);

                var atendimento = new AtendimentoVO();
                // The service is reloaded from its key each time rather than held in page state,
                // so its current Empresa is the one used for the default price table.
                atendimento = EntityUtils.GetEntityByCriteria(atendimento, AtendimentoClienteExpressionList,DetachedCriteria.NewFromKeys(atendimento, this.HiddenAtendimento.StatelessValue.FormatString()));

                AtualizarCliente(atendimento, cliente);

                CarregarTabelaPreco(cliente, atendimento.Empresa);
            }
            catch ( Exception ex )
            {
                // Any failure in lookup, form filling or price table loading ends up here as a
                // notification, leaving whatever fields were already set.
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Identifies a person for a new customer by CPF/CNPJ and, when that person exists with a
        /// default address, copies the address into the form and locks it.
        /// </summary>
        private void txtCpfCnpjIdentificacao_TriggerClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Unlocks the address fields first, so a lock from an earlier lookup does not
                // survive a new or unmatched document.
                this.BloquearNovoEndereco(false);

                var isCpfCnpj = Veltatec.Base.Validators.ValidatorHelper.ValidarCnpjCpf(this.txtCpfCnpjIdentificacao.Text);

                if ( !isCpfCnpj )
                {
                    ControlUtils.ShowNotificationError("CPF/CNPJ inválido.");
                    return;
                }

                var cpfCnpj = txtCpfCnpjIdentificacao.Text.OnlyNumericChars();

                var pessoa = new PessoaVO();
                pessoa = EntityUtils.GetEntityByCriteria(pessoa, PessoaIdExpressionList, DetachedCriteria.New(
                        () => pessoa.CpfCnpj == cpfCnpj
                ));

                // No matching person means a new registration, so the address fields stay editable
                // and no message is shown.
                if ( pessoa == null )
                {
                    return;
                }

                ControlUtils.ShowNotification("Pessoa já existente.", Icon.Information, 3500);

                // Only the default address is used; a person found without one keeps the fields
                // editable for manual entry.
                var pessoaEndereco = PessoaBusiness.GetEnderecoPadrao(pessoa, PessoaEnderecoExpressionList);

                if ( pessoaEndereco == null )
                {
                    return;
                }

                // Fields are disabled before being filled so the copied address can't be edited
                // into something different from the stored one.
                this.BloquearNovoEndereco(true);

                this.txtCep.SetValue(pessoaEndereco.Cep);
                this.txtEndereco.SetValue(pessoaEndereco.Descricao);
                this.txtNumero.SetValue(pessoaEndereco.Numero);
                this.txtComplemento.SetValue(pessoaEndereco.Complemento);
                this.txtDistrito.SetValue(pessoaEndereco.Distrito);

                // Neighbourhood and city are entity pickers, so they are set with SearchEntity
                // rather than a plain text value.
                this.txtBairro.SearchEntity(pessoaEndereco.Bairro);
                this.txtMunicipio.SearchEntity(pessoaEndereco.Municipio);
            }
            catch ( Exception ex )
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        #endregion

        #region Cliente

        /// <summary>
        /// Returns null for a null customer without calling ProdutoBusiness.
        /// </summary>
        private TabelaPrecoVO GetTabelaPrecoCliente(ClienteVO cliente)
        {
            return (cliente == null)
                    ? null
                    : ProdutoBusiness.GetTabelaPrecoPorCliente(cliente);
        }

        /// <summary>
        /// Client-specific table wins; the company default is used only when the customer has none
        /// or is null.
        /// </summary>
        private void CarregarTabelaPreco(ClienteVO cliente, EmpresaVO empresa)
        {
            var tabelaPreco = this.GetTabelaPrecoCliente(cliente);

            if ( tabelaPreco != null )
            {
                this.CarregarTabelaPrecoCliente(tabelaPreco);
            }
            else
            {
                this.CarregarTabelaPrecoPadrao(empresa);
            }
        }

        private void CarregarTabelaPrecoCliente(TabelaPrecoVO tabelaPreco)
        {
            if ( tabelaPreco == null )
            {
                return;
            }

            this.txtTabelaPreco.SearchEntity(tabelaPreco);
        }

        /// <summary>
        /// Returns false and leaves txtTabelaPreco untouched when the company has no default table
        /// configured.
        /// </summary>
        private bool CarregarTabelaPrecoPadrao(EmpresaVO empresa)
        {
            var tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);

            if ( tabelaPreco == null )
            {
                return false;
            }

            this.txtTabelaPreco.SearchEntity(tabelaPreco);

            return true;
        }

        /// <summary>
        /// true disables every address field, false enables them all; the same seven controls are
        /// filled by the lookups above.
        /// </summary>
        private void BloquearNovoEndereco(bool value)
        {
            this.txtCep.Disabled = value;
            this.txtEndereco.Disabled = value;
            this.txtNumero.Disabled = value;
            this.txtComplemento.Disabled = value;
            this.txtDistrito.Disabled = value;
            this.txtBairro.Disabled = value;
            this.txtMunicipio.Disabled = value;
        }

        /// <summary>
        /// Shows a customer's name, document and address on the form and the footer; a null
        /// customer changes nothing.
        /// </summary>
        public void FillFormCliente(ClienteVW cliente)
        {
            if ( cliente != null )
            {
                var empresaVwLogada = PageUtils.GetEmpresaVWLogada(this.Page);

                var clienteConsumidorGeral = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(empresaVwLogada);

                // The generic walk-in customer from the company's client preferences is displayed
                // by name only, with its document and address fields cleared, so stale data from a
                // previous customer is not left on screen.
                if ( clienteConsumidorGeral != null && cliente.Id == clienteConsumidorGeral.Id )
                {
                    this.txtCliente.SearchEntityWithoutSearch(cliente);
                    this.txtCpfCnpj.Clear();

                    this.txtCep.Clear();
                    this.txtEndereco.Clear();
                    this.txtNumero.Clear();
                    this.txtComplemento.Clear();
                    this.txtDistrito.Clear();
                    this.txtBairro.ClearTexts();
                    this.txtMunicipio.ClearTexts();
                }
                else
                {
                    this.txtCliente.SearchEntityWithoutSearch(cliente);
                    // Here Pessoa is read without a null check, while Endereco may be null and
                    // then each field receives null.
                    this.txtCpfCnpj.SetTextValue(cliente.Pessoa.CpfCnpj);

                    this.txtCep.SetTextValue(cliente.Endereco?.Cep);
                    this.txtEndereco.SetTextValue(cliente.Endereco?.Descricao);
                    this.txtNumero.SetTextValue(cliente.Endereco?.Numero);
                    this.txtComplemento.SetTextValue(cliente.Endereco?.Complemento);
                    this.txtDistrito.SetTextValue(cliente.Endereco?.Distrito);

                    this.txtBairro.SearchEntityWithoutSearch(cliente.Endereco?.Bairro);
                    this.txtMunicipio.SearchEntityWithoutSearch(cliente.Endereco?.Municipio);
                }

                // The footer gets the name in both branches, including for the walk-in customer.
                this.ucAtendimentoInformacoesFooter.SetInfoCliente(cliente.Pessoa.NomeRazao);
            }
        }

        /// <summary>
        /// Fills street, neighbourhood and city from a postal code lookup, creating the
        /// neighbourhood if it is not yet registered.
        /// </summary>
        protected void btnCEP_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The CEP is sent as digits only, e.g. "01310-100" becomes "01310100".
                var cep = this.txtCep.Text.OnlyNumericChars();

                var cepConsulta = CepUtils.ConsultarCep(cep);

                // Names are passed through RemoveSpecials so they can be matched against the
                // stored names with exact equality below.
                var logradouroStr = cepConsulta.Logradouro.RemoveSpecials().Trim();
                var municipioStr = cepConsulta.Localidade.RemoveSpecials();
                var bairroStr = cepConsulta.Bairro.RemoveSpecials();
                var ufStr = cepConsulta.Uf;

                var municipio = new MunicipioVO();
                // The city must match both name and state abbreviation, since different states can
                // have cities with the same name.
                municipio = EntityUtils.GetEntityByCriteria(municipio, () => municipio.Nome == municipioStr, () => municipio.Sigla == ufStr);

                var bairro = new BairroVO();
                var listBairro = EntityUtils.GetAll(bairro, () => bairro.Nome == bairroStr);

                // A neighbourhood name with no match is saved as a new record so it can be
                // selected; a blank name yields null and the field is left as it was.
                if ( listBairro.Count == 0 )
                {
                    if ( bairroStr.Trim() != "" )
                    {
                        bairro = new BairroVO { Nome = bairroStr };
                        EntityUtils.SaveSingleOperation(bairro);
                    }
                    else
                    {
                        bairro = null;
                    }
                }
                else
                {
                    // With several neighbourhoods sharing the name, the first returned is taken.
                    bairro = listBairro.First();
                }

                // An empty street from the lookup keeps whatever the user already typed.
                if ( !string.IsNullOrEmpty(logradouroStr) )
                {
                    this.txtEndereco.Text = logradouroStr;
                }

                if ( bairro != null )
                {
                    this.txtBairro.SearchEntity(bairro);
                }

                if ( municipio != null )
                {
                    this.txtMunicipio.SearchEntity(municipio);
                }

                this.txtEndereco.Focus();
            }
            catch ( Exception ex )
            {
                // The error is wrapped as a validation message and focus returns to the CEP so it
                // can be corrected.
                ControlUtils.ShowNotificationError(new ValidationNotification { Message = ex.Message });
                this.txtCep.Focus();
            }
        }

        #endregion


        #region Botões

        /// <summary>
        /// true locks the screen: disables the start and discount panels, hides item actions,
        /// confirm/save buttons and the release/finish buttons; false reverses each of these except
        /// the products tab, which is hidden either way.
        /// </summary>
        private void BloquearControles(bool value)
        {
            ControlUtils.HabilitaTodosOsCamposNoContainer(this.pnlInicio, !value);
            ControlUtils.HabilitaTodosOsCamposNoContainer(this.panelDesconto, !value);

            this.tabAtendimento.HideTabStripItem(this.pnlProdutos);

            this.menuIncluirVendaItem.Visible = !value;
            this.menuEditarVendaItem.Visible = !value;
            this.menuExcluirVendaItem.Visible = !value;
            // The justify-cancellation items exist only when the company has the CRM module, so
            // they may be null here.
            if ( this.menuJustificarVendaItem != null )
            {
                this.menuJustificarVendaItem.Visible = !value;
            }

            this.menuIncluirServicoItem.Visible = !value;
            this.menuEditarServicoItem.Visible = !value;
            this.menuExcluirServicoItem.Visible = !value;
            if ( this.menuJustificarServicoItem != null )
            {
                this.menuJustificarServicoItem.Visible = !value;
            }

            this.btnConfirmar.Visible = !value;
            this.btnIdentificacaoCliente.Visible = !value;
            
            // The discount/surcharge/other expenses control locks its own buttons with the same
            // flag.
            this.ucAtendimentoDescontoAcrescimoOutrasDespesas.BloquearBotoes(value);
            this.btnCalcularPontoEquilibrio.Visible = !value;
            this.btnSalvarAtendimento.Visible = !value;

            if ( value )
            {
                this.btnLiberar.Hide();
                this.btnConcluir.Hide();
            }
            else
            {
                this.btnLiberar.Show();
                this.btnConcluir.Show();
            }
        }

        #endregion

        #region Tooltip

        /// <summary>
        /// Builds an HTML table with two rows, "{tipo} Itens:" and "{tipo} Serviços:", each value
        /// written as caracterReal + formatted amount + caracterPercent; e.g. tipo "Desconto",
        /// caracterReal "", caracterPercent "%" and 5 gives a cell of "5" formatted by
        /// FormatDecimal followed by "%".
        /// </summary>
        public static string GetHtmlToolTip(string tipo, string caracterReal, string caracterPercent, decimal descontoProdutoValor, decimal descontoServicoValor)
        {
            return "<table>"+
                   $"<tr>"+
                   "<td>" + tipo + " Itens:</td> " +
                   "<td>" + caracterReal + descontoProdutoValor.FormatDecimal() + caracterPercent + "</td>" +
                   "</tr>"+
                   $"<tr>"+
                   "<td>" + tipo + " Serviços:</td> " +
                   "<td>" + caracterReal + descontoServicoValor.FormatDecimal() + caracterPercent + "</td>" +
                   "</tr>"+
                   "</table>";
        }
        #endregion

        #region Eventos Grid de Itens

        #region Servico Itens
        /// <summary>
        /// Builds the action menu of the service items grid, wires the service window buttons and
        /// prepares the grid's data.
        /// </summary>
        private void ConfigureServicoItens()
        {
            this.menuIncluirServicoItem = new PMenuItem
            {
                ID = "menuIncluirServicoItem",
                Text = "Incluir",
                IconCls = "css-class-btnIncluir",
                Tag = OperacaoTipoEnum.Incluir,
            };
            this.menuIncluirServicoItem.DirectEvents.Click.Event += menuIncluirServicoItem_DirectClick;

            this.gridServicoItens.AddMenuItemAcoes(this.menuIncluirServicoItem);

            this.menuEditarServicoItem = new PMenuItem
            {
                ID = "menuEditarServicoItem",
                Text = "Editar",
                IconCls = "css-class-btnEditar",
                Tag = OperacaoTipoEnum.Editar,
            };
            // Edit and Detail share one handler; only their Tag values differ.
            this.menuEditarServicoItem.DirectEvents.Click.Event += gridServicoItens_DirectClick;

            this.gridServicoItens.AddMenuItemAcoes(this.menuEditarServicoItem);

            this.menuDetalharServicoItem = new PMenuItem
            {
                ID = "menuDetalharServicoItem",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar",
                Tag = OperacaoTipoEnum.Detalhar,
            };
            this.menuDetalharServicoItem.DirectEvents.Click.Event += gridServicoItens_DirectClick;

            this.gridServicoItens.AddMenuItemAcoes(this.menuDetalharServicoItem);

            // The "Cancelar" item cancels a service item; it has no Tag and its own handler.
            this.menuExcluirServicoItem = new PMenuItem
            {
                ID = "menuExcluirServicoItem",
                Text = "Cancelar",
                IconCls = "css-class-btnCancelar",
            };
            this.menuExcluirServicoItem.DirectEvents.Click.Event += menuCancelarServicoItem_Click;

            this.gridServicoItens.AddMenuItemAcoes(this.menuExcluirServicoItem);

            var empresaVwLogada = PageUtils.GetEmpresaLogada(this.Page);
            // The enabled modules are looked up by the logged-in company's primary key to decide
            // whether the CRM-only action is offered.
            var modulosEmpresa = Repository.ModulosPorEmpresa[empresaVwLogada.PrimaryKey];

            if ( modulosEmpresa.Contains("CRM") )
            {
                this.menuJustificarServicoItem = new PMenuItem
                {
                    ID = "menuJustificarServicoItem",
                    Text = "Justificar Cancelamento",
                    IconCls = "css-class-justificar",
                };
                this.menuJustificarServicoItem.DirectEvents.Click.Event += menuJustificarServicoItem_Click;

                this.gridServicoItens.AddMenuItemAcoes(this.menuJustificarServicoItem);
            }

            this.menuRateioComissaoServicoItem = new PMenuItem
            {
                ID = "menuRateioComissaoServicoItem",
                Text = "Ratear Comissão",
                IconCls = "css-class-icon-Rateio",
            };
            this.menuRateioComissaoServicoItem.DirectEvents.Click.Event += menuRateio_DirectClick;

            this.gridServicoItens.AddMenuItemAcoes(this.menuRateioComissaoServicoItem);

            this.btnConfirmarServico.DirectClick += btnConfirmarServico_Click;
            // Cancelling the service window only hides it on the client, without a server round
            // trip.
            this.btnCancelarServico.Listeners.Click.Handler = ExtHelper.Hide(this.windowServico);

            // On the first load the grid's data controls are set up and loaded synchronously; on
            // postbacks only the filters are prepared again, leaving the loaded data alone.
            if ( !this.IsPostBack )
            {
                this.gridServicoItens.GridPanel.PrepareDataControls();
                this.gridServicoItens.GridPanel.OnPrepareGridFilters();
                this.gridServicoItens.GridPanel.ReloadSync();
            }
            else
            {
                this.gridServicoItens.GridPanel.OnPrepareGridFilters();
            }
        }

        #endregion

        #region Atendimento Itens
        /// <summary>
        /// Builds the action menu of the sale items grid and the product picker, wires the product
        /// and customer window buttons and prepares the grid's data.
        /// </summary>
        private void ConfigureAtendimentoItens()
        {
            this.menuIncluirVendaItem = new PMenuItem
            {
                ID = "menuIncluirVendaItem",
                Text = "Incluir",
                IconCls = "css-class-btnIncluir",
                Tag = OperacaoTipoEnum.Incluir,
            };
            this.menuIncluirVendaItem.DirectEvents.Click.Event += menuIncluirVendaItem_DirectClick;

            this.gridAtendimentoItens.AddMenuItemAcoes(this.menuIncluirVendaItem);

            this.menuEditarVendaItem = new PMenuItem
            {
                ID = "menuEditarVendaItem",
                Text = "Editar",
                IconCls = "css-class-btnEditar",
                Tag = OperacaoTipoEnum.Editar,
            };
            // Edit and Detail use the same handler and differ only in their Tag.
            this.menuEditarVendaItem.DirectEvents.Click.Event += EditarAtendimentoItem_DirectEvent;

            this.gridAtendimentoItens.AddMenuItemAcoes(this.menuEditarVendaItem);

            this.menuDetalharVendaItem = new PMenuItem
            {
                ID = "menuDetalharVendaItem",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar",
                Tag = OperacaoTipoEnum.Detalhar,
            };
            this.menuDetalharVendaItem.DirectEvents.Click.Event += EditarAtendimentoItem_DirectEvent;

            this.gridAtendimentoItens.AddMenuItemAcoes(this.menuDetalharVendaItem);

            this.menuExcluirVendaItem = new PMenuItem
            {
                ID = "menuExcluirVendaItem",
                Text = "Cancelar",
                IconCls = "css-class-btnCancelar",
            };
            this.menuExcluirVendaItem.DirectEvents.Click.Event += menuCancelarVendaItem_Click;

            this.gridAtendimentoItens.AddMenuItemAcoes(this.menuExcluirVendaItem);

            var empresaVwLogada = PageUtils.GetEmpresaLogada(this.Page);
            var modulosEmpresa = Repository.ModulosPorEmpresa[empresaVwLogada.PrimaryKey];

            if ( modulosEmpresa.Contains("CRM") )
            {
                this.menuJustificarVendaItem = new PMenuItem
                {
                    ID = "menuJustificarVendaItem",
                    Text = "Justificar Cancelamento",
                    IconCls = "css-class-justificar",
                };
                this.menuJustificarVendaItem.DirectEvents.Click.Event += menuJustificarVendaItem_Click;

                this.gridAtendimentoItens.AddMenuItemAcoes(this.menuJustificarVendaItem);
            }

            // The picker's "Incluir" runs client-side and raises the products grid's row
            // double-click, so including from the menu behaves like double-clicking a product row.
            this.menuIncluirItem = new PMenuItem
            {
                ID = "menuIncluirItem",
                Text = "Incluir",
                IconCls = "css-class-btnIncluir",
            };
            this.menuIncluirItem.Listeners.Click.Handler = ExtHelper.GridRowDblClick(this.gridProdutos.GridPanel);
            this.gridProdutos.AddMenuItemAcoes(this.menuIncluirItem);

            this.btnConfirmarProduto.DirectClick += btnConfirmarProduto_Click;
            this.btnCancelarProduto.Listeners.Click.Handler = ExtHelper.Hide(this.windowProduto);
            // The customer window's cancel button is wired here as well, hiding that window on the
            // client.
            this.btnCancelarCliente.Listeners.Click.Handler = ExtHelper.Hide(this.windowCliente);

            // Same first-load versus postback split as the service items grid: full preparation
            // and a synchronous reload once, filters only afterwards.
            if ( !this.IsPostBack )
            {
                this.gridAtendimentoItens.GridPanel.PrepareDataControls();
                this.gridAtendimentoItens.GridPanel.OnPrepareGridFilters();
                this.gridAtendimentoItens.GridPanel.ReloadSync();
            }
            else
            {
                this.gridAtendimentoItens.GridPanel.OnPrepareGridFilters();
            }
        }

        #endregion

        #endregion
    }
}
