using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Reports;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Web.Relatorios.Operacoes.Financeiro;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;

using System.Collections.Generic;
using System.Data;

using System.Linq.Expressions;
using PelnoDex.Business.Operacoes.Ralbeto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Business.Preferencias.Empresa;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;

namespace PelnoDex.Web.Operacoes.Financeiro.Registradora
{
    public partial class FrmMovimentacao : WPGenerica
    {
        private FinanceiroRegistradoraVO registradoraPadrao;

        protected UcCentroCustoRateio ucCentroCustoRateio;

        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            #region ConfigurarMenu

            var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

            var isIncluir = PreferenciaUsuarioFinanceiroBusiness.IsIncluirContasReceber(PageUtils.GetEmpresaLogada(Page), usuarioLogado);
            var isEditar = PreferenciaUsuarioFinanceiroBusiness.IsEditarContasReceber(PageUtils.GetEmpresaLogada(Page), usuarioLogado);
            var isTransferenciaTesouraria = PreferenciaUsuarioFinanceiroBusiness.IsRealizarTransferenciaFinanceira(PageUtils.GetEmpresaLogada(Page), usuarioLogado);

            if (isIncluir)
            {
                var menuIncluircred = new MenuItem
                {
                    ID = "menuIncluirCredito",
                    Text = "Incluir Crédito",
                    IconCls = "css-class-btnIncluir"
                };
                menuIncluircred.DirectEvents.Click.Event += menuIncluirCredito_DirectClick;
                consulta.AddMenuItemAcoes(menuIncluircred);

                var menuIncluirDeb = new MenuItem
                {
                    ID = "menuIncluirDebito",
                    Text = "Incluir Débito",
                    IconCls = "css-class-btnIncluir"
                };
                menuIncluirDeb.DirectEvents.Click.Event += menuIncluirDebito_DirectClick;
                consulta.AddMenuItemAcoes(menuIncluirDeb);
            }

            var menuDetalhar = new MenuItem
            {
                ID = "menuDetalhar",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar"
            };
            menuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
            consulta.AddMenuItemAcoes(menuDetalhar);

            if (isEditar)
            {
                var menuEditar = new MenuItem
                {
                    ID = "menuEditar",
                    Text = "Editar",
                    IconCls = "css-class-btnEditar"
                };
                menuEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
                consulta.AddMenuItemAcoes(menuEditar);
            }

            if (isTransferenciaTesouraria)
            {
                var menuTransferirTesouraria = new MenuItem
                {
                    ID = "menuTransferirTesouraria",
                    Text = "Transf. para Tesouraria",
                    IconCls = "css-class-icon-transferenciaTesouraria"
                };
                menuTransferirTesouraria.DirectEvents.Click.Event += menuTransferirTesouraria_DirectClick;
                consulta.AddMenuItemAcoes(menuTransferirTesouraria);
            }

            if (isEditar)
            {
                var menuAjusteRegistradora = new MenuItem
                {
                    ID = "menuAjusteRegistradora",
                    Text = "Ajustar Registradora",
                    IconCls = "css-class-btnEditar"
                };
                menuAjusteRegistradora.DirectEvents.Click.Event += menuAjusteRegistradora_DirectClick;
                consulta.AddMenuItemAcoes(menuAjusteRegistradora);
            }

            var menuDetalharMovimentacoes = new MenuItem
            {
                ID = "menuDetalharMovimentacoes",
                Text = "Detalhar Movimentações",
                IconCls = "css-class-btnDetalhar"
            };
            menuDetalharMovimentacoes.DirectEvents.Click.Event += menuDetalharMovimentacoes_DirectClick;
            consulta.AddMenuItemAcoes(menuDetalharMovimentacoes);

            if (isEditar)
            {
                var menuEncerrarRegistradora = new MenuItem
                {
                    ID = "menuEncerrarRegistradora",
                    Text = "Encerrar Registradora",
                    IconCls = "css-class-btnEditar"
                };
                menuEncerrarRegistradora.DirectEvents.Click.Event += menuEncerrarRegistradora_DirectClick;
                consulta.AddMenuItemAcoes(menuEncerrarRegistradora);
            }

            var menuImprimir = new MenuItem
            {
                ID = "menuImprimir",
                Text = "Imprimir Recibo",
                IconCls = "css-class-icon-print-relatorio"
            };
            menuImprimir.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação", "Deseja realmente imprimir a movimentação?",
                btnImprimirRelatorioMovimentacao);
            consulta.AddMenuItemAcoes(menuImprimir);

            if (isEditar)
            {
                var menuRateio = new MenuItem
                {
                    ID = "menuRateio",
                    Text = "Rateio",
                    IconCls = "css-class-icon-Rateio"
                };

                menuRateio.DirectEvents.Click.Event += menuRateio_DirectClick;
                consulta.AddMenuItemAcoes(menuRateio);
            }

            consulta.SetMenuUpload();

            #endregion

            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao; ;
            OperacaoLiberacaoControl.LiberacaoAceita += ConfirmarEncerramento;
            pnlPrincipal.Controls.Add(OperacaoLiberacaoControl);
        }

        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Encerramento de Registradora";
        }



        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
                OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;

                consulta.Master = Master.Master;
                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                consulta.PrepareGridFiltersNotPostBack += consulta_PrepareGridFiltersNotPostBack;
                consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
                consulta.GetOperacaoVO = GetOperacaoVO;

                //Tesouraria
                var tesouraria = new FinanceiroTesourariaVO();
                txtTesouraria.SetDataColumn(() => tesouraria);
                txtTesouraria.DefaultTextControl = txtTesourariaDescricao;
                txtTesouraria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
                txtTesouraria.AddPreFilter(() => tesouraria.Ativo, true);

                txtTesouraria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtTesouraria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                //Registradora
                var registradora = new FinanceiroRegistradoraVO();
                txtRegistradora.SetDataColumn(() => registradora);
                txtRegistradora.DefaultTextControl = txtRegistradoraDescricao;
                txtRegistradora.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx";
                txtRegistradora.AddPreFilter(() => registradora.Ativo, true);

                txtRegistradora.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtRegistradora.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                //Abertura
                var abertura = new RegistradoraAberturaVO();
                txtAbertura.SetDataColumn(() => abertura);
                txtAbertura.DefaultTextControl = txtAberturaDescricao;
                txtAbertura.ConsultaUrl = "~/Consultas/Financeiro/Registradora/FrmConsulta_FinanceiroRegistradoraAbertura.aspx";

                txtAbertura.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtAbertura.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtAbertura.AddSearchComplete(abertura, txtAbertura_OnSearchComplete);

                //CentroCusto
                var centroCusto = new FinanceiroCentroCustoVO();
                txtCentroCusto.SetDataColumn(() => centroCusto);
                txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
                txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";

                txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                //SUPERVISOR
                var supervisor = new SupervisorOperacionalVO();
                txtSupervisor.SetDataColumn(() => supervisor);
                txtSupervisor.DefaultTextControl = txtSupervisorDescricao;
                txtSupervisor.ConsultaUrl = "~/Cadastros/Supervisao/FrmCad_SupervisorOperacional.aspx";

                txtSupervisor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtSupervisor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                //Movimenta O NEXT
                txtSupervisorSenha.SetNextFocusComponent(btnConfirmarAjusteRegistradora);

                //Encerramento
                //Abertura
                txtAberturaEncerramento.SetDataColumn(() => abertura);
                txtAberturaEncerramento.DefaultTextControl = txtAberturaEncerramentoDescricao;
                txtAberturaEncerramento.ExpressionList = ExpressionList.New(
                    () => abertura.Id,
                    () => abertura.DataAbertura,
                    () => abertura.DataEncerramento);
                txtAberturaEncerramento.ConsultaUrl = "~/Consultas/Financeiro/Registradora/FrmConsulta_FinanceiroRegistradoraAbertura.aspx";

                txtAberturaEncerramento.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtAberturaEncerramento.DirectEvents.SpecialKey.Event +=
                    UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtAberturaEncerramento.AddSearchComplete(abertura, txtAberturaEncerramento_OnSearchComplete);


                btnConfirmarAjusteRegistradora.DirectClick += btnConfirmarAjusteRegistradora_Click;
                btnCancelarAjusteRegistradora.Listeners.Click.Handler += ExtHelper.Hide(windowAjusteRegistradora);

                txtCredito.NextComponentFocus = btnConfirmarEncerramento;
                btnConfirmarEncerramento.DirectClick += btnConfirmarEncerramento_Click;
                btnCancelarEncerramento.Listeners.Click.Handler += ExtHelper.Hide(windowEncerramento);

                txtDinheiro.AddBlur(CalculoDiferenca_Blur);
                txtCartao.AddBlur(CalculoDiferenca_Blur);
                txtDuplicata.AddBlur(CalculoDiferenca_Blur);
                txtCheque.AddBlur(CalculoDiferenca_Blur);
                txtBoleto.AddBlur(CalculoDiferenca_Blur);
                txtCredito.AddBlur(CalculoDiferenca_Blur);

                if (!IsPostBack)
                {
                    cmbTipo.FillFromEnum<FaturamentoTipoEnum>();
                    cmbTipo.Items.RemoveAt(0); //REMOVE A FaturamentoTipoEnum.NaoMapeado
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Financeiro.Registradora")]
        public void btnImprimirRelatorioMovimentacao(bool result)
        {
            try
            {
                if (!result) return;

                var sm = (RowSelectionModel)consulta.GridPanel.SelectionModel[0];
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var movimentacaoEspecieVW = new RegistradoraMovimentacaoVW();
                movimentacaoEspecieVW.SetPrimaryKey(sm.SelectedRecordID);

                var registradoraMovimentacaoEspecieVO = new RegistradoraMovimentacaoEspecieVO();
                var reciboImpressao = registradoraMovimentacaoEspecieVO.GetEntityByCriteria(
                    ExpressionList.New(
                        () => registradoraMovimentacaoEspecieVO.Id,
                        () => registradoraMovimentacaoEspecieVO.Operacao.Empresa.Id),
                    DetachedCriteria.New(
                        () => registradoraMovimentacaoEspecieVO.Id == movimentacaoEspecieVW.Id
                        ));

                ImprimirRecibo(reciboImpressao);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        private OperacaoVO GetOperacaoVO()
        {
            string id;
            try
            {
                if (consulta.GetSelectedCount != 1)
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");

                id = consulta.GetSelectedId;

                if (id == null)
                    throw new Exception("É necessário selecionar uma linha do grid!");

                var registradoraMovimentacaoVW = new RegistradoraMovimentacaoVW();
                registradoraMovimentacaoVW = registradoraMovimentacaoVW.GetEntityByCriteria(
                    ExpressionList.New(
                        () => registradoraMovimentacaoVW.Operacao),
                    DetachedCriteria.NewFromKeys(registradoraMovimentacaoVW, id));

                return registradoraMovimentacaoVW.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
                return null;
            }
        }

        private void menuEncerrarRegistradora_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                ControlUtils.LimpaTodosOsCamposNoContainer(windowEncerramento);
                windowEncerramento.Show();

                txtAberturaEncerramento.Focus();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void menuTransferirTesouraria_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var page = Repository.Paginas["~/Operacoes/Financeiro/Registradora/FrmTransferenciaRegistradoraParaTesouraria.aspx"];
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, page.TituloPage, Page,
                    string.Format("{0}?TabId={1}&GridId={2}", page.Url, consulta.TabPanel.ClientID, consulta.GridPanel.ClientID), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuIncluirCredito_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var page = Repository.Paginas["~/Operacoes/Financeiro/Registradora/FrmInclusaoRegistradora.aspx"];
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Inclusão Crédito", Page,
                    String.Format(page.Url + "?IsDebito=false&PageId={0}&TabId={1}&GridId={2}", page.Id, consulta.TabPanel.ClientID, consulta.GridPanel.ClientID), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuIncluirDebito_DirectClick(object sender, DirectEventArgs e)
        {

            var page = Repository.Paginas["~/Operacoes/Financeiro/Registradora/FrmInclusaoRegistradora.aspx"];
            ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Inclusão Débito", Page,
                String.Format(page.Url + "?IsDebito=true&PageId={0}&TabId={1}&GridId={2}", page.Id, consulta.TabPanel.ClientID, consulta.GridPanel.ClientID), true);
        }

        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var sm = (RowSelectionModel)consulta.GridPanel.SelectionModel[0];
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var pagina = Repository.Paginas["~/Operacoes/Financeiro/Registradora/FrmDetalharMovimentacao.aspx"];
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Editar", Page,
                    string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}", pagina.Url,
                    consulta.TabPanel.ClientID, consulta.GridPanel.ClientID, consulta.GetSelectedId,
                    OperacaoTipoEnum.Editar), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var sm = (RowSelectionModel)consulta.GridPanel.SelectionModel[0];
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var pagina = Repository.Paginas["~/Operacoes/Financeiro/Registradora/FrmDetalharMovimentacao.aspx"];
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Detalhar", Page,
                    string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}", pagina.Url,
                    consulta.TabPanel.ClientID, consulta.GridPanel.ClientID, consulta.GetSelectedId,
                    OperacaoTipoEnum.Detalhar),
                    true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuDetalharMovimentacoes_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var sm = (RowSelectionModel)consulta.GridPanel.SelectionModel[0];
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var movimentacao = new RegistradoraMovimentacaoVW();
                movimentacao = consulta.GridPanel.GetSelectedEntity<RegistradoraMovimentacaoVW>(ExpressionList.New(
                    () => movimentacao.Operacao.Id,
                    () => movimentacao.Operacao.Empresa.Id));

                var pagina = Repository.Paginas[@"~/Operacoes/Financeiro/ContasReceber/FrmDetalhesMovimentacao.aspx"];
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Detalhar Movimentações", Page,
                    string.Format("{0}?TabId={1}&Operacao={2}", pagina.Url, "parent." + consulta.TabPanel.ClientID,
                    movimentacao.Operacao.PrimaryKey.Encrypt()), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void menuRateio_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var sm = (RowSelectionModel)consulta.GridPanel.SelectionModel[0];
                if (sm.SelectedRows.Count != 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var movimentacaoEspecieVW = new RegistradoraMovimentacaoVW();
                movimentacaoEspecieVW.SetPrimaryKey(sm.SelectedRecordID);

                var registradoraMovimentacaoEspecieVO = new RegistradoraMovimentacaoEspecieVO();
                var registradoraMovimentacao = registradoraMovimentacaoEspecieVO.GetEntityByCriteria(
                    ExpressionList.New(
                        () => registradoraMovimentacaoEspecieVO.RegistroFinanceiro.Id,
                        () => registradoraMovimentacaoEspecieVO.RegistroFinanceiro.Empresa.Id,
                        () => registradoraMovimentacaoEspecieVO.Debito,
                        () => registradoraMovimentacaoEspecieVO.Credito,
                        () => registradoraMovimentacaoEspecieVO.Saldo),
                    DetachedCriteria.New(() =>
                        registradoraMovimentacaoEspecieVO.Id == movimentacaoEspecieVW.Id
                    ));


                var registroFinanceiro = new RegistroFinanceiroVO();
                registroFinanceiro = registroFinanceiro.GetEntityByCriteria(
                    ExpressionList.New(
                        () => registroFinanceiro.Id,
                        () => registroFinanceiro.Empresa.Id),
                    DetachedCriteria.New(() => registroFinanceiro.Id == registradoraMovimentacao.RegistroFinanceiro.Id,
                                         () => registroFinanceiro.Empresa.Id == registradoraMovimentacao.RegistroFinanceiro.Empresa.Id));

                ucCentroCustoRateio.Open(
                    registradoraMovimentacao.Titulo,
                    registroFinanceiro,
                    registradoraMovimentacao.Saldo,
                    registradoraMovimentacao.IsRateavel,
                    registradoraMovimentacao.MensagemIsNotRateavel);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region Encerramento

        private void CalculoDiferenca_Blur(object sender, DirectEventArgs e)
        {
            try
            {
                var vlDinheiroCalculado = txtDinheiroCalculado.GetDecimalValue();
                var vlCartaoCalculado = txtCartaoCalculado.GetDecimalValue();
                var vlDuplicataCalculado = txtDuplicataCalculado.GetDecimalValue();
                var vlChequeCalculado = txtChequeCalculado.GetDecimalValue();
                var vlBoletoCalculado = txtBoletoCalculado.GetDecimalValue();
                var vlCreditoCalculado = txtCreditoCalculado.GetDecimalValue();

                var vlDinheiro = txtDinheiro.GetDecimalValue();
                var vlCartao = txtCartao.GetDecimalValue();
                var vlDuplicata = txtDuplicata.GetDecimalValue();
                var vlCheque = txtCheque.GetDecimalValue();
                var vlBoleto = txtBoleto.GetDecimalValue();
                var vlCredito = txtCredito.GetDecimalValue();

                txtDinheiroDiferenca.SetTextValue(vlDinheiro - vlDinheiroCalculado);
                txtCartaoDiferenca.SetTextValue(vlCartao - vlCartaoCalculado);
                txtDuplicataDiferenca.SetTextValue(vlDuplicata - vlDuplicataCalculado);
                txtChequeDiferenca.SetTextValue(vlCheque - vlChequeCalculado);
                txtBoletoDiferenca.SetTextValue(vlBoleto - vlBoletoCalculado);
                txtCreditoDiferenca.SetTextValue(vlCredito - vlCreditoCalculado);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        private void txtAbertura_OnSearchComplete(IEntity obj)
        {
            try
            {
                var abertura = (RegistradoraAberturaVO)obj;

                var tipoTipoMovimentacao = cmbTipo.GetValue<FaturamentoTipoEnum>();
                var saldoFinal = RegistradoraBusiness.GetSaldoAbertura(abertura, tipoTipoMovimentacao);

                if (saldoFinal < 0)
                {
                    saldoFinal *= -1;
                    radioCredito.Checked = true;
                }
                else
                {
                    radioDebito.Checked = true;
                }

                txtValor.SetTextValue(saldoFinal);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void txtAberturaEncerramento_OnSearchComplete(IEntity obj)
        {
            try
            {
                var registradoraAbertura = (RegistradoraAberturaVO)obj;

                if (!registradoraAbertura.DataEncerramento.HasValue)
                {
                    var vlDinheiroCalculado = RegistradoraBusiness.GetSaldoAberturaDinheiro(registradoraAbertura);
                    var vlCartaoCalculado = RegistradoraBusiness.GetValorCartao(registradoraAbertura);
                    var vlDuplicataCalculado = RegistradoraBusiness.GetValorDuplicata(registradoraAbertura);
                    var vlChequeCalculado = RegistradoraBusiness.GetValorCheque(registradoraAbertura);
                    var vlBoletoCalculado = RegistradoraBusiness.GetValorBoleto(registradoraAbertura);
                    var vlCreditoCalculado = RegistradoraBusiness.GetValorCredito(registradoraAbertura);

                    txtDinheiroCalculado.SetTextValue(vlDinheiroCalculado);
                    txtCartaoCalculado.SetTextValue(vlCartaoCalculado);
                    txtDuplicataCalculado.SetTextValue(vlDuplicataCalculado);
                    txtChequeCalculado.SetTextValue(vlChequeCalculado);
                    txtBoletoCalculado.SetTextValue(vlBoletoCalculado);
                    txtCreditoCalculado.SetTextValue(vlCreditoCalculado);

                    var vlDinheiro = txtDinheiro.GetDecimalValue();
                    var vlCartao = txtCartao.GetDecimalValue();
                    var vlDuplicata = txtDuplicata.GetDecimalValue();
                    var vlCheque = txtCheque.GetDecimalValue();
                    var vlBoleto = txtBoleto.GetDecimalValue();
                    var vlCredito = txtCredito.GetDecimalValue();

                    txtDinheiroDiferenca.SetTextValue(vlDinheiro - vlDinheiroCalculado);
                    txtCartaoDiferenca.SetTextValue(vlCartao - vlCartaoCalculado);
                    txtDuplicataDiferenca.SetTextValue(vlDuplicata - vlDuplicataCalculado);
                    txtChequeDiferenca.SetTextValue(vlCheque - vlChequeCalculado);
                    txtBoletoDiferenca.SetTextValue(vlBoleto - vlBoletoCalculado);
                    txtCreditoDiferenca.SetTextValue(vlCredito - vlCreditoCalculado);
                }
                else
                {
                    txtDinheiroCalculado.SetTextValue(0);
                    txtCartaoCalculado.SetTextValue(0);
                    txtDuplicataCalculado.SetTextValue(0);
                    txtChequeCalculado.SetTextValue(0);
                    txtBoletoCalculado.SetTextValue(0);
                    txtCreditoCalculado.SetTextValue(0);
                    txtDinheiroDiferenca.SetTextValue(0);
                    txtCartaoDiferenca.SetTextValue(0);
                    txtDuplicataDiferenca.SetTextValue(0);
                    txtChequeDiferenca.SetTextValue(0);
                    txtBoletoDiferenca.SetTextValue(0);
                    txtCreditoDiferenca.SetTextValue(0);

                    ControlUtils.ShowNotificationError("Esta abertura já está encerrada.");
                    txtAberturaEncerramento.ClearTexts();
                    txtAberturaEncerramento.Focus();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void btnConfirmarEncerramento_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var vlDinheiro = txtDinheiro.GetDecimalValue();
                var vlCartao = txtCartao.GetDecimalValue();
                var vlDuplicata = txtDuplicata.GetDecimalValue();
                var vlCheque = txtCheque.GetDecimalValue();
                var vlBoleto = txtBoleto.GetDecimalValue();
                var vlCredito = txtCredito.GetDecimalValue();

                if (vlDinheiro == 0.00M || vlCartao == 0.00M || vlDuplicata == 0.00M || vlCheque == 0.00M || vlBoleto == 0.00M || vlCredito == 0.00M)
                {
                    MessageUtils.ConfirmYesNo("Confirmação", "Alguns valores estão conferidos como zero, deseja realmente confirmar a operação?",
                        ChecarEncerrarRegistradoraPDV, MessageBox.Icon.QUESTION);
                }
                else
                {
                    ChecarEncerrarRegistradoraPDV(true);
                }


            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #region Checa Opção de Liberação

        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Financeiro.Registradora")]
        public void ChecarEncerrarRegistradoraPDV(bool resposta)
        {
            try
            {
                if (!resposta) return;

                var abertura = new RegistradoraAberturaVO();
                abertura = txtAberturaEncerramento.GetEntity<RegistradoraAberturaVO>(ExpressionList.New(
                    () => abertura.Id,
                    () => abertura.IsPdv,
                    () => abertura.IpAbertura,
                    () => abertura.NomePcAbertura));

                if (abertura.IsPdv)
                {
                    OperacaoLiberacaoControl.VerificarLiberacoes += () => VerificarLiberacoesEncerramento(abertura);
                    OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                    OperacaoLiberacaoControl.OnVerificarLiberacoes();
                }
                else
                {
                    ConfirmarEncerramento();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void VerificarLiberacoesEncerramento(RegistradoraAberturaVO abertura)
        {
            OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.EncerrarRegistradoraPDVGestor(abertura));
        }

        #endregion

        public void ConfirmarEncerramento()
        {
            try
            {
                var empresaLogada = PageUtils.GetEmpresaLogada(Page);
                var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                var registradoraAbertura = new RegistradoraAberturaVO();
                registradoraAbertura = txtAberturaEncerramento.GetEntity<RegistradoraAberturaVO>(ExpressionList.New(
                    () => registradoraAbertura.Id,
                    () => registradoraAbertura.IsPdv,
                    () => registradoraAbertura.Registradora.Id,
                    () => registradoraAbertura.Registradora.Descricao,
                    () => registradoraAbertura.Registradora.IsPDV,
                    () => registradoraAbertura.Registradora.Empresa.Id,
                    () => registradoraAbertura.DataEncerramento,
                    () => registradoraAbertura.HoraEncerramento));

                if (registradoraAbertura == null)
                {
                    txtAberturaEncerramento.Focus();
                    throw new Exception("É necessário selecionar uma abertura.");
                }

                if (registradoraAbertura.DataEncerramento != null)
                {
                    txtAberturaEncerramento.Focus();
                    throw new Exception("Esta abertura ja está encerrada.");
                }

                var tesouraria = PreferenciaUsuarioFinanceiroBusiness.GetTesourariaPadrao(PageUtils.GetEmpresaLogada(Page), usuarioLogado);
                if (tesouraria == null)
                {
                    throw new Exception($"Configure uma tesouraria padrão nas preferências deste usuário.");
                }

                var centroCusto = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoTransferenciaRegistradoraTesouraria(empresaLogada);
                if (centroCusto == null)
                {
                    throw new Exception($"Configure um centro de custo de transferência de registradora para tesouraria nas preferências de empresa.");
                }

                using var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null);
                try
                {
                    em.BeginTransaction();

                    var operacao = OperacaoBusiness.GerarOperacao(empresaLogada, usuarioLogado, true);

                    operacao.Descricao = $"Encerramento de Registradora - Abertura [{ConvertibleUtils.ToInteger(registradoraAbertura.Id)}]";
                    em.Save(operacao);

                    var registradoraAberturaEncerramento = new RegistradoraEncerramentoVO
                    {
                        Abertura = registradoraAbertura,
                        Operacao = operacao,
                    };

                    var vlDinheiro = txtDinheiro.GetDecimalValue();
                    var vlCartao = txtCartao.GetDecimalValue();
                    var vlDuplicata = txtDuplicata.GetDecimalValue();
                    var vlCheque = txtCheque.GetDecimalValue();
                    var vlBoleto = txtBoleto.GetDecimalValue();
                    var vlCredito = txtCredito.GetDecimalValue();

                    var obsMovimentos = "";
                    var obsEspeciesDinheiro = "";
                    var obsEspeciesCartao = "";
                    var obsEspeciesDuplicata = "";
                    var obsEspeciesCheque = "";
                    var obsEspeciesBoleto = "";
                    var obsEspeciesCredito = "";

                    obsMovimentos = FormaterUtils.FormatString("Encerramento Registradora[{0} - {1}] para Tesouraria[{2} - {3}] - Valor: {4}",
                        new object[] { registradoraAbertura.Registradora.Id, registradoraAbertura.Registradora.Descricao,
                        tesouraria.Id, tesouraria.Descricao, vlDinheiro.FormatDecimal() });

                    var obsEncerramentoGeral = $"Encerramento geral [{ConvertibleUtils.ToInteger(registradoraAbertura.Id)}]";

                    if (registradoraAbertura.IsPdv)
                    {
                        obsMovimentos = FormaterUtils.FormatString("Encerramento de PDV pelo gestor Registradora[{0} - {1}] para Tesouraria[{2} - {3}] - Valor: {4}",
                          new object[] { registradoraAbertura.Registradora.Id, registradoraAbertura.Registradora.Descricao,
                          tesouraria.Id, tesouraria.Descricao, vlDinheiro.FormatDecimal() });

                        obsEncerramentoGeral = $"Encerramento geral de PDV pelo gestor [{ConvertibleUtils.ToInteger(registradoraAbertura.Id)}]";

                        obsEspeciesDinheiro = $"Sangria Encerramento de PDV pelo gestor [{ConvertibleUtils.ToInteger(registradoraAbertura.Id)}] Dinheiro R${vlDinheiro:0.00}";
                        obsEspeciesCartao = $"Sangria Encerramento de PDV pelo gestor [{ConvertibleUtils.ToInteger(registradoraAbertura.Id)}] Cartão R${vlCartao:0.00}";
                        obsEspeciesDuplicata = $"Sangria Encerramento de PDV pelo gestor [{ConvertibleUtils.ToInteger(registradoraAbertura.Id)}] Duplicata R${vlDuplicata:0.00}";
                        obsEspeciesCheque = $"Sangria Encerramento de PDV pelo gestor [{ConvertibleUtils.ToInteger(registradoraAbertura.Id)}] Cheque R${vlCheque:0.00}";
                        obsEspeciesBoleto = $"Sangria Encerramento de PDV pelo gestor [{ConvertibleUtils.ToInteger(registradoraAbertura.Id)}] Boleto R${vlBoleto:0.00}";
                        obsEspeciesCredito = $"Sangria Encerramento de PDV pelo gestor [{ConvertibleUtils.ToInteger(registradoraAbertura.Id)}] Crédito R${vlCredito:0.00}";
                    }
                    else
                    {
                        obsEspeciesDinheiro = $"Sangria Encerramento [{ConvertibleUtils.ToInteger(registradoraAbertura.Id)}] Dinheiro R${vlDinheiro:0.00}";
                        obsEspeciesCartao = $"Sangria Encerramento [{ConvertibleUtils.ToInteger(registradoraAbertura.Id)}] Cartão R${vlCartao:0.00}";
                        obsEspeciesDuplicata = $"Sangria Encerramento [{ConvertibleUtils.ToInteger(registradoraAbertura.Id)}] Duplicata R${vlDuplicata:0.00}";
                        obsEspeciesCheque = $"Sangria Encerramento [{ConvertibleUtils.ToInteger(registradoraAbertura.Id)}] Cheque R${vlCheque:0.00}";
                        obsEspeciesBoleto = $"Sangria Encerramento [{ConvertibleUtils.ToInteger(registradoraAbertura.Id)}] Boleto R${vlBoleto:0.00}";
                        obsEspeciesCredito = $"Sangria Encerramento [{ConvertibleUtils.ToInteger(registradoraAbertura.Id)}] Crédito R${vlCredito:0.00}";
                    }

                    registradoraAberturaEncerramento.ValorConferenciaDinheiro = vlDinheiro;
                    registradoraAberturaEncerramento.ValorConferenciaCartao = vlCartao;
                    registradoraAberturaEncerramento.ValorConferenciaDuplicata = vlDuplicata;
                    registradoraAberturaEncerramento.ValorConferenciaCheque = vlCheque;
                    registradoraAberturaEncerramento.ValorConferenciaBoleto = vlBoleto;
                    registradoraAberturaEncerramento.ValorConferenciaCredito = vlCredito;
                    registradoraAberturaEncerramento.ValorConferenciaVale = 0.00M;
                    registradoraAberturaEncerramento.ValorConferenciaPix = 0.00M;

                    em.Save(registradoraAberturaEncerramento);

                    var operacaoId = operacao.Id.FormatInteger();

                    //RegistradoraMovimentacaoEspecie das Movimentacao Tesouraria com a Registradora
                    var registradoraMovimentacao = RegistradoraBusiness.InserirMovimentacaoEspecie(em,
                        empresaLogada, usuarioLogado, operacao, null,
                        registradoraAbertura, -vlDinheiro, 0.00M, centroCusto, obsEspeciesDinheiro, operacaoId, true);

                    var tesouraMovimentacao = TesourariaBusiness.InserirMovimentacaoEspecie(em,
                         empresaLogada, usuarioLogado, operacao, null,
                         tesouraria, vlDinheiro, centroCusto, obsMovimentos, operacaoId, true);

                    registradoraMovimentacao.Tesouraria = tesouraria;
                    tesouraMovimentacao.RegistradoraAbertura = registradoraAbertura;

                    em.Save(registradoraMovimentacao);
                    em.Save(tesouraMovimentacao);

                    //RegistradoraMovimentacaoDocumento
                    var registradoraDocumentoCartao = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(registradoraAbertura,
                        null,
                        operacao,
                        usuarioLogado, -vlCartao, FaturamentoTipoEnum.Cartao,
                        operacaoId,
                        obsEspeciesCartao);

                    registradoraDocumentoCartao.CentroCusto = centroCusto;
                    em.Save(registradoraDocumentoCartao);

                    var registradoraDocumentoDuplicata = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(registradoraAbertura,
                        null,
                        operacao,
                        usuarioLogado, -vlDuplicata, FaturamentoTipoEnum.Duplicata,
                        operacaoId,
                        obsEspeciesDuplicata);
                    registradoraDocumentoDuplicata.CentroCusto = centroCusto;
                    em.Save(registradoraDocumentoDuplicata);

                    var registradoraDocumentoCheque = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(registradoraAbertura,
                        null,
                        operacao,
                        usuarioLogado, -vlCheque, FaturamentoTipoEnum.Cheque,
                        operacaoId,
                        obsEspeciesCheque);
                    registradoraDocumentoCheque.CentroCusto = centroCusto;
                    em.Save(registradoraDocumentoCheque);

                    var registradoraDocumentoBoleto = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(registradoraAbertura,
                        null,
                        operacao,
                        usuarioLogado, -vlBoleto, FaturamentoTipoEnum.Boleto,
                        operacaoId,
                        obsEspeciesBoleto);
                    registradoraDocumentoBoleto.CentroCusto = centroCusto;
                    em.Save(registradoraDocumentoBoleto);

                    var registradoraDocumentoCredito = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(registradoraAbertura,
                        null,
                        operacao,
                        usuarioLogado, -vlCredito, FaturamentoTipoEnum.Credito,
                        operacaoId,
                        obsEspeciesCredito);
                    registradoraDocumentoCredito.CentroCusto = centroCusto;
                    em.Save(registradoraDocumentoCredito);

                    //RegistradoraMovimentacao Zerada
                    RegistradoraBusiness.InserirMovimentacaoEspecie(em,
                       empresaLogada, usuarioLogado, operacao, null,
                       registradoraAbertura, 0.00M, 0.00M, centroCusto, obsEncerramentoGeral, operacaoId, true, isEncerramento: true);

                    registradoraAbertura.DataEncerramento = DateTime.Now.Date;
                    registradoraAbertura.HoraEncerramento = DateTime.Now.TimeOfDay;
                    registradoraAbertura.IsEncerrada = true;
                    registradoraAbertura.UsuarioEncerramento = usuarioLogado;

                    em.Save(registradoraAbertura,
                        () => registradoraAbertura.DataEncerramento,
                        () => registradoraAbertura.HoraEncerramento,
                        () => registradoraAbertura.IsEncerrada,
                        () => registradoraAbertura.UsuarioEncerramento);

                    var isEnviarRalbetoEncerramentoRegistradora = PreferenciaEmpresaFinanceiroBusiness.IsEnviarRalbetoEncerramentoRegistradora(em, empresaLogada);
                    if (isEnviarRalbetoEncerramentoRegistradora)
                    {
                        RalbetoBusiness.InserirRalbetoAutomaticoEncerramentoRegistradora(em, empresaLogada, usuarioLogado, registradoraAbertura);
                    }

                    em.CommitTransaction();

                    FinanceiroReportUtils.PrintEncerramentoTab(Page, consulta.TabPanel.ID, registradoraAbertura);

                    consulta.ReloadGrid();
                    windowEncerramento.Hide();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }

        }

        #endregion

        #region Ajuste de Registradora

        private void btnConfirmarAjusteRegistradora_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var tesouraria = new FinanceiroTesourariaVO();
                tesouraria = txtTesouraria.GetEntity<FinanceiroTesourariaVO>(ExpressionList.New(
                       () => tesouraria.Id
                   ));

                var registradora = new FinanceiroRegistradoraVO();
                registradora = txtRegistradora.GetEntity<FinanceiroRegistradoraVO>(ExpressionList.New(
                       () => registradora.Id
                   ));

                if (registradora == null)
                {
                    txtRegistradora.Focus();
                    throw new Exception("É necessário selecionar uma registradora.");
                }

                var centroCusto = new FinanceiroCentroCustoVO();
                centroCusto = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>(ExpressionList.New(
                       () => centroCusto.Id
                   ));

                if (centroCusto == null)
                {
                    txtCentroCusto.Focus();
                    throw new Exception("É necessário selecionar um centro de custo.");
                }

                var abertura = new RegistradoraAberturaVO();
                abertura = txtAbertura.GetEntity<RegistradoraAberturaVO>(ExpressionList.New(
                       () => abertura.Id,
                       () => abertura.Registradora.Id,
                       () => abertura.DataEncerramento,
                       () => abertura.HoraEncerramento));

                if (abertura == null)
                {
                    txtAbertura.Focus();
                    throw new Exception("É necessário selecionar uma abertura.");
                }

                if (registradora.Id != abertura.Registradora.Id)
                {
                    throw new Exception("A abertura deve ser da mesma registradora selecionada.");
                }

                if (abertura.DataEncerramento == null)
                {
                    txtAbertura.Focus();
                    throw new Exception("A abertura deve estar encerrada.");
                }

                var supervisor = new SupervisorOperacionalVO();
                supervisor = txtSupervisor.GetEntity<SupervisorOperacionalVO>(ExpressionList.New(
                    () => supervisor.Usuario.Id,
                    () => supervisor.Senha
                  ));

                if (supervisor == null)
                {
                    txtSupervisor.Focus();
                    throw new Exception("É necessário selecionar um supervisor.");
                }

                if (supervisor.Senha.Decrypt() != txtSupervisorSenha.Text)
                {
                    txtSupervisorSenha.Focus();
                    throw new Exception("Autênticação do supervisor incorreta.");
                }

                var valor = txtValor.GetDecimalValue();

                if (radioDebito.Checked)
                {
                    valor *= -1;
                }

                var tipo = cmbTipo.GetValue<FaturamentoTipoEnum>();

                var empresaLogada = PageUtils.GetEmpresaLogada(Page);
                var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                var supervisaoLiberacao = SupervisorOperacaoLiberacaoBusiness.OperacaoLiberacao(empresaLogada, usuarioLogado);
                var supervisaoLiberacaoItem = SupervisorOperacaoLiberacaoBusiness.AjusteRegistradora(registradora, abertura, valor);

                supervisaoLiberacaoItem.SupervisorOperacaoLiberacao = supervisaoLiberacao;
                supervisaoLiberacaoItem.SaveSingleOperation();

                using var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null);
                try
                {
                    em.BeginTransaction();

                    if (!SupervisorOperacaoLiberacaoBusiness.HasSupervisorTodosAcessos(em, supervisor, supervisaoLiberacao))
                        throw new Exception("Este supervisor não tem permissão para realizar esta operação.");

                    supervisaoLiberacao.Respondida = true;
                    supervisaoLiberacao.Liberada = true;
                    em.Save(supervisaoLiberacao,
                        () => supervisaoLiberacao.Respondida,
                        () => supervisaoLiberacao.Liberada);


                    var dataHora = DateTimeUtils.CreateDateTime(abertura.DataEncerramento, abertura.HoraEncerramento);

                    string msgInsercao = $"Ajuste de registradora em {tipo.Description()} realizado pelo usuário [{usuarioLogado.Nome}] às {DateTime.Now:dd/MM/yyyy HH:mm}";

                    switch (tipo)
                    {
                        case FaturamentoTipoEnum.NaoMapeado:
                            throw new Exception("Não é possível lançar Ajuste de Registradora para um tipo não mapeado.");

                        case FaturamentoTipoEnum.Dinheiro:
                            if (tesouraria == null)
                            {
                                txtTesouraria.Focus();
                                throw new Exception("É necessário selecionar uma tesouraria.");
                            }

                            var registradoraMovimentacaoEspecie = RegistradoraBusiness.InserirMovimentacaoEspecie(em, empresaLogada,
                                usuarioLogado, null, null,
                                abertura, valor, 0.00M, centroCusto, msgInsercao, null, true, dataHora);

                            var tesourariaMovimentacao = TesourariaBusiness.InserirMovimentacaoEspecie(em, empresaLogada,
                                usuarioLogado, registradoraMovimentacaoEspecie.Operacao, null,
                                tesouraria, valor * -1, centroCusto, registradoraMovimentacaoEspecie.Observacao, null, true);

                            registradoraMovimentacaoEspecie.Tesouraria = tesouraria;
                            tesourariaMovimentacao.RegistradoraAbertura = abertura;

                            em.Save(registradoraMovimentacaoEspecie, () => registradoraMovimentacaoEspecie.Tesouraria);
                            em.Save(tesourariaMovimentacao, () => tesourariaMovimentacao.RegistradoraAbertura);
                            break;

                        default:
                            var operacao = OperacaoBusiness.GerarOperacao(empresaLogada, usuarioLogado, true);
                            operacao.Descricao = $"Inclusão de Movimentação de Documento na Registradora [{registradora.Id:0}]";
                            em.Save(operacao);

                            var registradoraMovimentacaoDocumento = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(abertura, null,
                                operacao, usuarioLogado, valor, tipo, null, msgInsercao);

                            registradoraMovimentacaoDocumento.Data = dataHora.ToDateTime();
                            registradoraMovimentacaoDocumento.DataHora = dataHora.ToDateTime();
                            registradoraMovimentacaoDocumento.Hora = dataHora.ToDateTime().TimeOfDay;
                            registradoraMovimentacaoDocumento.CentroCusto = centroCusto;

                            em.Save(registradoraMovimentacaoDocumento);

                            ControlUtils.ShowMessageBox("Ajustes de Registradora em " + tipo.Description() + " não geram contra-partida na tesouraria.");
                            break;
                    }

                    em.CommitTransaction();

                    consulta.ReloadGrid();
                    windowAjusteRegistradora.Hide();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void menuAjusteRegistradora_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                ControlUtils.LimpaTodosOsCamposNoContainer(windowAjusteRegistradora);

                var registradoraMovimentacao = new RegistradoraMovimentacaoVW();
                registradoraMovimentacao = consulta.GridPanel.GetSelectedEntity<RegistradoraMovimentacaoVW>(ExpressionList.New(
                          () => registradoraMovimentacao.RegistradoraAbertura.Registradora.Id,
                          () => registradoraMovimentacao.RegistradoraAbertura.Registradora.Descricao,
                          () => registradoraMovimentacao.RegistradoraAbertura.Id,
                          () => registradoraMovimentacao.RegistradoraAbertura.DataAbertura,
                          () => registradoraMovimentacao.Tipo
                      ));

                if (registradoraMovimentacao != null)
                {
                    cmbTipo.SetValue(registradoraMovimentacao.Tipo);
                    txtRegistradora.SearchEntity(registradoraMovimentacao.RegistradoraAbertura.Registradora);
                    txtAbertura.SearchEntity(registradoraMovimentacao.RegistradoraAbertura);
                }
                else
                {
                    cmbTipo.SetValueAndFireSelect(FaturamentoTipoEnum.Dinheiro);
                }

                windowAjusteRegistradora.Show();
                txtRegistradora.Focus();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        private void consulta_PrepareGridFiltersNotPostBack()
        {
            var registradoraMovimentacao = new RegistradoraMovimentacaoVW();

            var usuarioLogado = PageUtils.GetUsuarioLogado(Page);
            registradoraPadrao = RegistradoraBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuarioLogado);
            var isTodasRegistradoras = PreferenciaUsuarioFinanceiroBusiness.IsTodasRegistradoras(PageUtils.GetEmpresaLogada(Page), usuarioLogado);

            if (registradoraPadrao != null && !isTodasRegistradoras)
            {
                consulta.GridPanel.AddPreFilter(() => registradoraMovimentacao.RegistradoraAbertura.Registradora.Id, registradoraPadrao.Id, true);
            }
        }

        private void consulta_PrepareGridFilters()
        {
            #region Filtros

            var registradoraMovimentacao = new RegistradoraMovimentacaoVW();

            var parameters = registradoraPadrao == null ? null : new object[] { registradoraPadrao };

            consulta.GridPanel.InitFilters(registradoraMovimentacao, false, false, false);

            consulta.GridPanel.AddFilter(() => registradoraMovimentacao.Operacao.Empresa,
                "Empresa", true, null, "Empresa", false, null, true);
            consulta.GridPanel.AddFilter(() => registradoraMovimentacao.RegistradoraAbertura, "Abertura", true,
                filterName: "RegistradoraAbertura");
            consulta.GridPanel.AddFilter(() => registradoraMovimentacao.RegistradoraAbertura.Registradora, "Registradora", true,
                parameters);
            consulta.GridPanel.AddFilter(() => registradoraMovimentacao.CentroCusto, "Centro de Custo", true);

            consulta.GridPanel.AddFilter(() => registradoraMovimentacao.NumeroDocumento, "Num. Doc.", true);
            consulta.GridPanel.AddFilter(() => registradoraMovimentacao.Observacao, "Observação", true);
            consulta.GridPanel.AddFilter(() => registradoraMovimentacao.Data, OperatorEnum.Between, "Data", filterName: "Data");

            consulta.GridPanel.AddFilter(() => registradoraMovimentacao.Tipo, "Tipo");
            consulta.GridPanel.AddFilter(() => registradoraMovimentacao.IsEncerramentoRegistradora, "Encerramento?");
            #endregion

            //Filtra Grupo Empresarial por Usuario
            EmpresaUtils.ControleGridUsuarioPorEmpresa(consulta.GridPanel);
        }

        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            var movimentacao = new RegistradoraMovimentacaoVW();

            #region Configure Grid

            args.GridPanel.SearchConfig.EntityInstance = movimentacao;
            args.GridPanel.SearchConfig.Title = "Movimentação de Registradoras";
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(
                () => movimentacao.IsEncerramentoRegistradora,
                () => movimentacao.Data,
                () => movimentacao.Hora);

            args.GridPanel.SearchConfig.UseClientSideRenderer = true;
            args.GridPanel.SearchConfig.GetGridDataFn = "((options) => getGridDataRegistradora(" +
                                                        args.GridPanel.ClientID + ", options))";
            args.GridPanel.SearchConfig.RestUrl = "/api/Registradora/GetRegistradoraData";

            #region Columns

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => movimentacao.PrimeiroAnexo, new ColumnMetaData
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-Camera"))
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => movimentacao.Debito, new ColumnMetaData
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalJavascriptRenderer(
                    ImageJavaScriptRenderer.GetInstance("css-class-icon-RedCircle"),
                    ImageJavaScriptRenderer.GetInstance("css-class-icon-BlueCircle"))
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => movimentacao.RegistradoraAbertura.Registradora.Id,
            new ColumnMetaData
            {
                Sortable = true,
                Header = "Registradora",
                Fixed = true,
                Width = 100,
                Alignment = Ext.Net.Alignment.Right,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => movimentacao.RegistradoraAbertura.Id,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Abertura",
                    Fixed = true,
                    Width = 100,
                    Alignment = Ext.Net.Alignment.Right,
                    Renderer = new IntegerRenderer()
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => movimentacao.Operacao.Empresa.Id, new ColumnMetaData
            {
                Alignment = Ext.Net.Alignment.Right,
                Header = "Empresa",
                Width = 100,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => movimentacao.Data,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Data",
                    Fixed = true,
                    Width = 100,
                    Renderer = new DateRenderer()
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => movimentacao.Hora, new ColumnMetaData
            {
                Sortable = true,
                Header = "Hora",
                Fixed = true,
                Width = 70,
                Renderer = new TimeRenderer()
            });

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => movimentacao.CentroCusto.Descricao, new ColumnMetaData
            {
                Header = "Centro de Custo",
                Width = 100,
                Renderer = new TextRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => movimentacao.Tipo, new ColumnMetaData
            {
                Sortable = true,
                Header = "Tipo",
                Width = 80,
                Renderer = new EnumRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => movimentacao.NumeroDocumento, new ColumnMetaData
            {
                Sortable = true,
                Header = "Nr. Documento",
                Width = 150
            });

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => movimentacao.Debito,
                new ColumnMetaData
                {
                    Alignment = Ext.Net.Alignment.Right,
                    Header = "Débito",
                    Width = 100,
                    Renderer = new StyledTextJavascriptRenderer(JavascriptRenderer.JavascriptRendererQualifier.rendererDouble,
                        "color: #CC3333;")
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => movimentacao.Credito,
                new ColumnMetaData
                {
                    Alignment = Ext.Net.Alignment.Right,
                    Width = 100,
                    Header = "Crédito",
                    Renderer = new StyledTextJavascriptRenderer(JavascriptRenderer.JavascriptRendererQualifier.rendererDouble,
                        "color: #3366CC;")
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => movimentacao.SaldoAcumulado,
                new ColumnMetaData
                {
                    Alignment = Ext.Net.Alignment.Right,
                    Sortable = false,
                    Width = 100,
                    Header = "Saldo",
                    Renderer = new ConditionalJavascriptRenderer(
                        new StyledTextJavascriptRenderer(JavascriptRenderer.JavascriptRendererQualifier.rendererDouble,
                            "color: #CC3333;").ClientRendererFunction(),
                        new StyledTextJavascriptRenderer(JavascriptRenderer.JavascriptRendererQualifier.rendererDouble,
                            "color: #3366CC;").ClientRendererFunction(),
                        "rendererNegativeCondition")
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => movimentacao.Saldo,
                new ColumnMetaData
                {
                    Alignment = Ext.Net.Alignment.Right,
                    Width = 100,
                    Header = "Saldo",
                    Hidden = true,
                    Renderer = new DoubleRenderer()
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => movimentacao.PossuiRateio,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    ConfigLabel = "Rateio",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalJavascriptRenderer(
                        ImageJavaScriptRenderer.GetInstance("css-class-icon-Rateio")
                    )
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => movimentacao.Observacao, new ColumnMetaData
            {
                Header = "Observação",
                Width = 400,
                Renderer = new TextRenderer()
            });
            Master.Title = args.GridPanel.SearchConfig.Title;
            #endregion

            #endregion
        }

        public void ImprimirRecibo(RegistradoraMovimentacaoEspecieVO reciboImpressao)
        {
            if (reciboImpressao == null)
            {
                return;
            }
            var parameters = new Dictionary<string, ParameterItem>
            {
                {"cEmpresa", new ParameterItem {
                    Type = typeof(string).ToString(),
                    Value = reciboImpressao.Operacao.Empresa.Id.FormatInteger()}},

                {"cRegistradoraMovimentacaoEspecie", new ParameterItem {
                    Type = typeof(string).ToString(),
                    Value = reciboImpressao.Id.FormatInteger()}
                }
            };

            var relatorio = RegistradoraBusiness.GetMovimentacaoReciboReport();

            ReportUtils.PrintReportTab(Page, consulta.TabPanel.ClientID, "Recibo - " + reciboImpressao.Id.ToString(), relatorio, parameters);
        }

        #region Broker

        public new WMGenericDefault Master
        {
            get
            {
                return (WMGenericDefault)base.Master;
            }
        }

        #endregion
    }
}
