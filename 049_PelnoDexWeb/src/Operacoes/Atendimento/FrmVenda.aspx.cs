using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.NFe.Model.Enums;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Atendimento.Distribuidora;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Operacoes.RetirarItem;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Business.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento.Distribuidora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Atendimento.Distribuidora;
using PelnoDex.Domain.Enums.CRM;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.Gui.Controls.Operacao.CRM;
using PelnoDex.Web.Gui.Controls.Operacao.Email;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Master.Pages.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Relatorios.Operacoes.Atendimento;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using Ext.Net;
using PelnoDex.WebUtils.Utils;
using PelnoDex.WebUtils.Result;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public class FrmVenda : WPGenerica
    {
        private const string OPERACAO_REABRIR_VENDA = "operacao_reabrir_venda";
        private const string OPERACAO_DUPLICAR_ATENDIMENTO = "operacao_duplicar_atendimento";

        private const int PAGE_SIZE = 100;

        protected BorderLayout layoutPrincipal;
        protected PWindow windowIdentificacaoCliente;
        protected Toolbar WindowToolbar;
        protected PButton btnConfirmarClienteIdentificacao;
        protected PButton btnCancelarClienteIdentificacao;
        protected PPanel panelIdentificacaoCliente;
        protected CompositeField CompositeField2;
        protected PEntitySearchField txtModelo;
        protected PTextBox txtModeloDescricao;
        protected PTextBox txtSerie;
        protected CompositeField CompositeField6;
        protected PEntitySearchField txtCfop;
        protected PTextBox txtCfopDescricao;
        protected CompositeField CompositeField3;
        protected PCheckBox chkIgnorarCalreLia;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtCliente;
        protected PTextBox txtClienteDescricao;
        protected PFormButton btnClienteFillForm;
        protected PTriggerField txtCpfCnpj;
        protected PTriggerField txtCep;
        protected PTextBox txtEndereco;
        protected PTextBox txtNumero;
        protected PTextBox txtComplemento;
        protected CompositeField cpfBairro;
        protected PEntitySearchField txtBairro;
        protected PTextBox txtBairroDescricao;
        protected CompositeField cpfMunicipio;
        protected PEntitySearchField txtMunicipio;
        protected PTextBox txtMunicipioNome;
        protected PTextArea txtObservacao;
        protected PPanel panelConsulta;
        protected PLabel lblTitulo;
        protected UcConsulta GridConsulta;
        protected PHidden HiddenPreFilters;
        protected PHidden hiddenLiberacaoKeys;
        protected PHidden hiddenLiberacaoPreFilters;
        protected PHidden hiddenLiberacaoOperacao;

        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; } 

        protected UcEmailOperacao ucEmailOperacao { get; set; }
        protected UcDesistenciaMotivo ucDesistenciaMotivo { get; set; }

        public string TabId { get; set; }

        public new WMGenericDefault Master
        {
            get
            {
                return (WMGenericDefault)base.Master;
            }
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);
            EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(this.Page);

            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
            this.panelConsulta.Controls.Add(OperacaoLiberacaoControl);

            ucDesistenciaMotivo = new UcDesistenciaMotivo();
            ucDesistenciaMotivo.ID = "ucDesistenciaMotivo";
            ucDesistenciaMotivo.FinalizarCancelamentoAtendimento += FinalizarCancelar;
            ucDesistenciaMotivo.FinalizarJustificarAtendimentoCancelado += FinalizarJustificar;
            this.panelConsulta.Controls.Add(ucDesistenciaMotivo);

            PMenuItem menuDetalhar = new PMenuItem();
            menuDetalhar.ID = "menuDetalhar";
            menuDetalhar.Text = "Detalhar";
            menuDetalhar.IconCls = "css-class-btnDetalhar";
            menuDetalhar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuDetalhar_Click);
            GridConsulta.AddMenuItemAcoes(menuDetalhar);

            PMenuItem menuDetalharDependencia = new PMenuItem();
            menuDetalharDependencia.ID = "menuDetalharDependencia";
            menuDetalharDependencia.Text = "Detalhar Dependências";
            menuDetalharDependencia.IconCls = "css-class-btnDetalhar";
            menuDetalharDependencia.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuDetalharDependencia_Click);
            GridConsulta.AddMenuItemAcoes(menuDetalharDependencia);

            if (PreferenciaUsuarioAtendimentoBusiness.IsGerarNfeNfceVenda(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                PMenuItem menuGerarNFe = new PMenuItem();
                menuGerarNFe.ID = "menuGerarNFe";
                menuGerarNFe.Text = "Gerar NFe/NFCe";
                menuGerarNFe.IconCls = "css-class-lancar-nfe";
                menuGerarNFe.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuGerarNFeNFCe_DirectClick);
                menuGerarNFe.DirectEvents.Click.ExtraParams.Add(new Parameter("Confirmacao", "confirmar('Deseja realmente finalizar a Venda como um Documento Fiscal?')", ParameterMode.Raw));
                GridConsulta.AddMenuItemAcoes(menuGerarNFe);
            }

            PMenuItem menuImprimir = new PMenuItem();
            menuImprimir.ID = "menuImprimir";
            menuImprimir.Text = "Imprimir";
            menuImprimir.IconCls = "css-class-icon-print";
            menuImprimir.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuImprimir_Click);
            GridConsulta.AddMenuItemAcoes(menuImprimir);

            if (PreferenciaUsuarioAtendimentoBusiness.IsEstornarVenda(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                PMenuItem menuEstorno = new PMenuItem();
                menuEstorno.ID = "menuEstorno";
                menuEstorno.Text = "Estornar";
                menuEstorno.IconCls = "css-class-btnEditar";
                menuEstorno.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuEstorno_Click);
                GridConsulta.AddMenuItemAcoes(menuEstorno);
            }

            PMenuItem menuEnviarEmail = new PMenuItem();
            menuEnviarEmail.ID = "menuEnviarEmail";
            menuEnviarEmail.Text = "Enviar Email";
            menuEnviarEmail.IconCls = "css-class-btnEnviarEmail";
            menuEnviarEmail.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuEnviarEmail_Click);
            GridConsulta.AddMenuItemAcoes(menuEnviarEmail);

            if (PreferenciaUsuarioAtendimentoBusiness.IsReabrirVenda(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                PMenuItem menuReabrir = new PMenuItem();
                menuReabrir.ID = "menuReabrir";
                menuReabrir.Text = "Reabrir";
                menuReabrir.IconCls = "css-class-icon-atendimento";
                menuReabrir.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Confirmação", "Deseja realmente Reabrir a venda?", MenuReabrir_Click);
                GridConsulta.AddMenuItemAcoes(menuReabrir);
            }

            PMenuItem menuDuplicarAtendimento = new PMenuItem();
            menuDuplicarAtendimento.ID = "menuDuplicarAtendimento";
            menuDuplicarAtendimento.Text = "Clonar Atendimento";
            menuDuplicarAtendimento.IconCls = "css-class-icon-atendimento";
            menuDuplicarAtendimento.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente clonar o atendimento?", MenuDuplicarAtendimento_Click);
            GridConsulta.AddMenuItemAcoes(menuDuplicarAtendimento);

            PMenuItem menuConferencia = new PMenuItem();
            menuConferencia.ID = "menuConferencia";
            menuConferencia.Text = "Conferência";
            menuConferencia.IconCls = "css-class-btnEditar";
            menuConferencia.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuConferencia_Click);
            GridConsulta.AddMenuItemAcoes(menuConferencia);

            if (Repository.ModulosPorEmpresa[empresaLogada.PrimaryKey].Contains("Entrega"))
            {
                PMenuItem menuEntrega = new PMenuItem();
                menuEntrega.ID = "menuEntrega";
                menuEntrega.Text = "Entrega";
                menuEntrega.IconCls = "css-class-icon-Delivery";
                menuEntrega.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuEntrega_Click);
                GridConsulta.AddMenuItemAcoes(menuEntrega);
            }

            if (PreferenciaUsuarioAtendimentoBusiness.IsCancelarVenda(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                PMenuItem menuCancelar = new PMenuItem();
                menuCancelar.ID = "menuCancelar";
                menuCancelar.Text = "Cancelar";
                menuCancelar.IconCls = "css-class-btnCancelar";
                menuCancelar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuCancelar_Click);
                GridConsulta.AddMenuItemAcoes(menuCancelar);
            }

            ucEmailOperacao = new UcEmailOperacao(false);
            ucEmailOperacao.ID = "ucEmailOperacaoVenda";
            ucEmailOperacao.AdicionarAnexo = UcEmailOperacao_AdicionarAnexo;
            ucEmailOperacao.EmailFinalizado = UcEmailOperacao_EmailFinalizado;

            if (Repository.ModulosPorEmpresa[empresaLogada.PrimaryKey].Contains("CRM"))
            {
                PMenuItem menuJustificar = new PMenuItem();
                menuJustificar.ID = "menuJustificar";
                menuJustificar.Text = "Justificar Cancelamento";
                menuJustificar.IconCls = "css-class-justificar";
                menuJustificar.DirectEvents.Click.Event += MenuJustificar_Click;
                GridConsulta.AddMenuItemAcoes(menuJustificar);
            }

            GridConsulta.SetMenuUpload();

            this.panelConsulta.Controls.Add(ucEmailOperacao);

            GridConsulta.GridPanel.ImprimiRegistrosAditionalParameters += () => ReportUtils.GetImprimiRegistrosAditionalParameters(this.Page);

            SouthLayout();
            ConfigureFaturamentoInfo();
        }

        public PTabPanel TabPanelGridInfo { get; set; }

        #region Atendimento Itens
        public UcGridPanel UcGridAtendimentoItens { get; set; }
        public PHidden AtendimentoSelecionadoHiddenField { get; set; }
        public PHidden GridAtendimentoItensHiddenPreFilters { get; set; }
        public PPanel PnlAtendimentoItem { get; set; }
        #endregion

        #region Ordem Servico Itens
        public UcGridPanel UcGridServicoItens { get; set; }
        public PHidden ServicoSelecionadoHiddenField { get; set; }
        public PHidden GridServicoItensHiddenPreFilters { get; set; }
        public PPanel PnlServicoItem { get; set; }
        #endregion

        private void SouthLayout()
        {
            this.TabPanelGridInfo = new PTabPanel();
            this.TabPanelGridInfo.ID = "tabGridInfo";
            this.TabPanelGridInfo.ActiveTabIndex = 0;
            this.TabPanelGridInfo.Plain = true;
            this.TabPanelGridInfo.Border = false;
            this.TabPanelGridInfo.Margins = "0, 0, 0, 0";
            this.TabPanelGridInfo.DeferredRender = false;
            this.TabPanelGridInfo.LayoutOnTabChange = true;
            this.TabPanelGridInfo.Height = 220;

            this.GridConsulta.PanelSouth.ContentControls.Add(TabPanelGridInfo);

            this.PnlAtendimentoItem = new PPanel();
            this.PnlAtendimentoItem.ID = "pnlAtendimentoItem";
            this.PnlAtendimentoItem.Title = "Produtos";
            this.PnlAtendimentoItem.Layout = "FitLayout";
            this.PnlAtendimentoItem.Padding = 0;
            this.TabPanelGridInfo.Items.Add(this.PnlAtendimentoItem);

            this.UcGridAtendimentoItens = new UcGridPanel();
            this.UcGridAtendimentoItens.ID = "gridAtendimentoItens";
            this.UcGridAtendimentoItens.Height = 220;
            this.UcGridAtendimentoItens.Border = true;
            this.UcGridAtendimentoItens.Layout = "FitLayout";
            this.PnlAtendimentoItem.ContentControls.Add(UcGridAtendimentoItens);

            this.AtendimentoSelecionadoHiddenField = new PHidden();
            this.AtendimentoSelecionadoHiddenField.ID = "atendimentoSelecionadoHiddenField";
            this.GridAtendimentoItensHiddenPreFilters = new PHidden();
            this.GridAtendimentoItensHiddenPreFilters.ID = "gridAtendimentoItensHiddenPreFilters";

            this.UcGridAtendimentoItens.ContentControls.Add(this.AtendimentoSelecionadoHiddenField);
            this.UcGridAtendimentoItens.ContentControls.Add(this.GridAtendimentoItensHiddenPreFilters);

            this.PnlServicoItem = new PPanel();
            this.PnlServicoItem.ID = "pnlServicoItem";
            this.PnlServicoItem.Title = "Serviços";
            this.PnlServicoItem.Layout = "FitLayout";
            this.PnlServicoItem.Padding = 0;
            this.TabPanelGridInfo.Items.Add(this.PnlServicoItem);

            this.UcGridServicoItens = new UcGridPanel();
            this.UcGridServicoItens.ID = "gridServicoItens";
            this.UcGridServicoItens.Height = 220;
            this.UcGridServicoItens.Border = true;
            this.UcGridServicoItens.Layout = "FitLayout";
            this.PnlServicoItem.ContentControls.Add(this.UcGridServicoItens);

            this.ServicoSelecionadoHiddenField = new PHidden();
            this.ServicoSelecionadoHiddenField.ID = "servicoSelecionadoHiddenField";
            this.GridServicoItensHiddenPreFilters = new PHidden();
            this.GridServicoItensHiddenPreFilters.ID = "gridServicoItensHiddenPreFilters";

            this.UcGridServicoItens.ContentControls.Add(this.ServicoSelecionadoHiddenField);
            this.UcGridServicoItens.ContentControls.Add(this.GridServicoItensHiddenPreFilters);
        }

        public PDynamicLabel LblDinheiro { get; set; }
        public PDynamicLabel LblCartao { get; set; }
        public PDynamicLabel LblPrazo { get; set; }
        public PDynamicLabel LblCheque { get; set; }
        public PDynamicLabel LblCredito { get; set; }
        public PDynamicLabel LblPix { get; set; }
        public PDynamicLabel LblTotalSelecionado { get; set; }

        private void ConfigureFaturamentoInfo()
        {
            this.LblDinheiro = new PDynamicLabel();
            this.LblDinheiro.ID = "lblDinheiro";
            this.LblDinheiro.LabelCls = "";
            this.LblDinheiro.TextCls = "";
            this.LblDinheiro.LabelWidth = 55;
            this.LblDinheiro.TextWidth = 40;
            LblDinheiro.Label = "Dinheiro:";
            LblDinheiro.Text = "0,00";
            LblDinheiro.IsColor = true;
            LblDinheiro.TextAlignment = Alignment.Right;

            this.LblCartao = new PDynamicLabel();
            this.LblCartao.ID = "lblCartao";
            this.LblCartao.LabelCls = "";
            this.LblCartao.TextCls = "";
            this.LblCartao.LabelWidth = 45;
            this.LblCartao.TextWidth = 40;
            LblCartao.Label = "Cartão:";
            LblCartao.Text = "0,00";
            LblCartao.IsColor = true;
            LblCartao.TextAlignment = Alignment.Right;

            this.LblPrazo = new PDynamicLabel();
            this.LblPrazo.ID = "lblPrazo";
            this.LblPrazo.LabelCls = "";
            this.LblPrazo.TextCls = "";
            this.LblPrazo.LabelWidth = 40;
            this.LblPrazo.TextWidth = 40;
            LblPrazo.Label = "Prazo:";
            LblPrazo.Text = "0,00";
            LblPrazo.IsColor = true;
            LblPrazo.TextAlignment = Alignment.Right;

            this.LblCheque = new PDynamicLabel();
            this.LblCheque.ID = "lblCheque";
            this.LblCheque.LabelCls = "";
            this.LblCheque.TextCls = "";
            this.LblCheque.LabelWidth = 50;
            this.LblCheque.TextWidth = 40;
            LblCheque.Label = "Cheque:";
            LblCheque.Text = "0,00";
            LblCheque.IsColor = true;
            LblCheque.TextAlignment = Alignment.Right;

            this.LblCredito = new PDynamicLabel();
            this.LblCredito.ID = "lblCredito";
            this.LblCredito.LabelCls = "";
            this.LblCredito.TextCls = "";
            this.LblCredito.LabelWidth = 50;
            this.LblCredito.TextWidth = 40;
            LblCredito.Label = "Crédito:";
            LblCredito.Text = "0,00";
            LblCredito.IsColor = true;
            LblCredito.TextAlignment = Alignment.Right;

            this.LblPix = new PDynamicLabel();
            this.LblPix.ID = "lblPix";
            this.LblPix.LabelCls = "";
            this.LblPix.TextCls = "";
            this.LblPix.LabelWidth = 50;
            this.LblPix.TextWidth = 40;
            LblPix.Label = "Pix:";
            LblPix.Text = "0,00";
            LblPix.IsColor = true;
            LblPix.TextAlignment = Alignment.Right;

            var table = new TableLayout
            {
                Columns = 6,
                Cls = "css-cell-table",
                Cells =
                {
                    new Cell{ CellCls="css-cell-dinheiro", Items = { LblDinheiro } },
                    new Cell{ CellCls="css-cell-cartao", Items = { LblCartao } },
                    new Cell{ CellCls="css-cell-prazo", Items = { LblPrazo } },
                    new Cell{ CellCls="css-cell-cheque", Items = { LblCheque } },
                    new Cell{ CellCls="css-cell-credito", Items = { LblCredito } },
                    new Cell{ CellCls="css-cell-pix", Items = { LblPix } }
                }
            };

            GridConsulta.PanelPreConfig.ContentControls.Add(table);

            LblTotalSelecionado = new PDynamicLabel();
            this.LblTotalSelecionado.ID = "lblTotalSelecionado";
            this.LblTotalSelecionado.LabelCls = "";
            this.LblTotalSelecionado.TextCls = "";
            this.LblTotalSelecionado.LabelWidth = 100;
            this.LblTotalSelecionado.TextWidth = 70;
            this.LblTotalSelecionado.Width = 170;
            LblTotalSelecionado.Label = "Total Selecionado:";
            LblTotalSelecionado.Text = "0,00";
            LblTotalSelecionado.IsColor = true;
            LblTotalSelecionado.TextAlignment = Alignment.Left;

            this.GridConsulta.GridPanel.FooterToolBar.Items.Insert(0, LblTotalSelecionado);

        }

        private void MenuDetalhar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                VendaVO vendaVO = new VendaVO();

                var vendaSelecionada = GetSelectedEntity(ExpressionList.New(
                    () => vendaVO.Atendimento.Id,
                    () => vendaVO.Atendimento.Empresa.Id,
                    () => vendaVO.Atendimento.Vendedor.Id
                ));

                ValidarVendaSelecionada(vendaSelecionada);

                string script = String.Format("addTabById('{0}', 'venda:{1}', 'Venda - {1}', 'FrmAtendimentoBalcao.aspx', true, false, {{ TabId : '{0}', VendedorKeys:'{2}', AtendimentoKeys:'{3}', LblStatusId:'{4}', GridId : '{5}', OperacaoTipo : '{6}' }});",
                        this.GridConsulta.TabPanel.ClientID,
                        vendaSelecionada.Id,
                        vendaSelecionada.Atendimento.Vendedor.PrimaryKey,
                        vendaSelecionada.Atendimento.PrimaryKey,
                        "",
                        this.GridConsulta.GridPanel.ClientID,
                        OperacaoTipoEnum.Detalhar
                        );

                ControlUtils.Call(script);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception.Message, null);
            }
        }

        private void MenuDetalharDependencia_Click(object sender, DirectEventArgs e)
        {
            try
            {
                VendaVO vendaVO = new VendaVO();

                var vendaSelecionada = GetSelectedEntity(ExpressionList.New(
                    () => vendaVO.Id
                ));

                ValidarVendaSelecionada(vendaSelecionada);


                PageVO pageVO = Repository.Paginas["~/Operacoes/Atendimento/FrmDetalharDependecia.aspx"];

                ControlUtils.ShowTabCadOperacao(this.GridConsulta.TabPanel.ClientID, null, "Detalhar Dependências", this.Page, $"{pageVO.Url}?TabId={$"parent.{this.GridConsulta.TabPanel.ClientID}"}&Venda={EncryptUtils.Encrypt(vendaSelecionada.PrimaryKey)}");
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception.Message, null);
            }
        }

        #region Ações - MenuGerarNFeNFCe

        private void MenuGerarNFeNFCe_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var confirmacao = Convert.ToBoolean(e.ExtraParams["Confirmacao"]);
                if (!confirmacao)
                {
                    return;
                }

                GridConsulta.ValidarSeContemSelecao();

                EmpresaVW empresaLogada = PageUtils.GetEmpresaVWLogada(Page);

                List<VendaVW> vendas = new List<VendaVW>();
                foreach (var selectedRow in GridConsulta.GridPanel.RowSelecionModel.SelectedRows)
                {
                    VendaVW venda = new VendaVW();
                    venda = EntityUtils.GetEntityByCriteria<VendaVW>(venda,
                         ExpressionList.New(
                            () => venda.Estado,
                            () => venda.NotaFiscalPropria.Numero,
                            () => venda.Atendimento.Cliente.Id,
                            () => venda.Atendimento.IsRetirarItem,
                            () => venda.Empresa.Id
                        ),
                        DetachedCriteria.NewFromKeys(venda, selectedRow.RecordID)
                    );

                    vendas.Add(venda);
                }

                bool existeVendaConcluida = false;
                bool existeVendaCupomFiscalEmitido = false;
                foreach (VendaVW vendaEntity in vendas)
                {
                    if (vendaEntity.NotaFiscalPropria != null)
                    {
                        throw new Exception("Não é possível gerar Nota Fiscal de vendas que já possuem uma nota fiscal gerada.");
                    }

                    if (vendaEntity.Estado != VendaEstadoEnum.Concluida && vendaEntity.Estado != VendaEstadoEnum.EmitidaECF)
                    {
                        throw new Exception("É possível apenas gerar Nota Fiscal de vendas com estado Concluída ou Cupom Fiscal Emitido.");
                    }

                    if(vendaEntity.Estado == VendaEstadoEnum.Concluida)
                    {
                        existeVendaConcluida = true;
                    }

                    if (vendaEntity.Estado == VendaEstadoEnum.EmitidaECF)
                    {
                        existeVendaCupomFiscalEmitido = true;
                    }

                    if (vendaEntity.Empresa.Id != empresaLogada.Id)
                    {
                        throw new Exception("Todas as vendas devem ser da mesma empresa em que foi efetuado o login.");
                    }

                    if (vendaEntity.Atendimento.Cliente.Id != vendas.First().Atendimento.Cliente.Id)
                    {
                        throw new Exception("Todas as vendas devem ser do mesmo cliente.");
                    }
                }

                if (existeVendaConcluida && existeVendaCupomFiscalEmitido)
                {
                    throw new Exception("As vendas devem ter o estado apenas Concluídas ou apenas Cupom Fiscal Emitido.");
                }

                ControlUtils.LimpaTodosOsCamposNoContainer(panelIdentificacaoCliente);

                ClienteVW clienteConsumidorGeral = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(empresaLogada);
                if (clienteConsumidorGeral == null)
                {
                    throw new Exception("É necessário configurar um Cliente Consumidor nas preferências de atendimento.");
                }

                if (vendas.First().Atendimento.Cliente.Id == clienteConsumidorGeral.Id)
                {
                    txtCliente.ClearTexts();
                    txtCpfCnpj.Clear();
                    txtCep.Clear();
                    txtEndereco.Clear();
                    txtNumero.Clear();
                    txtBairro.ClearTexts();
                    txtMunicipio.ClearTexts();
                }
                else
                {
                    ClienteVW cliente = new ClienteVW();
                    cliente = EntityUtils.GetEntityByCriteria<ClienteVW>(cliente,
                        ExpressionList.New(
                            () => cliente.Id,
                            () => cliente.Conceito.Id,
                            () => cliente.Conceito.Descricao,
                            () => cliente.DiasTolerancia,
                            () => cliente.Inativo,
                            () => cliente.Observacao,
                            () => cliente.Pessoa.Id,
                            () => cliente.Pessoa.ApelidoFantasia,
                            () => cliente.Pessoa.CpfCnpj,
                            () => cliente.Pessoa.DataAlteracao,
                            () => cliente.Pessoa.DataInclusao,
                            () => cliente.Pessoa.IeProdutor,
                            () => cliente.Pessoa.NomeRazao,
                            () => cliente.Pessoa.RgIe,
                            () => cliente.Pessoa.SituacaoReceita,
                            () => cliente.Pessoa.TipoPessoa,
                            () => cliente.Endereco.Cep,
                            () => cliente.Endereco.Complemento,
                            () => cliente.Endereco.Descricao,
                            () => cliente.Endereco.EnderecoTipo.Id,
                            () => cliente.Endereco.Numero,
                            () => cliente.Endereco.Bairro.Nome,
                            () => cliente.Endereco.Municipio.Id,
                            () => cliente.Endereco.Municipio.Nome,
                            () => cliente.Endereco.Municipio.Sigla,
                            () => cliente.Fone.Fone,
                            () => cliente.Fone.FoneTipo.Id,
                            () => cliente.Email.Email,
                            () => cliente.IsBloqueado,
                            () => cliente.ValorLimite,
                            () => cliente.Regiao.Id,
                            () => cliente.Regiao.Descricao,
                            () => cliente.Rota.Id,
                            () => cliente.Rota.Descricao,
                            () => cliente.Segmento.Id,
                            () => cliente.Segmento.Descricao,
                            () => cliente.Tipo.Id,
                            () => cliente.Tipo.Descricao
                        ),
                        DetachedCriteria.New(
                            () => cliente.Id == vendas.First().Atendimento.Cliente.Id
                        )
                    );

                    if (cliente.Endereco.Municipio == null)
                    {
                        throw new Exception($"O cliente [{cliente.Id:0} - {cliente.Pessoa.NomeRazao}] não possui município no endereço padrão, é necessário prencher esta informação antes de continuar.");
                    }

                    txtCliente.SearchEntityWithoutSearch(cliente);
                    txtCpfCnpj.SetTextValue(cliente.Pessoa.CpfCnpj);
                    txtCep.SetTextValue(cliente.Endereco.Cep);
                    txtEndereco.SetTextValue(cliente.Endereco.Descricao, false);
                    txtNumero.SetTextValue(cliente.Endereco.Numero, false);
                    txtBairro.SearchEntityWithoutSearch(cliente.Endereco.Bairro);
                    txtMunicipio.SearchEntityWithoutSearch(cliente.Endereco.Municipio);

                    txtCfop.SearchEntityWithoutSearch(VendaBusiness.GetCfop(empresaLogada, cliente, vendas.First()));
                }

                string serieNFe = PreferenciaEmpresaEFDBusiness.GetSerieNFeVenda(empresaLogada);

                txtSerie.SetTextValue(serieNFe, false);

                var modelo = new NotaFiscalModeloVO();
                modelo = EntityUtils.GetEntityByCriteria<NotaFiscalModeloVO>(modelo,
                    ExpressionList.New(
                        () => modelo.Id,
                        () => modelo.Descricao
                    ),
                    DetachedCriteria.New(
                        () => modelo.Id == "55"
                    )
                );
                txtModelo.SearchEntityWithoutSearch(modelo);
                txtModelo.Focus();

                var tipoAmbienteEnum = (TipoAmbiente)PreferenciaEmpresaEFDBusiness.GetAmbienteNFe(PageUtils.GetEmpresaLogada(Page));

                var colorStr = "blue";
                if (tipoAmbienteEnum == TipoAmbiente.Homologacao)
                {
                    colorStr = "red";
                }

                windowIdentificacaoCliente.Title = $"<div style='color: {colorStr}'>Ambiente de {tipoAmbienteEnum.Description()}</div>";
                windowIdentificacaoCliente.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion

        private void MenuImprimir_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var venda = GetSelectedEntity();

                ValidarVendaSelecionada(venda);

                if (venda.Estado == VendaEstadoEnum.Cancelada)
                {
                    throw new Exception("Esta venda está cancelada.");
                }

                var arguments = QueryStringArray.New(
                    QueryString.New("VendaPrimaryKey", EncryptUtils.Encrypt(venda.PrimaryKey))
                );

                WMImpressoes.AbrirPaginaImpressoes(
                    this.Page,
                    "Impressões de Venda",
                    this.GridConsulta.TabPanel.ClientID,
                    "~/Operacoes/Impressoes/Atendimento/FrmVendaImpressoes.aspx",
                    arguments
                );
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception.Message, null);
            }
        }

        private void MenuEstorno_Click(object sender, DirectEventArgs e)
        {
            try
            {
                GridConsulta.ValidarSeContemApenasUmaSelecao();

                VendaVW venda = new VendaVW();
                venda = EntityUtils.GetEntityByCriteria<VendaVW>(venda,
                    ExpressionList.New(
                        () => venda.Id,
                        () => venda.Atendimento.Id,
                        () => venda.Atendimento.Cliente.Pessoa,
                        () => venda.NotaFiscalPropria.DestinatarioPessoa.Id,
                        () => venda.NotaFiscalPropria.Estado,
                        () => venda.Empresa.Id,
                        () => venda.Estado
                    ),
                    DetachedCriteria.NewFromKeys(venda, GridConsulta.GetSelectedId)
                );

                switch (venda.Estado)
                {
                    case VendaEstadoEnum.Concluida:
                    case VendaEstadoEnum.EmitidaECF:
                        break;

                    case VendaEstadoEnum.Cancelada:
                    case VendaEstadoEnum.PendenteEntrega:
                        throw new Exception("Não é possível realizar o estorno de uma venda com o estado: \"" + venda.Estado.Description() + "\"");
                }

                if (venda.NotaFiscalPropria != null)
                {
                    if (venda.NotaFiscalPropria.Estado != NotaFiscalPropriaEstado.Autorizada)
                    {
                        throw new Exception("Só é possível realizar o estorno de uma venda com nota fiscal própria com o estado: \"Autorizada\"");
                    }
                }


                VendaEstornoVO vendaEstornoVO = VendaEstornoBusiness.OperacaoEstorno(
                    EmpresaBusiness.GetEmpresa(venda.Empresa.Id.ToDouble()),
                    PageUtils.GetUsuarioLogado(Page),
                    venda
                );

                string tabId = GridConsulta.TabPanel.ClientID;

                PageVO pageVO = Repository.Paginas["~/Operacoes/Estorno/FrmVendaEstornoOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao(tabId,
                    null,
                    "Estorno de Venda",
                    this.Page,
                    $"{pageVO.Url}?PrimaryKey={EncryptUtils.Encrypt(vendaEstornoVO.PrimaryKey)}&TabId={tabId}"
                );

            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception);
            }
        }

        private void MenuEnviarEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                VendaVO vendaVO = new VendaVO();
                var venda = GetSelectedEntity(
                    ExpressionList.New(
                        () => vendaVO.Id,
                        () => vendaVO.Atendimento.Cliente.Pessoa,
                        () => vendaVO.Empresa.Id
                    )
                );

                ValidarVendaSelecionada(venda);

                PessoaVW pessoa = new PessoaVW();
                pessoa = PessoaBusiness.GetPessoaVW(venda.Atendimento.Cliente.Pessoa, ExpressionList.New(
                    () => pessoa.Email
                ));

                MailMessage mailMessage = EmailUtils.CreateEmailDestinatario(
                        EntityUtils.FillEntity(venda.Empresa, (string)null),
                        pessoa,
                        $"Pedido de Venda: {venda.Id:0}",
                        null,
                        null,
                        false
                );

                EmailOperacaoArgs emailArgs = new EmailOperacaoArgs();
                emailArgs.To = mailMessage.To;
                emailArgs.Subject = mailMessage.Subject;
                emailArgs.Corpo = mailMessage.Body;
                emailArgs.Funcao = Convert.ToInt32(this.MenuId);
                emailArgs.PrimaryKey = venda.PrimaryKey;

                ucEmailOperacao.Show(emailArgs, false);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception);
            }
        }

        private void MenuConferencia_Click(object sender, DirectEventArgs e)
        {
            try
            {
                VendaVO vendaLogic = new VendaVO();
                var venda = GetSelectedEntity(
                    ExpressionList.New(
                        () => vendaLogic.Atendimento.Id,
                        () => vendaLogic.Atendimento.Empresa.Id
                    )
                );
                ValidarVendaSelecionada(venda);

                var tabId = GridConsulta.TabPanel.ClientID;

                var parameters = QueryStringArray.New(
                    QueryString.New("TabId", GridConsulta.TabPanel.ClientID),
                    QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatString(OperacaoTipoEnum.Editar))),
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(venda.Atendimento.PrimaryKey))
                );

                ControlUtils.AddTab(this.Page, tabId, null, $"Conferência da Venda [{venda.Id}]", "~/Operacoes/Atendimento/Conferencia/FrmConferenciaOperacao.aspx", parameters);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception);
            }
        }

        private void MenuEntrega_Click(object sender, DirectEventArgs e)
        {
            try
            {
                VendaVO vendaVO = new VendaVO();
                var venda = GetSelectedEntity(ExpressionList.New(
                    () => vendaVO.Id,
                    () => vendaVO.Atendimento.Cliente.Pessoa.Id
                ));
                ValidarVendaSelecionada(venda);
                var tabId = TabId.StartsWith("parent") ? TabId : $"parent.{TabId}";

                var pessoaId = venda.Atendimento?.Cliente?.Pessoa?.Id;
                var consumidorId = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(PageUtils.GetEmpresaLogada(Page))?.Id;

                if (pessoaId == consumidorId)
                {
                    throw new InvalidOperationException("Não é possível fazer entregas para cliente consumidor padrão.");
                }

                var parameters = QueryStringArray.New(
                    QueryString.New("TabId", this.GridConsulta.TabPanel.ClientID),
                    QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatString(OperacaoTipoEnum.Incluir))),
                    QueryString.New("VendaPrimaryKey", EncryptUtils.Encrypt(venda.PrimaryKey))
                );

                ControlUtils.AddTab(this.Page, tabId, null, $"Entregas da Venda [{venda.Id}]", "~/Operacoes/Atendimento/Entrega/FrmEntrega.aspx", parameters);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception);
            }
        }

        private void MenuCancelar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                VendaVO vendaLogic = new VendaVO();
                var venda = GetSelectedEntity(
                    ExpressionList.New(
                        () => vendaLogic.Atendimento.Id,
                        () => vendaLogic.Atendimento.Empresa.Id,
                        () => vendaLogic.Estado
                    )
                );

                ValidarVendaSelecionada(venda);

                this.ucDesistenciaMotivo.ShowAtendimento(venda.Atendimento.PrimaryKey, TipoOperacaoDesistenciaMotivoEnum.CancelamentoAtendimento);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception);
            }
        }

        public void MenuJustificar_Click(object sender, DirectEventArgs directEventArgs)
        {
            try
            {
                VendaVO vendaVO = new VendaVO();
                var venda = GetSelectedEntity(
                    ExpressionList.New(
                        () => vendaVO.Atendimento.Id,
                        () => vendaVO.Atendimento.Empresa.Id,
                        () => vendaVO.Estado
                    )
                );

                ValidarVendaSelecionada(venda);

                if(venda.Estado != VendaEstadoEnum.Cancelada)
                {
                    throw new Exception("Só é possível justificar Vendas Canceladas");
                }

                this.ucDesistenciaMotivo.ShowAtendimento(venda.Atendimento.PrimaryKey, TipoOperacaoDesistenciaMotivoEnum.JustificarAtendimento);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception);
            }
        }

        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento", ShowMask = true)]
        public void MenuReabrir_Click(bool result)
        {
            try
            {
                if (!result)
                {
                    return;
                }

                var venda = GetSelectedEntity();
                ValidarVendaSelecionada(venda);

                if (venda.Estado == VendaEstadoEnum.PendenteEntrega)
                {
                    throw new Exception("Não é possível reabrir uma venda com o estado: " + venda.Estado.Description() + ".");
                }

                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(this.Page);
                if (Repository.ModulosPorEmpresa[empresaLogada.PrimaryKey].Contains("Distribuidora"))
                {
                    DistribuicaoCargaItemVO distribuicaoCargaItem = DistribuidoraBusiness.GetDistribuicaoCargaItemEstado(venda);
                    if (distribuicaoCargaItem != null && distribuicaoCargaItem.DistribuicaoCarga.Estado == DistribuicaoCargaEstadoEnum.Finalizada)
                    {
                        throw new Exception($"Não é possível reabrir. A venda está vinculada à distribuicão de carga concluida: {distribuicaoCargaItem.Id}");
                    }
                }

                hiddenLiberacaoOperacao.SetValueCall(OPERACAO_REABRIR_VENDA);

                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception);
            }
        }

        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento")]
        public void MenuDuplicarAtendimento_Click(bool result)
        {
            try
            {
                if (!result)
                {
                    return;
                }

                GridConsulta.ValidarSeContemApenasUmaSelecao();

                hiddenLiberacaoOperacao.SetValueCall(OPERACAO_DUPLICAR_ATENDIMENTO);


                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception);
            }
        }

        private void UcEmailOperacao_EmailFinalizado()
        {
            this.ucEmailOperacao.Hide();
        }

        private void UcEmailOperacao_AdicionarAnexo(MailMessage obj)
        {
            try
            {
                VendaVO vendaVO = GetSelectedEntity();
                ValidarVendaSelecionada(vendaVO);

                VendaReportUtils.AddAttachment(Server.MapPath("~"), obj, vendaVO, PageUtils.GetUsuarioLogado(Page), PageUtils.GetEmpresaLogada(Page));
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            OperacaoLiberacaoControl.LiberacaoAceita += LiberacaoAceita;
            OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
            OperacaoLiberacaoControl.HiddenLiberacaoKey = this.hiddenLiberacaoKeys;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = this.hiddenLiberacaoPreFilters;

            this.MenuId = Convert.ToInt32(Request.QueryString[QUERY_STRING_MENU_ID]);
            this.TabId = Request.QueryString["TabId"];

            this.Master.Title = "Vendas";

            this.GridConsulta.Master = Master.Master;
            GridConsulta.PrepareGrid += GridConsultaPrepareGrid;
            GridConsulta.PrepareGridFilters += GridConsultaPrepareGridFilters;
            GridConsulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;
            GridConsulta.GridPanel.SetPageLimit(PAGE_SIZE);

            GridConsulta.GetOperacaoVO += GetOperacaoVO;

            EfdCfopVO cfop = new EfdCfopVO();
            this.txtCfop.SetDataColumn(() => cfop);
            this.txtCfop.DefaultTextControl = this.txtCfopDescricao;
            this.txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            this.txtCfop.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtCfop.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            ClienteVW cliente = new ClienteVW();
            this.txtCliente.SetDataColumn(() => cliente);
            this.txtCliente.DefaultTextControl = this.txtClienteDescricao;
            this.txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";

            this.txtCliente.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtCliente.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            this.txtCliente.SearchComplete += txtCliente_SearchComplete;
            this.txtCliente.BtnAfterSearch = this.btnClienteFillForm;
            this.btnClienteFillForm.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnClienteFillForm_Click);
            this.txtCliente.IsConsultaMaximized = true;

            this.txtCpfCnpj.SetDataColumn(() => cliente.Pessoa.CpfCnpj);
            this.txtCpfCnpj.DirectEvents.TriggerClick.ExtraParams.Add(new Parameter("Value", $"{this.txtCpfCnpj.ClientID}.getValue()", ParameterMode.Raw));
            this.txtCpfCnpj.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(txtCpfCnpj_TriggerClick);

            BairroVO bairro = new BairroVO();
            this.txtBairro.SetDataColumn(() => bairro);
            this.txtBairro.DefaultTextControl = this.txtBairroDescricao;
            this.txtBairro.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Bairro.aspx";
            this.txtBairro.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtBairro.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            PessoaEnderecoVO entity = new PessoaEnderecoVO();
            this.txtCep.SetDataColumn(() => entity.Cep);
            this.txtCep.DirectEvents.TriggerClick.ExtraParams.Add(new Parameter("Value", $"{this.txtCep.ClientID}.getValue()", ParameterMode.Raw));
            this.txtCep.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(btnCEP_Click);

            MunicipioVO municipio = new MunicipioVO();
            this.txtMunicipio.SetDataColumn(() => municipio);
            this.txtMunicipio.DefaultTextControl = this.txtMunicipioNome;
            this.txtMunicipio.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Municipio.aspx";
            this.txtMunicipio.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtMunicipio.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            var modelo = new NotaFiscalModeloVO();
            txtModelo.SetDataColumn(() => modelo);
            txtModelo.DefaultTextControl = txtModeloDescricao;
            txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
            txtModelo.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtModelo.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            txtModelo.AddSearchComplete(modelo, txtModelo_SearchComplete);

            lblTitulo.Text = "Vendas";

            this.UcGridAtendimentoItens.PrepareGrid += GridAtendimentoItens_PrepareGrid;
            this.UcGridAtendimentoItens.HiddenPreFilters = this.GridAtendimentoItensHiddenPreFilters;
            this.UcGridAtendimentoItens.HasPageId = false;
            this.UcGridAtendimentoItens.HasPagination = false;

            this.UcGridServicoItens.PrepareGrid += GridServicoItens_PrepareGrid;
            this.UcGridServicoItens.HiddenPreFilters = this.GridServicoItensHiddenPreFilters;
            this.UcGridServicoItens.HasPageId = false;
            this.UcGridServicoItens.HasPagination = false;

            if (!Page.IsPostBack)
            {
                this.TabPanelGridInfo.HideTabStripItem(this.PnlServicoItem);
            }
        }

        void txtModelo_SearchComplete(IEntity obj)
        {
            NotaFiscalModeloVO modelo = (NotaFiscalModeloVO)obj;
            EmpresaVO entity = PageUtils.GetEmpresaLogada(Page);

            string serie;
            if (modelo.Id == "65")
            {
                serie = PreferenciaEmpresaEFDBusiness.GetSerieNFCeVenda(entity);
            }
            else
            {
                serie = PreferenciaEmpresaEFDBusiness.GetSerieNFeVenda(entity);
            }

            txtSerie.Text = serie;
        }

        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                VendaVO vendaVO = new VendaVO();
                var venda = GetSelectedEntity(ExpressionList.New(
                    () => vendaVO.Operacao
                ));
                return venda.Operacao;
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
            return null;
        }

        public void FillForm(ClienteVW cliente)
        {
            if (cliente != null)
            {
                EmpresaVW empresaVW = PageUtils.GetEmpresaVWLogada(Page);
                ClienteVW clienteConsumidorGeral = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(empresaVW);
                if (clienteConsumidorGeral != null && cliente.Id == clienteConsumidorGeral.Id)
                {
                    this.txtCliente.ClearTexts();
                    this.txtCpfCnpj.Clear();
                    this.txtCep.Clear();
                    this.txtEndereco.Clear();
                    this.txtNumero.Clear();
                    this.txtComplemento.Clear();
                    this.txtBairro.ClearTexts();
                    this.txtMunicipio.ClearTexts();
                }
                else
                {
                    txtCliente.SearchEntityWithoutSearch(cliente);
                    txtCpfCnpj.SetTextValue(cliente.Pessoa.CpfCnpj);
                    txtCep.SetTextValue(cliente.Endereco.Cep);
                    txtEndereco.SetTextValue(cliente.Endereco.Descricao, false);
                    txtNumero.SetTextValue(cliente.Endereco.Numero, false);
                    txtComplemento.SetTextValue(cliente.Endereco.Complemento, false);

                    txtBairro.SearchEntityWithoutSearch(cliente.Endereco.Bairro);
                    txtMunicipio.SearchEntityWithoutSearch(cliente.Endereco.Municipio);
                }
            }
        }

        protected void btnConfirmarClienteIdentificacao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                GridConsulta.ValidarSeContemSelecao();

                List<VendaVO> vendas = new List<VendaVO>();
                foreach (var selectedRow in GridConsulta.GridPanel.RowSelecionModel.SelectedRows)
                {
                    VendaVO venda = new VendaVO();
                    venda = EntityUtils.GetEntityByCriteria<VendaVO>(venda,
                         ExpressionList.New(
                            () => venda,
                            () => venda.Data,
                            () => venda.NotaFiscalPropria.Numero,
                            () => venda.Atendimento.Cliente.Pessoa,
                            () => venda.Atendimento.Operacao.Id,
                            () => venda.Atendimento.Operacao.Empresa.Id,
                            () => venda.Atendimento.IsRetirarItem
                        ),
                        DetachedCriteria.NewFromKeys(venda, selectedRow.RecordID)
                    );

                    vendas.Add(venda);
                }

                GerarNFe(vendas);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception);
            }
        }

        protected void btnCancelarClienteIdentificacao_DirectClick(object sender, DirectEventArgs e)
        {
            this.windowIdentificacaoCliente.Hide();
        }

        #region Events

        protected void btnCEP_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var cep = StringUtils.OnlyNumericChars(this.txtCep.Text);

                CepResult cepResult = CepUtils.ConsultarCep(cep);

                string enderecoStr = StringUtils.RemoveSpecials(cepResult.Logradouro).Trim();
                string municipioStr = StringUtils.RemoveSpecials(cepResult.Localidade);
                string bairroStr = StringUtils.RemoveSpecials(cepResult.Bairro);
                string ufStr = cepResult.Uf;

                var municipio = new MunicipioVO();
                municipio = EntityUtils.GetEntityByCriteria<MunicipioVO>(municipio,
                    () => municipio.Nome == municipioStr,
                    () => municipio.Sigla == ufStr
                );

                var bairro = new BairroVO();
                var listBairro = EntityUtils.GetAll<BairroVO>(bairro, () => bairro.Nome == bairroStr);
                if (listBairro.Count() == 0)
                {
                    if (bairroStr.Trim() != "")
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
                    bairro = listBairro.First();
                }

                if (!String.IsNullOrEmpty(enderecoStr))
                {
                    this.txtEndereco.Text = enderecoStr;
                }

                if (bairro != null)
                {
                    this.txtBairro.SearchEntity<BairroVO>(bairro);
                }

                if (municipio != null)
                {
                    this.txtMunicipio.SearchEntity<MunicipioVO>(municipio);
                }

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
                this.txtCep.Focus();
            }
        }

        #endregion

        void btnClienteFillForm_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ClienteVW clienteVW = new ClienteVW();
                var cliente = this.txtCliente.GetEntity<ClienteVW>(
                    ExpressionList.New(() => clienteVW.Pessoa.NomeRazao,
                                        () => clienteVW.Pessoa.CpfCnpj,
                                        () => clienteVW.Endereco.Cep,
                                        () => clienteVW.Endereco.Descricao,
                                        () => clienteVW.Endereco.Complemento,
                                        () => clienteVW.Endereco.Numero,
                                        () => clienteVW.Endereco.Bairro,
                                        () => clienteVW.Endereco.Municipio)
                );

                this.txtCliente_SearchComplete(cliente);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception.Message, null);
            }
        }

        void txtCliente_SearchComplete(IEntity obj)
        {
            try
            {
                this.FillForm((ClienteVW)obj);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception);
            }
        }

        void txtCpfCnpj_TriggerClick(object sender, DirectEventArgs e)
        {
            try
            {
                bool isValid = ValidatorHelper.ValidarCnpjCpf(this.txtCpfCnpj.Text);
                if (isValid)
                {
                    string cpfCnpj = StringUtils.OnlyNumericChars(this.txtCpfCnpj.Text);
                    ClienteVW cliente = new ClienteVW();
                    cliente = EntityUtils.GetEntityByCriteria<ClienteVW>(cliente,
                        ExpressionList.New(
                            () => cliente,
                            () => cliente.Pessoa,
                            () => cliente.Endereco,
                            () => cliente.Endereco.Bairro,
                            () => cliente.Endereco.Municipio
                        ),
                        DetachedCriteria.New(
                            () => cliente.Pessoa.CpfCnpj == cpfCnpj)
                        );

                    this.FillForm(cliente);
                }
                else
                {
                    ControlUtils.ShowNotificationError("CPF/CNPJ inválido.");
                }
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception);
            }
        }

        private void FinalizarCancelar(TipoOperacaoDesistenciaMotivoEnum tipoOperacaoDesistenciaMotivo)
        {
            VendaVO vendaLogic = new VendaVO();
            var venda = GetSelectedEntity(
                ExpressionList.New(
                    () => vendaLogic.Id,
                    () => vendaLogic.Empresa.Id,
                    () => vendaLogic.Atendimento.Id,
                    () => vendaLogic.Atendimento.Empresa.Id,
                    () => vendaLogic.Atendimento.IsRetirarItem,
                    () => vendaLogic.Operacao.Id,
                    () => vendaLogic.Operacao.Empresa.Id,
                    () => vendaLogic.NotaFiscalPropria.Numero,
                    () => vendaLogic.NotaFiscalPropria.Estado,
                    () => vendaLogic.Estado,
                    () => vendaLogic.Data
                )
            );

            ValidarVendaSelecionada(venda);

            VendaBusiness.CancelarVenda(PageUtils.GetUsuarioLogado(Page), venda);

            ControlUtils.ShowNotification("Venda cancelada com sucesso.");
            GridConsulta.ReloadGrid();
        }

        private void FinalizarJustificar(TipoOperacaoDesistenciaMotivoEnum tipoOperacaoDesistenciaMotivo)
        {
            ControlUtils.ShowNotification("Venda Justificada com sucesso.");
            GridConsulta.ReloadGrid();
        }

        private void GerarNFe(IList<VendaVO> vendas)
        {
            try
            {
                EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(Page);

                var modelo = new NotaFiscalModeloVO();
                modelo = this.txtModelo.GetEntity<NotaFiscalModeloVO>(ExpressionList.New(
                    () => modelo.Id
                ));
                if (modelo == null)
                {
                    this.txtModelo.Focus();
                    throw new Exception("Selecione um modelo para o documento fiscal.");
                }

                var serie = this.txtSerie.Text;
                if (StringUtils.IsEmpty(serie))
                {
                    this.txtSerie.Focus();
                    throw new Exception("Selecione uma série para o documento fiscal.");
                }

                var cpfCnpj = StringUtils.OnlyNumericChars(this.txtCpfCnpj.Text);
                if (StringUtils.IsEmpty(cpfCnpj) && modelo.Id != "65")
                {
                    this.txtCpfCnpj.Focus();
                    throw new Exception("CPF/CNPJ vazio.");
                }

                if (!ValidatorHelper.ValidarCnpjCpf(cpfCnpj) && modelo.Id != "65")
                {
                    this.txtCpfCnpj.Focus();
                    throw new Exception("CPF/CNPJ inválido.");
                }

                var cep = StringUtils.OnlyNumericChars(this.txtCep.Text);
                if (StringUtils.IsEmpty(cep) && modelo.Id != "65")
                {
                    this.txtCep.Focus();
                    throw new Exception("CEP vazio.");
                }

                var endereco = this.txtEndereco.Text;
                if (StringUtils.IsEmpty(endereco) && modelo.Id != "65")
                {
                    this.txtEndereco.Focus();
                    throw new Exception("Endereço vazio.");
                }

                var complemento = this.txtComplemento.Text;

                var numero = this.txtNumero.Text;
                if (StringUtils.IsEmpty(numero) && modelo.Id != "65")
                {
                    this.txtNumero.Focus();
                    throw new Exception("Número vazio.");
                }

                BairroVO bairro = this.txtBairro.GetEntity<BairroVO>();
                if (bairro == null && modelo.Id != "65")
                {
                    this.txtBairro.Focus();
                    throw new Exception("Bairro inválido.");
                }

                MunicipioVO municipio = this.txtMunicipio.GetEntity<MunicipioVO>();
                if (municipio == null && modelo.Id != "65")
                {
                    this.txtMunicipio.Focus();
                    throw new Exception("Município inválido.");
                }

                var nome = this.txtClienteDescricao.Text;
                if (StringUtils.IsEmpty(nome) && modelo.Id != "65")
                {
                    this.txtClienteDescricao.Focus();
                    throw new Exception("Nome vazio.");
                }

                EfdCfopVO cfop = this.txtCfop.GetEntity<EfdCfopVO>();
                if (cfop == null)
                {
                    this.txtCfop.Focus();
                    throw new Exception("Cfop vazio.");
                }

                bool consumidorGeral = false;
                bool cupomFiscal = false;

                foreach (VendaVO vendaEntity in vendas)
                {
                    if (vendaEntity.NotaFiscalPropria != null)
                    {
                        throw new Exception("Não é possível gerar Nota Fiscal de vendas que já possuem uma nota fiscal gerada.");
                    }

                    if (vendaEntity.Estado != VendaEstadoEnum.Concluida && vendaEntity.Estado != VendaEstadoEnum.EmitidaECF)
                    {
                        throw new Exception("É possível apenas gerar Nota Fiscal de vendas com estado Concluída ou Cupom Fiscal Emitido.");
                    }

                    if (vendaEntity.Estado == VendaEstadoEnum.Concluida)
                    {
                        consumidorGeral = true;
                    }

                    if (vendaEntity.Estado == VendaEstadoEnum.EmitidaECF)
                    {
                        cupomFiscal = true;
                    }

                    if (vendaEntity.Empresa.Id != empresa.Id)
                    {
                        throw new Exception("Todas as vendas devem ser da mesma empresa em que foi efetuado o login.");
                    }

                    if (vendaEntity.Atendimento.Cliente.Id != vendas.First().Atendimento.Cliente.Id)
                    {
                        throw new Exception("Todas as vendas devem ser do mesmo cliente.");
                    }
                }

                if (consumidorGeral && cupomFiscal)
                {
                    throw new Exception("As vendas devem ter o estado apenas Concluídas ou apenas Cupom Fiscal Emitido.");
                }

                ClienteVW cliente = new ClienteVW();
                cliente = this.txtCliente.GetEntity<ClienteVW>(ExpressionList.New(
                    () => cliente.Id,
                    () => cliente.Pessoa.Id,
                    () => cliente.Pessoa.CpfCnpj,
                    () => cliente.Pessoa.ApelidoFantasia,
                    () => cliente.Pessoa.NomeRazao,
                    () => cliente.Pessoa.RgIe,
                    () => cliente.Pessoa.IeProdutor,
                    () => cliente.Endereco.Descricao,
                    () => cliente.Endereco.Numero,
                    () => cliente.Endereco.Cep,
                    () => cliente.Endereco.Complemento,
                    () => cliente.Endereco.Bairro.Id,
                    () => cliente.Endereco.Bairro.Nome,
                    () => cliente.Endereco.Municipio.Id,
                    () => cliente.Endereco.Municipio.Nome,
                    () => cliente.Fone.Fone,
                    () => cliente.Email.Email
                ));

                if (cliente == null && modelo.Id != "65")
                {
                    cliente = new ClienteVW();
                    cliente = EntityUtils.GetEntityByCriteria<ClienteVW>(cliente,
                        ExpressionList.New(
                            () => cliente.Id,
                            () => cliente.Pessoa.Id,
                            () => cliente.Pessoa.CpfCnpj,
                            () => cliente.Pessoa.ApelidoFantasia,
                            () => cliente.Pessoa.NomeRazao,
                            () => cliente.Pessoa.RgIe,
                            () => cliente.Pessoa.IeProdutor,
                            () => cliente.Endereco.Descricao,
                            () => cliente.Endereco.Numero,
                            () => cliente.Endereco.Cep,
                            () => cliente.Endereco.Complemento,
                            () => cliente.Endereco.Bairro.Id,
                            () => cliente.Endereco.Bairro.Nome,
                            () => cliente.Endereco.Municipio.Id,
                            () => cliente.Endereco.Municipio.Nome,
                            () => cliente.Fone.Fone,
                            () => cliente.Email.Email
                        ),
                        DetachedCriteria.New(
                            () => cliente.Pessoa.CpfCnpj == cpfCnpj)
                        );

                    if (cliente == null)
                    {
                        this.txtCliente.Focus();

                        using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
                        {

                            try
                            {
                                entityManager.BeginTransaction();
                                PessoaVO pessoa = new PessoaVO();
                                pessoa.NomeRazao = nome;
                                pessoa.CpfCnpj = cpfCnpj;
                                pessoa.RgIe = "0";
                                pessoa.DataInclusao = DateTime.Now;
                                pessoa.DataAlteracao = DateTime.Now;
                                if (ValidatorHelper.ValidarCpf(cpfCnpj))
                                {
                                    pessoa.TipoPessoa = "F";
                                    entityManager.Save(pessoa);
                                    PessoaFisicaVO pessoaF = new PessoaFisicaVO();
                                    pessoaF.Pessoa = pessoa;
                                    pessoaF.Sexo = "M";
                                    entityManager.Save(pessoaF);
                                }
                                else if (ValidatorHelper.ValidarCnpjCpf(cpfCnpj))
                                {
                                    pessoa.TipoPessoa = "J";
                                    entityManager.Save(pessoa);

                                    PessoaJuridicaVO pessoaJ = new PessoaJuridicaVO();
                                    pessoaJ.Pessoa = pessoa;
                                    entityManager.Save(pessoaJ);
                                }
                                else
                                {
                                    throw new Exception("CPF/CNPJ inválido.");
                                }

                                ClienteVO clienteVO = new ClienteVO();
                                clienteVO.Pessoa = pessoa;
                                entityManager.Save(clienteVO);

                                PessoaEnderecoVO pessoaEndereco = new PessoaEnderecoVO();
                                pessoaEndereco.Pessoa = pessoa;
                                pessoaEndereco.Cep = cep;
                                pessoaEndereco.Descricao = endereco;
                                pessoaEndereco.Complemento = complemento;
                                pessoaEndereco.Numero = numero;
                                pessoaEndereco.Bairro = bairro;
                                pessoaEndereco.Municipio = municipio;
                                pessoaEndereco.Padrao = true;

                                entityManager.Save(pessoaEndereco);

                                cliente = new ClienteVW();
                                cliente = EntityUtils.GetEntityByCriteria<ClienteVW>(entityManager, cliente,
                                    ExpressionList.New(
                                        () => cliente.Id,
                                        () => cliente.Pessoa.Id,
                                        () => cliente.Pessoa.CpfCnpj,
                                        () => cliente.Pessoa.ApelidoFantasia,
                                        () => cliente.Pessoa.NomeRazao,
                                        () => cliente.Pessoa.RgIe,
                                        () => cliente.Pessoa.IeProdutor,
                                        () => cliente.Endereco.Descricao,
                                        () => cliente.Endereco.Numero,
                                        () => cliente.Endereco.Cep,
                                        () => cliente.Endereco.Complemento,
                                        () => cliente.Endereco.Bairro.Id,
                                        () => cliente.Endereco.Bairro.Nome,
                                        () => cliente.Endereco.Municipio.Id,
                                        () => cliente.Endereco.Municipio.Nome,
                                        () => cliente.Fone.Fone,
                                        () => cliente.Email.Email
                                    ), DetachedCriteria.New(
                                        () => cliente.Id == clienteVO.Id)
                                    );

                                entityManager.CommitTransaction();
                            }
                            catch
                            {
                                entityManager.RollbackTransaction();
                                throw;
                            }
                        }

                    }
                    else
                    {
                        nome = cliente.Pessoa.NomeRazao;
                    }
                }
                else if (cliente != null)
                {
                    nome = cliente.Pessoa.NomeRazao;
                }

                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

                        if (vendas.First().Estado == VendaEstadoEnum.EmitidaECF && modelo.Id != "55")
                        {
                            throw new Exception("Não é possível gerar um documento fiscal com modelo diferente de 55 a partir de uma venda ECF.");
                        }

                        ClienteVW clienteVW = new ClienteVW();
                        ClienteVW clienteConsumidorGeral = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(entityManager, empresa, ExpressionList.New(
                            () => clienteVW.Pessoa.Id,
                            () => clienteVW.Pessoa.NomeRazao
                        ), false);

                        bool isCalreLia = this.chkIgnorarCalreLia.Checked;
                        NotaFiscalPropriaVO notaFiscalPropria = VendaBusiness.GerarNotaFiscalPropria(entityManager, usuario, vendas, cliente, modelo, serie, cfop, isCalreLia);

                        if (vendas.First().Atendimento.IsRetirarItem)
                        {
                            notaFiscalPropria = RetirarItemBusiness.AdaptarNotaFiscalFaturamento(entityManager, notaFiscalPropria);
                        }

                        if (cliente != null)
                        {
                            if (cliente.Id != clienteConsumidorGeral.Id && cliente.Pessoa.CpfCnpj != cpfCnpj)
                            {
                                throw new Exception("O CPF/CNPJ do cliente selecionado é diferente do CPF/CNPJ digitado na identificação.");
                            }

                            notaFiscalPropria.DestinatarioPessoa = cliente.Pessoa;

                            notaFiscalPropria.DestinatarioApelidoFantasia = cliente.Pessoa.ApelidoFantasia;
                            notaFiscalPropria.DestinatarioNomeRazao = nome;
                            notaFiscalPropria.DestinatarioCpfCnpj = cpfCnpj;
                            if (bairro != null)
                            {
                                notaFiscalPropria.DestinatarioBairro = bairro.Nome;
                            }
                            notaFiscalPropria.DestinatarioCep = cep;
                            notaFiscalPropria.DestinatarioEndereco = endereco;
                            notaFiscalPropria.DestinatarioNumero = numero;
                            notaFiscalPropria.DestinatarioComplemento = complemento;
                            if (municipio != null)
                            {
                                notaFiscalPropria.DestinatarioMunicipioId = municipio.Id;
                                notaFiscalPropria.DestinatarioMunicipio = municipio.Nome;
                                notaFiscalPropria.DestinatarioUF = municipio.Sigla;
                            }
                            if (cliente.Fone != null)
                            {
                                notaFiscalPropria.DestinatarioTelefone = cliente.Fone.Fone;
                            }
                            if (cliente.Email != null)
                            {
                                notaFiscalPropria.DestinatarioEmail = cliente.Email.Email;
                            }
                        }
                        else
                        {
                            if (modelo.Id == "65")
                            {
                                notaFiscalPropria.DestinatarioPessoa = clienteConsumidorGeral.Pessoa;

                                notaFiscalPropria.DestinatarioNomeRazao = nome;
                                notaFiscalPropria.DestinatarioCpfCnpj = cpfCnpj;

                                if (bairro != null)
                                {
                                    notaFiscalPropria.DestinatarioBairro = bairro.Nome;
                                }
                                notaFiscalPropria.DestinatarioCep = cep;
                                notaFiscalPropria.DestinatarioEndereco = endereco;
                                notaFiscalPropria.DestinatarioNumero = numero;
                                notaFiscalPropria.DestinatarioComplemento = complemento;
                                if (municipio != null)
                                {
                                    notaFiscalPropria.DestinatarioMunicipioId = municipio.Id;
                                    notaFiscalPropria.DestinatarioMunicipio = municipio.Nome;
                                    notaFiscalPropria.DestinatarioUF = municipio.Sigla;
                                }
                            }
                        }

                        notaFiscalPropria.Observacao = notaFiscalPropria.Observacao + this.txtObservacao.Text;

                        entityManager.Save(notaFiscalPropria);
                        entityManager.FlushTransaction();

                        if (modelo.Id == "65")
                        {
                            var rootPath = Server.MapPath("~");
                            try
                            {
                                NotaFiscalPropriaBusiness.GerarAssinarEnviar(entityManager, rootPath, notaFiscalPropria);
                            }
                            catch (Exception e)
                            {
                                ControlUtils.ShowApplicationError(e.Message);
                            }

                            if (!StringUtils.IsEmpty(notaFiscalPropria.NumeroProtocolo))
                            {
                                NotaFiscalPropriaBusiness.EnviarNFeEmail(entityManager, usuario, rootPath, notaFiscalPropria, true);
                                NotaFiscalPropriaBusiness.EnviarNFeEmailContador(entityManager, usuario, rootPath, notaFiscalPropria);

                                empresa = EntityUtils.GetEntityByCriteria<EmpresaVW>(entityManager, empresa, ExpressionList.New(
                                    () => empresa.PessoaJuridica.Pessoa
                                ), DetachedCriteria.New(
                                    () => empresa.Id == empresa.Id
                                ));

                                VendaBusiness.SendMensagemNotaFiscal(
                                   entityManager,
                                   empresa,
                                   cliente,
                                   notaFiscalPropria
                                );

                                entityManager.CommitTransaction();

                                ControlUtils.ShowNotification("Nota fiscal emitida com sucesso.\nMotivo:\n" + notaFiscalPropria.Motivo);
                            }
                            else
                            {
                                entityManager.CommitTransaction();
                                ControlUtils.ShowMessageBox("Nota fiscal não enviada, tente novamente através do menu de notas fiscais próprias.\nMotivo: " + notaFiscalPropria.Motivo, null);

                                PageVO pageVO = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];

                                ControlUtils.ShowTabCadOperacao(this.GridConsulta.TabPanel.ClientID, null, "Nota Fiscal Própria", this.Page, $"{pageVO.Url}?PrimaryKey={EncryptUtils.Encrypt(notaFiscalPropria.PrimaryKey)}&OperacaoTipo={EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Editar))}&TabId={this.GridConsulta.TabPanel.ClientID}&MenuId={this.MenuId}");
                            }
                        }
                        else 
                        {
                            entityManager.CloseConnection();

                            PageVO pageVO = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];

                            ControlUtils.ShowTabCadOperacao(this.GridConsulta.TabPanel.ClientID, null, "Nota Fiscal Própria", this.Page, $"{pageVO.Url}?PrimaryKey={EncryptUtils.Encrypt(notaFiscalPropria.PrimaryKey)}&OperacaoTipo={EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Editar))}&TabId={this.GridConsulta.TabPanel.ClientID}&MenuId={this.MenuId}");
                        }
                        this.windowIdentificacaoCliente.Hide();
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        throw;
                    }


                }
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Operação sobre Atendimento com Desconto";
        }

        private void VerificarLiberacoes()
        {
            VendaVO vendaLogic = new VendaVO();

            var venda = GetSelectedEntity(
            ExpressionList.New(
                () => vendaLogic.Atendimento.Id,
                () => vendaLogic.Atendimento.Empresa.Id,
                () => vendaLogic.Atendimento.DescontoValor,
                () => vendaLogic.Atendimento.DescontoProdutoValor,
                () => vendaLogic.Atendimento.ValorTotalLiquido,
                () => vendaLogic.Atendimento.DataHora,
                () => vendaLogic.Atendimento.Tipo
            ));

            if (hiddenLiberacaoOperacao.StatelessValue != null && !StringUtils.IsEmpty(hiddenLiberacaoOperacao.StatelessValue.ToString()))
            {
                if (hiddenLiberacaoOperacao.StatelessValue.ToString() == OPERACAO_REABRIR_VENDA)
                {
                    OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.ReabrirAtendimento(venda.Atendimento));
                }
                else if (hiddenLiberacaoOperacao.StatelessValue.ToString() == OPERACAO_DUPLICAR_ATENDIMENTO)
                {
                    OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.DuplicarAtendimento(venda.Atendimento));
                }
            }

            if (venda != null && venda.Atendimento.DescontoValorTotal > 0)
            {
                OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.OperacaoSobreAtendimentoComDesconto(venda.Atendimento, "Reabrir"));
            }

        }

        void LiberacaoAceita()
        {
            try
            {
                RowSelectionModel model = GridConsulta.GetSelectionModel();
                GridConsulta.ValidarSeContemApenasUmaSelecao(model);

                VendaVW vendaVW = new VendaVW();
                vendaVW.SetPrimaryKey(model.SelectedRecordID);

                VendaVO venda = new VendaVO();
                venda = EntityUtils.GetEntityByCriteria<VendaVO>(
                    venda,
                    ExpressionList.New(
                        () => venda.Id,
                        () => venda.Empresa.Id,
                        () => venda.Operacao.Id,
                        () => venda.Operacao.Empresa.Id,
                        () => venda.NotaFiscalPropria.Numero,
                        () => venda.NotaFiscalPropria.Estado,
                        () => venda.Estado,
                        () => venda.Atendimento,
                        () => venda.Atendimento.Empresa.Id,
                        () => venda.Atendimento.Vendedor.Id,
                        () => venda.Atendimento.Tipo,
                        () => venda.Data
                        ),
                    DetachedCriteria.New(
                        () => venda.Id == vendaVW.Id,
                        () => venda.Empresa.Id == vendaVW.Empresa.Id));

                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);
                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(this.Page);

                AtendimentoVO atendimento = null;

                if (hiddenLiberacaoOperacao.StatelessValue.ToString() == OPERACAO_REABRIR_VENDA)
                {
                    atendimento = VendaBusiness.Reabrir(usuarioLogado, venda);
                }
                else if (hiddenLiberacaoOperacao.StatelessValue.ToString() == OPERACAO_DUPLICAR_ATENDIMENTO)
                {
                    var consumidorGeral = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(empresaLogada);
                    if (consumidorGeral == null)
                    {
                        throw new Exception("É necessário configurar um Cliente Consumidor para iniciar atendimentos.");
                    }
                    atendimento = AtendimentoBusiness.DuplicarAtendimento(empresaLogada, usuarioLogado, consumidorGeral, venda.Atendimento.Vendedor, venda.Atendimento, false);
                }

                if (atendimento != null)
                    this.AbrirAtendimento(atendimento);

                GridConsulta.ReloadGrid();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception);
            }

            hiddenLiberacaoOperacao.SetValueCall(String.Empty);
        }

        public void AbrirAtendimento(AtendimentoVO atendimento, OperacaoTipoEnum operacaoTipo = OperacaoTipoEnum.Editar)
        {
            if (atendimento == null)
            {
                throw new Exception("É necessário selecionar um atendimento.");
            }

            if (atendimento.Estado != AtendimentoEstadoEnum.Aberto)
            {
                throw new Exception("O atendimento não esta aberto.");
            }

            var path = Page.Request.Url.Scheme + "://" + Page.Request.Url.Authority + ResolveUrl("~/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx");

            string script = $"addOnTabPrincipalById('atendimento:{atendimento.Id}', 'Atendimento - {atendimento.Id}', '{path}', true, false, {{ TabId : '{"tabPanelPrincipal"}', VendedorKeys:'{atendimento.Vendedor.PrimaryKey}', AtendimentoKeys:'{atendimento.PrimaryKey}', LblStatusId:'{""}', OperacaoTipo : '{EnumUtils.GetValueAsString(operacaoTipo)}' }});";

            ControlUtils.Call(script);
        }

        VendaVO GetSelectedEntity(ICollection<Expression<Func<object>>> expressionList = null)
        {
            GridConsulta.ValidarSeContemApenasUmaSelecao();

            var venda = new VendaVO();
            if (expressionList is null)
                expressionList = ExpressionList.New(
                    () => venda.Id,
                    () => venda.Empresa.Id,
                    () => venda.Estado
                );

            return GridConsulta.GetSelectedEntity<VendaVO>(expressionList);
        }

        void ValidarVendaSelecionada(VendaVO venda)
        {
            if (venda is null)
            {
                throw new InvalidOperationException("É necessário selecionar uma venda.");
            }
        }

        #region GridConsulta

        private void GridConsultaPrepareGridFilters()
        {
            var entityInstance = new VendaVW();
            var empresa = PageUtils.GetEmpresaLogada(Page);
            GridConsulta.GridPanel.InitFilters(entityInstance, false);

            GridConsulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", false, null, "Empresa", false, null, true);
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Venda", true);
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.Id, "Atendimento", true);
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.Operacao.Usuario, "Usuário");
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.Vendedor, "Vendedor");
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.Cliente, "Cliente", true, null, "Cliente", false, null, false, null, false, typeof(ClienteVW));
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.Cliente.Pessoa.NomeRazao, "Nome/Razão", true);
            GridConsulta.GridPanel.AddFilter(() => entityInstance.MeioPagamentoFiltro, "Meio Pag.", false, null, "MeioPagamentoFiltro");
            GridConsulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalPropria.Numero, "Número");
            GridConsulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalPropria.Serie, "Série");
            GridConsulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalPropria.Modelo, "Modelo");
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.Comprador, "Comprador");

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Entrega"))
            {
                GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.Entregador, "Entregador");
                GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.Veiculo, "Veículo");
                GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.HasEntrega, "Entrega?");
            }

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("CRM"))
            {
                GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.Atendimento.CanalVenda, "Canal de Venda");
            }

            GridConsulta.GridPanel.AddFilter(() => entityInstance.DataHora, OperatorEnum.Equal, "Data", false, new object[] { DateTime.Now });
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado");

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("OrdemServico"))
            {
                GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.Tipo, "Tipo");
            }

            GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.Observacoes, "Observações");
            GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.Atendimento.AtendimentoSituacaoLog.AtendimentoSituacao, "Situação");
            GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.Atendimento.AtendimentoSituacaoLog.Observacao, "Situação Obs");
            GridConsulta.GridPanel.AddFilter(() => entityInstance.NumeroCOO, "COO");
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.IsPdv, "PDV?");
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.IdVendaOrigemPdv, "Venda PDV");
            GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.HasNotaPropriaReferenciada, "NF Ref?");

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Mobile"))
            {
                GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.IdOrigemMobile, "Mobile Cod");
                GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.IsMobile, "Mobile?");
            }

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Restaurante"))
            {
                GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.Atendimento.Comanda, "Comanda");
            }

            EmpresaUtils.ControleGridUsuarioPorEmpresa(GridConsulta.GridPanel);
        }

        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = new VendaVW();

            EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);

            Master.Title = args.GridPanel.SearchConfig.Title;
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderByDesc.NewList(
                () => entityInstance.Id
            );

            args.GridPanel.HasPagination = true;
            args.GridPanel.SetMultiSelectionSelectionChange("vendaSelect");
            args.GridPanel.RowSelecionModel.Listeners.AfterCheckAllClick.Handler += "vendaAfterSelectAll();";
            args.GridPanel.SearchConfig.UseClientSideRenderer = true;

            args.GridPanel.SearchConfig.RestUrl = "/api/Atendimento/GetVendaGridData";

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.PrimeiroAnexo,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    ConfigLabel = "Anexos",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-Camera"))
                }
            );

            if (Repository.ModulosPorEmpresa[empresaLogada.PrimaryKey].Contains("Entrega"))
            {
                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig,
                    () => entityInstance.HasEntrega,
                    new ColumnMetaData
                    {
                        Sortable = true,
                        Header = "",
                        ConfigLabel = "Entrega?",
                        Fixed = true,
                        Width = 25,
                        Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-DeliveryGrid"))
                    }
                );
            }

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
               () => entityInstance.HasEstorno,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    ConfigLabel = "Estorno",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-Refund"))
                    {
                        ConditionRendererFn = "rendererVendaHasEstorno"
                    }
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.Atendimento.JustificativaCancelamento,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    ConfigLabel = "Just. Cancelamento",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-justificar")),
                    CustomConfig = new List<ConfigItem>() { new ConfigItem("tooltipService", "DesistenciaMotivoVenda", ParameterMode.Value) }
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.Empresa.Id,
                new ColumnMetaData
                {
                    Alignment = Alignment.Left,
                    Header = "Empresa",
                    Width = 100,
                    Renderer = new IntegerRenderer()
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.Id,
                new ColumnMetaData
                {
                    Alignment = Alignment.Left,
                    Header = "Venda",
                    Width = 100,
                    Renderer = new IntegerRenderer()
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.Atendimento.Id,
                new ColumnMetaData
                {
                    Alignment = Alignment.Left,
                    Header = "Atendimento",
                    Width = 100,
                    Renderer = new IntegerRenderer()
                }
            );
            if (Repository.ModulosPorEmpresa[PageUtils.GetEmpresaLogada(Page).PrimaryKey].Contains("OrdemServico"))
            {
                ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                    () => entityInstance.Atendimento.Tipo,
                    new ColumnMetaData
                    {
                        Alignment = Alignment.Left,
                        Header = "Tipo",
                        Width = 100,
                        Renderer = new EnumRenderer()
                    }
                );
            }
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.Estado,
                new ColumnMetaData
                {
                    Header = "Estado",
                    Width = 100,
                    Renderer = new EnumRenderer()
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.Atendimento.Cliente.Id,
                new ColumnMetaData
                {
                    Alignment = Alignment.Left,
                    Width = 100,
                    Header = "Cliente",
                    Renderer = new IntegerRenderer()
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.Atendimento.Cliente.Pessoa.NomeRazao,
                new ColumnMetaData
                {
                    Alignment = Alignment.Right,
                    Width = 300,
                    Header = "Nome",
                    Renderer = new TextRenderer()
                }
            );

            if (Repository.ModulosPorEmpresa[empresaLogada.PrimaryKey].Contains("Mobile"))
            {
                ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                    () => entityInstance.Atendimento.IdOrigemMobile,
                    new ColumnMetaData
                    {
                        Alignment = Alignment.Left,
                        Header = "Mobile Cod",
                        Width = 100,
                    }
                );
            }

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig,
                    () => entityInstance.Atendimento.Comprador,
                    new ColumnMetaData
                    {
                        Alignment = Alignment.Right,
                        Header = "Comprador",
                        Width = 200,
                        Renderer = new TextRenderer()
                    }
            );

            if (Repository.ModulosPorEmpresa[PageUtils.GetEmpresaLogada(Page).PrimaryKey].Contains("CRM"))
            {
                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig,
                    () => entityInstance.Atendimento.CanalVenda.Descricao,
                    new ColumnMetaData
                    {
                        Header = "Canal Venda",
                        Width = 150,
                        Renderer = new TextRenderer()
                    }
                );
            }
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.NotaFiscalPropria.Numero,
                new ColumnMetaData
                {
                    Header = "NF",
                    Width = 100,
                    Renderer = new IntegerRenderer()
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.DataHora,
                new ColumnMetaData
                {
                    Alignment = Alignment.Left,
                    Header = "Data",
                    Width = 100,
                    Renderer = new DateRenderer()
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.Hora,
                new ColumnMetaData
                {
                    Alignment = Alignment.Left,
                    Header = "Hora",
                    Width = 100,
                    Renderer = new TimeRenderer()
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.Atendimento.ValorTotalLiquido,
                new ColumnMetaData
                {
                    Alignment = Alignment.Left,
                    Header = "Valor",
                    Width = 100,
                    Renderer = new DoubleRenderer()
                }
            );
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig,
                () => entityInstance.Atendimento.Vendedor.Id,
                new ColumnMetaData
                {
                    Alignment = Alignment.Left,
                    Width = 100,
                    Header = "Vendedor",
                    Renderer = new IntegerRenderer()
                }
            );
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig,
                () => entityInstance.Atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao,
                new ColumnMetaData
                {
                    Alignment = Alignment.Right,
                    Width = 300,
                    Header = "Nome",
                    Renderer = new TextRenderer()
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.Atendimento.Observacoes,
                new ColumnMetaData
                {
                    Header = "Observação",
                    Width = 300,
                    Renderer = new TextRenderer()
                }
            );
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig,
                () => entityInstance.Atendimento.AtendimentoSituacaoLog.AtendimentoSituacao.Descricao,
                new ColumnMetaData
                {
                    Header = "Situação",
                    Width = 100,
                    Renderer = new TextRenderer()
                }
            );
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig,
                () => entityInstance.Atendimento.AtendimentoSituacaoLog.Observacao,
                new ColumnMetaData
                {
                    Header = "Situação Obs",
                    Width = 300,
                    Renderer = new TextRenderer()
                }
            );

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig,
                () => entityInstance.Atendimento.IsPdv,
                new ColumnMetaData
                {
                    Header = "PDV?",
                    Width = 50,
                    Renderer = new BooleanRendererPtBr()
                }
            );

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig,
                () => entityInstance.HasNotaPropriaReferenciada,
                new ColumnMetaData
                {
                    Header = "NF Ref?",
                    Width = 70,
                    Alignment = Alignment.Center,
                    Renderer = new BooleanRendererPtBr()
                }
            );

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig,
                () => entityInstance.Atendimento.IdVendaOrigemPdv,
                new ColumnMetaData
                {
                    Header = "Venda PDV",
                    Width = 100,
                    Renderer = new IntegerRenderer()
                }
            );
        }

        #endregion

        #region Grid Atendimento Itens

        private void GridAtendimentoItens_PrepareGrid(ConsultaEventArgs args)
        {
            AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();

            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.SearchConfig.EntityInstance = atendimentoItemVO;
            args.GridPanel.EntityType = atendimentoItemVO.GetType();
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;
            args.GridPanel.SearchConfig.UseClientSideRenderer = true;
            args.GridPanel.SearchConfig.GetGridDataFn = ExtHelper.GetGridDataSendSelectedId(
                args.GridPanel,
                GridConsulta.GridPanel
            );

            args.GridPanel.SearchConfig.RestUrl = "/api/Atendimento/GetVendaItensGridData";

            EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);

            if (Repository.ModulosPorEmpresa[empresaLogada.PrimaryKey].Contains("Entrega"))
            {
                ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                    () => atendimentoItemVO.IsEntrega,
                    new ColumnMetaData
                    {
                        Sortable = false,
                        Header = "",
                        Fixed = true,
                        Width = 25,
                        Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-DeliveryGrid"))
                    }
                );
            }

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => atendimentoItemVO.ProdutoEmbalagem.Id,
                new ColumnMetaData
                {
                    Alignment = Alignment.Left,
                    Header = "Embalagem",
                    Width = 100,
                    Renderer = new IntegerRenderer()
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => atendimentoItemVO.ProdutoEmbalagem.Ean,
                new ColumnMetaData
                {
                    Alignment = Alignment.Left,
                    Header = "Ean",
                    Width = 120,
                    Renderer = new IntegerRenderer()
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => atendimentoItemVO.ProdutoEmbalagem.Descricao,
                new ColumnMetaData
                {
                    Header = "Descrição",
                    Width = 200
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => atendimentoItemVO.ValorUnitarioBruto,
                new ColumnMetaData
                {
                    Header = "Valor Un",
                    Width = 100,
                    Renderer = new DecimalFlexRenderer(),
                    Alignment = Alignment.Left
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => atendimentoItemVO.Quantidade,
                new ColumnMetaData
                {
                    Header = "Qtd",
                    Width = 100,
                    Renderer = new DecimalFlexRenderer(),
                    Alignment = Alignment.Left
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => atendimentoItemVO.DescontoValorTotal,
                new ColumnMetaData
                {
                    Header = "Desc(R$)",
                    Width = 100,
                    Renderer = new DecimalFlexRenderer(),
                    Alignment = Alignment.Left
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => atendimentoItemVO.ValorTotalLiquido,
                new ColumnMetaData
                {
                    Header = "Total",
                    Width = 100,
                    Renderer = new DecimalFlexRenderer(),
                    Alignment = Alignment.Left
                }
            );

            //ExtraExpressions
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => atendimentoItemVO.DescontoValor);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => atendimentoItemVO.DescontoProdutoValor);
        }

        #endregion

        #region Grid Servico Itens

        private void GridServicoItens_PrepareGrid(ConsultaEventArgs args)
        {
            ServicoItemVO ordemServicoItem = new ServicoItemVO();

            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.SearchConfig.EntityInstance = ordemServicoItem;
            args.GridPanel.EntityType = ordemServicoItem.GetType();
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;
            args.GridPanel.SearchConfig.UseClientSideRenderer = true;
            args.GridPanel.SearchConfig.GetGridDataFn = ExtHelper.GetGridDataSendSelectedId(
                args.GridPanel,
                GridConsulta.GridPanel
            );

            args.GridPanel.SearchConfig.RestUrl = "/api/Atendimento/GetVendaServicosGridData";

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => ordemServicoItem.Servico.Id,
                new ColumnMetaData
                {
                    Alignment = Alignment.Left,
                    Header = "Serviço",
                    Width = 100,
                    Renderer = new IntegerRenderer()
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => ordemServicoItem.Servico.Descricao,
                new ColumnMetaData
                {
                    Header = "Descrição",
                    Width = 200
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => ordemServicoItem.ValorUnitarioBruto,
                new ColumnMetaData
                {
                    Header = "Valor Un",
                    Width = 100,
                    Renderer = new DecimalFlexRenderer(),
                    Alignment = Alignment.Left
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => ordemServicoItem.Quantidade,
                new ColumnMetaData
                {
                    Header = "Qtd",
                    Width = 100,
                    Renderer = new DecimalFlexRenderer(),
                    Alignment = Alignment.Left
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => ordemServicoItem.DescontoValorTotal,
                new ColumnMetaData
                {
                    Header = "Desc(R$)",
                    Width = 100,
                    Renderer = new DecimalFlexRenderer(),
                    Alignment = Alignment.Left
                }
            );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => ordemServicoItem.ValorTotalLiquido,
                new ColumnMetaData
                {
                    Header = "Total",
                    Width = 100,
                    Renderer = new DecimalFlexRenderer(),
                    Alignment = Alignment.Left
                }
            );

            //ExtraExpressions
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => ordemServicoItem.DescontoValor);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => ordemServicoItem.DescontoProdutoValor);
        }

        #endregion
    }
}
