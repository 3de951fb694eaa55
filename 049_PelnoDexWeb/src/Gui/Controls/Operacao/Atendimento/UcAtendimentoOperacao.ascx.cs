/*
 * Server-side Ext.Net user control that closes an order (Atendimento) in one of three ways: as a
 * sale order, as an own invoice, or as a consumer invoice. OnInit builds a hidden change window, a
 * hidden customer-identification window and a release control. Hidden fields inside them carry
 * encrypted state, such as which finalization and which button, across direct events, because the
 * control is rebuilt on every request. The sale-order path runs FinalizarPedidoVenda, then a
 * release check, then LiberarPedidoVenda; the invoice paths open the identification window, whose
 * confirm button calls GerarNfeNfCe. Both invoice entry points and LiberarPedidoVenda call
 * PerguntarTroco first; when change is pending they stop, and HiddenMetodoPosTroco records which
 * one btnConfirmarTroco_Click must resume.
 */
using System;
using Ext.Net;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities;
using PelnoDex.Business;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;

using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Data.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using Ext.Net;
using PelnoDex.Web.Gui.Master.Pages.Sistema;

using PelnoDex.Business;


using PelnoDex.Domain.Enums;

using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Enums.EFD;



using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Arguments;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Enums.Financeiro;
using System.Security.Policy;
using PelnoDex.Business.Operacoes.Atendimento.Distribuidora;
using PelnoDex.Web.Relatorios.Operacoes.Atendimento;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;


using PelnoDex.Domain;
using Veltatec.Data;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Web.Gui.Controls.Generic;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Web.Relatorios.Operacoes.Atendimento;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Atendimento.Entrega;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Web.Util.Operacoes.Atendimento;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Business.Operacoes.RetirarItem;
using Veltatec.Base.Validators;
using PelnoDex.Web.UI.Validation;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Util;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Operacao.Atendimento.Entrega;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Business.Reports;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Web.Util;
using PelnoDex.WebUtils.Utils;

namespace PelnoDex.Web.Gui.Controls.Operacao.Atendimento
{
	[ToolboxData("<{0}:UcAtendimentoOperacao runat=\"server\" />")]
	public partial class UcAtendimentoOperacao : CustomUserControl
	{
		
		/// <summary>
		/// Values kept, encrypted, in TipoFinalizacao to name the path a release belongs to. OnLoad
		/// compares against PEDIDO_VENDA_LIBERACAO to hook LiberarPedidoVenda back onto the release
		/// control on each request. btnConfirmarIdentificacaoCliente_Click writes the two invoice
		/// values.
		/// </summary>
		public const string PEDIDO_VENDA_LIBERACAO = "pedidovenda";
		public const string NOTA_FISCAL_LIBERACAO = "notafiscal";
        public const string NOTA_FISCAL_CONSUMIDOR_LIBERACAO = "nfce";

		/// <summary>
		/// Values kept in TipoOperacao to remember which invoice button opened the identification
		/// window. SetWindowIdentificacaoCliente uses them to preselect model "55" or "65" and its
		/// series, and the confirm handler maps them to a TipoFinalizacao value.
		/// </summary>
		public const string BTN_NOTA_FISCAL = "btnNotaFiscal";
		public const string BTN_NOTA_FISCAL_CONSUMIDOR = "btnNotaFiscalConsumidor";

        #region Parâmetros Obrigatórios

        /// <summary>
        /// Used only when the own-invoice page URL is built in AbrirNotaFiscal.
        /// </summary>
        public virtual int? MenuId { get; set; }

        /// <summary>
        /// Tab that hosts this control. OnLoad reads it, encrypted, from the query string when the
        /// host has not set it. Child tabs are opened under "parent." plus this id; the code adds
        /// that prefix only when it is missing.
        /// </summary>
        public string TabId { get; set; }

        /// <summary>
        /// Read only by LiberarPedidoVenda, and only when no delivery was generated for the sale.
        /// In that case the sale print page is opened.
        /// </summary>
        public bool IsAbrirJanelaImpressao { get; set; }
        public void SetAbrirJanelaImpressao()
        {
            IsAbrirJanelaImpressao = true;
        }

        /// <summary>
        /// The order being closed, which the host sets at least with its primary key.
        /// LoadAtendimento throws when it is null and replaces it with a freshly loaded instance.
        /// LoadVenda also replaces it with the sale's order, so later reads see whichever instance
        /// was loaded last.
        /// </summary>
        public AtendimentoVO Atendimento { get; set; }

        /// <summary>
        /// Optional pre-sale the order came from. LoadPreVenda builds it from PreVendaPrimaryKey
        /// when only the key is known. GerarVenda requires it to be pending and links it to the
        /// sale.
        /// </summary>
        public PreVendaVO PreVenda { get; set; }

        /// <summary>
        /// Primary key used by LoadPreVenda when PreVenda itself is null. When both are empty, the
        /// sale is generated without a pre-sale.
        /// </summary>
        public string PreVendaPrimaryKey { get; set; }

        /// <summary>
        /// When null, GerarNfeNfCe creates the sale inside its own transaction. When set, the
        /// invoice is issued for this existing sale after LoadVenda reloads it.
        /// </summary>
        public VendaVO Venda { get; set; }

		
		public OrdemServicoVO OrdemServico { get; set; }

        #endregion

        /// <summary>
        /// Created in every OnInit with a fixed ID so that its direct events find it again. Its
        /// VerificarLiberacoes and PreencherDadosLiberacao events are wired to methods of this
        /// control.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        #region Controles Layout - Finalizar Atendimento

        /// <summary>
        /// Holds TipoFinalizacao, encrypted, across requests. It is created inside the
        /// identification panel in SetIdentificacaoCliente, so it must exist before the property is
        /// read.
        /// </summary>
        private PHidden HiddenTipoFinalizacao { get; set; }

        /// <summary>
        /// Holds TipoOperacao, encrypted. It is written by the invoice entry points before
        /// SetWindowIdentificacaoCliente reads it.
        /// </summary>
        private PHidden HiddenTipoOperacao { get; set; }

        /// <summary>
        /// Handed to the release control in OnLoad so that its release keys survive between
        /// requests.
        /// </summary>
        private PHidden HiddenLiberacaoKeys { get; set; }

        /// <summary>
        /// Handed to the release control's grid in OnLoad as the store for its prefilters.
        /// </summary>
        private PHidden HiddenLiberacaoPreFilters { get; set; }

        /// <summary>
        /// Names the finalization to resume after the change window is confirmed. It is set when
        /// PerguntarTroco shows the window and cleared when no change is asked.
        /// </summary>
        private PHidden HiddenMetodoPosTroco { get; set; }

        #endregion Controles Layout - Finalizar Atendimento

        #region Controles - Finalizar Atendimento

        /// <summary>
        /// Modal change window built by SetTrocoLayoutControls. Its cancel button hides it on the
        /// client only, without a server call.
        /// </summary>
        private PWindow WindowTroco { get; set; }

        protected PTextBox TxtValorTroco { get; set; }
        protected PEntitySearchField TxtRegistradoraTroco { get; set; }
        /// <summary>
        /// Chooses how the change line is recorded in btnConfirmarTroco_Click. Dinheiro is checked
        /// by default, and each radio maps to a separate faturamento generator.
        /// </summary>
        protected RadioGroup RgTipoTroco { get; set; }
            protected Radio RdDinheiro { get; set; }
            protected Radio RdCredito { get; set; }
            protected Radio RdVale { get; set; }
        protected PButton BtnConfirmarTroco { get; set; }
        protected PButton BtnCancelarTroco { get; set; }

        /// <summary>
        /// Identification window built in SetIdentificacaoCliente and filled by
        /// SetWindowIdentificacaoCliente before it is shown. GerarNfeNfCe reads every field below
        /// straight from these controls.
        /// </summary>
        public PWindow WindowIdentificacaoCliente { get; set; }
        public PButton BtnConfirmarClienteIdentificacao { get; set; }
        public PButton BtnCancelarClienteIdentificacao { get; set; }
        public PEntitySearchField TxtModelo { get; set; }
        public PTextBox TxtSerie { get; set; }
        public PEntitySearchField TxtCfop { get; set; }
        public PEntitySearchField TxtCliente { get; set; }
        public PTextBox TxtClienteDescricao { get; set; }
        public PFormButton BtnClienteFillForm { get; set; }
        public PFormButton BtnMunicipioFillForm { get; set; }
        public PTriggerField TxtCpfCnpj { get; set; }
        public PTriggerField TxtCep { get; set; }
        public PTextBox TxtEndereco { get; set; }
        public PTextBox TxtNumero { get; set; }
        public PTextBox TxtComplemento { get; set; }
        public PEntitySearchField TxtBairro { get; set; }
        public PEntitySearchField TxtMunicipio { get; set; }
        public PTextArea TxtObservacao { get; set; }
 
        #endregion

        /// <summary>
        /// Encrypted wrapper over HiddenTipoFinalizacao. An empty or null field reads as null, and
        /// any other value is decrypted. Without the hidden field this value would be lost between
        /// direct events.
        /// </summary>
        protected string TipoFinalizacao
        {
            get
            {
                if (string.IsNullOrEmpty((string)HiddenTipoFinalizacao.StatelessValue))
                {
                    return null;
                }

                return EncryptUtils.Decrypt((string)HiddenTipoFinalizacao.StatelessValue);
            }
            set
            {
                HiddenTipoFinalizacao.StatelessValue = EncryptUtils.Encrypt(value);
            }
        }

        /// <summary>
        /// Same encrypted round trip as TipoFinalizacao, over HiddenTipoOperacao.
        /// </summary>
        protected string TipoOperacao
        {
            get
            {
                if (string.IsNullOrEmpty((string)HiddenTipoOperacao.StatelessValue))
                {
                    return null;
                }

                return EncryptUtils.Decrypt((string)HiddenTipoOperacao.StatelessValue);
            }
            set
            {
                HiddenTipoOperacao.StatelessValue = EncryptUtils.Encrypt(value);
            }
        }

		/// <summary>
		/// Callback the host sets, run after a sale order or an invoice finishes. It is skipped
		/// when an exception ends the path first.
		/// </summary>
		public Action FinalizarOperacao { get; set; }
		/// <summary>
		/// Callback run at the start of FinalizarPedidoVenda, before the release check, once the
		/// user has confirmed.
		/// </summary>
		public Action BeforePedidoVenda { get; set; }

        /// <summary>
        /// The windows must be built in OnInit so that their controls and hidden fields exist on
        /// every request before OnLoad reads TipoFinalizacao. SetIdentificacaoCliente creates
        /// HiddenTipoFinalizacao, HiddenTipoOperacao and the release hidden fields, and
        /// SetTrocoLayoutControls creates HiddenMetodoPosTroco.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
           
			SetIdentificacaoCliente();
            SetTrocoLayoutControls();

            // The release control is added after both windows. Its event handlers are attached
            // here, on every request, because delegates are not kept between requests.
            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
            this.Controls.Add(OperacaoLiberacaoControl);
        }

        /// <summary>
        /// The order is reloaded first, so that the release rules see its current state and values
        /// instead of whatever the host passed in.
        /// </summary>
        protected void VerificarLiberacoes()
        {
			LoadAtendimento();
			
            AtendimentoUtils.VerificarLiberacoesFinalizarAtendimento(Atendimento, OperacaoLiberacaoControl);
        }

        /// <summary>
        /// Ties the release control to this control's hidden state on every request. It also
        /// resolves TabId and prepares the change window's cancel button on the first load.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Hiding the release window clears TipoFinalizacao, so a later request no longer hooks
            // LiberarPedidoVenda back on.
            OperacaoLiberacaoControl.WindowHide += OperacaoLiberacaoControl_WindowHide;

            #region LOAD UC

            // The query-string value is decrypted as it is read. Hosts that set TabId themselves
            // skip this step.
            if (StringUtils.IsEmpty(TabId))
            {
                TabId = EncryptUtils.Decrypt(Request.QueryString["TabId"]);
            }

            // LiberacaoAceita is a delegate and is lost between requests, while TipoFinalizacao
            // survives in its hidden field. Without this reattachment, accepting the release in a
            // later request would not run LiberarPedidoVenda.
            if (TipoFinalizacao == PEDIDO_VENDA_LIBERACAO)
            {
                OperacaoLiberacaoControl.LiberacaoAceita = LiberarPedidoVenda;
            }

            // Gives the release control this control's hidden fields as storage. They live inside
            // the identification panel and are therefore posted with each direct event.
            OperacaoLiberacaoControl.HiddenLiberacaoKey = HiddenLiberacaoKeys;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = HiddenLiberacaoPreFilters;

            #endregion LOAD UC

            #region LOAD WINDOWS

            // The hide script is assigned once. Later postbacks keep it through the control state,
            // so Cancel closes the change window on the client without touching the server.
            if (!IsPostBack)
            {
                BtnCancelarTroco.Listeners.Click.Handler = ControlUtils.GetHideWindowScript(WindowTroco.ClientID);
            }

            #endregion
        }

        #region Venda        
		
        /// <summary>
        /// Exposed to client script as a direct method with a loading mask. ConfigureButton uses it
        /// as the action of the yes/no prompt, and false (the user answered no) returns without
        /// doing anything. Errors are shown to the user and not rethrown.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Gui.Controls.Operacao.Atendimento", ShowMask = true)]
        public void FinalizarPedidoVenda(bool value)
        {
			try
			{
				if (!value)
				{
                    return;
				}

				// The host callback runs before the release check and may change data that the
				// check or LiberarPedidoVenda reads later.
				if( BeforePedidoVenda != null )
				{
					BeforePedidoVenda();
				}
                
				// Recording the path lets OnLoad rebind LiberarPedidoVenda when the release is
				// accepted in a later request.
				TipoFinalizacao = PEDIDO_VENDA_LIBERACAO;
				OperacaoLiberacaoControl.LiberacaoAceita = LiberarPedidoVenda;
				// Any earlier release state is cleared before a new check starts, so releases from
				// an abandoned attempt are not reused for this one.
				OperacaoLiberacaoControl.ClearOperacaoLiberacao();
				OperacaoLiberacaoControl.OnVerificarLiberacoes();
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
        }

        /// <summary>
        /// Finalizes the order as a sale order once releases are accepted, and can also be resumed
        /// from the change window. The sale, its financial records, the client message and any
        /// withdrawal are written in one transaction. Delivery, print or tab opening and a stock
        /// recalculation follow the commit.
        /// </summary>
        private void LiberarPedidoVenda()
        {
            // When change is pending, the change window is shown and PedidoVenda is recorded.
            // btnConfirmarTroco_Click then calls this method again, and PerguntarTroco is
            // evaluated afresh on that call, reopening the window only if pending change is still
            // above zero.
            if (PerguntarTroco())
            {
                HiddenMetodoPosTroco.StatelessValue = MetodosDeFinalizacaoAtendimento.PedidoVenda;
                return;
            }
            else
            {
                HiddenMetodoPosTroco.StatelessValue = null;
            }

            // Checks the order's payment lines before any transaction is opened, so a rejected
            // order writes nothing here.
            AtendimentoUtils.VerificarLancamentos(Atendimento);

			EmpresaVW empresaVW = new EmpresaVW();

			// A copy of the logged company view is filled with Id and company name only. This is
			// all the message, the e-mail and the stock procedure receive.
			empresaVW = EntityUtils.FillEntity(
				this.Page.GetEmpresaVWLogada(),
				() => empresaVW.Id,
				() => empresaVW.PessoaJuridica.Pessoa.NomeRazao
			);
			
            UsuarioVO usuario = this.Page.GetUsuarioLogado();
			
			OrdemServicoVO ordemServico = null;

            // Every write from FinalizarFaturamentoPedidoVenda through the withdrawal shares this
            // entity manager and transaction. An exception before the commit rolls them all back
            // together.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    // Collects the stock operation types to recalculate after the commit.
                    // EntregaFuturaRetirada is added for withdrawals, Vendas is always added
                    // later, and the two production-sheet types are added when any item has a
                    // production operation.
                    List<TipoOperacaoEstoqueEnum> tipoOperacaoEstoqueEnumList = new List<TipoOperacaoEstoqueEnum>();

                    VendaVO venda = FinalizarFaturamentoPedidoVenda(
                        em,
                        Atendimento,
                        usuario,
                        ordemServico
                    );

                    ClienteVW cliente = new ClienteVW();

                    // The client is reread inside the transaction with phone, e-mail and the
                    // automatic e-mail flag. The message and the e-mail decision below read these
                    // fields.
                    cliente = ClienteBusiness.GetClienteVW(
                        em,
                        venda.Atendimento.Cliente,
                        ExpressionList.New(() => cliente.Id,
                        () => cliente.Pessoa.NomeRazao,
                        () => cliente.Fone.Fone,
                        () => cliente.Email.Email,
                        () => cliente.IsEnvioAutomaticoEmail)
                    );

                    VendaBusiness.SendMensagemPedidoVenda(em, empresaVW, cliente, venda);

					// Withdrawal orders generate their withdrawal in the same transaction as the
					// sale, and they mark the future-delivery stock type for recalculation.
					if (Atendimento.IsRetirarItem)
					{
						RetirarItemBusiness.GerarRetirada(em, venda, usuario);
						tipoOperacaoEstoqueEnumList.Add(TipoOperacaoEstoqueEnum.EntregaFuturaRetirada);
					}

                    // The sale, its payments, the message and the withdrawal are committed
                    // together, so a withdrawal failure rolls back the whole sale; the e-mail's
                    // report reads the sale on its own connection, so it runs after this commit.
                    em.FlushTransaction();
					
					// The sale e-mail is sent only for clients flagged for automatic e-mail, after
					// the flush and before the commit.
					if (cliente.IsEnvioAutomaticoEmail)
                    {
                        VendaReportUtils.EnviarPedidoVendaEmail(Server.MapPath("~"), em, venda, usuario, empresaVW);
                    }

                    em.CommitTransaction();

                    // The delivery is generated after the commit and without this entity manager,
                    // so a delivery failure leaves the committed sale in place. A returned
                    // delivery opens its edit tab, carrying the sale key for printing and the
                    // Concluida sale state.
                    EntregaVO entrega = EntregaBusiness.GerarEntregaPorVenda(venda, usuario, empresaVW);

                    if( entrega != null)
                    {
                        QueryStringArray qsa = QueryStringArray.New(
                                                                                            QueryString.New(
                                                                                                            "TabId",
                                                                                                            "parent." + TabId
                                                                                            ),
                                                                                            QueryString.New(
                                                                                                                "EntregaPrimaryKey",
                                                                                                                EncryptUtils.Encrypt(entrega.PrimaryKey)
                                                                                            ),
                                                                                            QueryString.New(
                                                                                                            "OperacaoTipo",
                                                                                                            EncryptUtils.Encrypt(FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(OperacaoTipoEnum.Editar)))
                                                                                            ),
                                                                                            QueryString.New(
                                                                                                            "ImpressaoPrimaryKey",
                                                                                                            EncryptUtils.Encrypt(venda.PrimaryKey)
                                                                                            ),
                                                                                            QueryString.New(
                                                                                                            "VendaEstado",
                                                                                                            EncryptUtils.Encrypt(FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(VendaEstadoEnum.Concluida)))
                                                                                            )
                                                                                        );

                        // Adds the "parent." prefix only when it is missing. For example, "tab7"
                        // becomes "parent.tab7" and "parent.tab7" stays as it is.
                        string parentTabId = TabId.StartsWith("parent.") ? TabId : "parent." + TabId;
                        ControlUtils.ShowTabCadOperacao(parentTabId, "novaEntrega", "Nova Entrega", this.Page, qsa.Url("~/Operacoes/Atendimento/Entrega/FrmEntregaOperacao.aspx", false), true);
                    }
                    else
                    {
						// The print page is offered only when no delivery was generated, because
						// the delivery tab receives the sale key for printing itself.
						if (IsAbrirJanelaImpressao)
						{
							AbrirTelaImpressao(venda);
						}
                    }
					
					// Stock is recalculated from the committed items. Failures here are shown to
					// the user but are caught, so they do not undo the committed sale or skip
					// FinalizarOperacao.
					try
						{
							AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();
							// Read through EntityUtils, outside the entity manager, after the
							// commit. Only each item's packaging id and production-operation id
							// are loaded.
							var atendimentoItemVOList = EntityUtils.GetAll(
								atendimentoItemVO,

								ExpressionList.New(() => atendimentoItemVO.ProdutoEmbalagem.Id,
								() => atendimentoItemVO.FichaTecnicaProducaoOperacao.ProducaoOperacao.Id),


								DetachedCriteria.New(
									() => atendimentoItemVO.Atendimento.Id == venda.Atendimento.Id,
									() => atendimentoItemVO.Atendimento.Empresa.Id == venda.Atendimento.Empresa.Id
								)
							);

							var produtoEmbalagemVOList = atendimentoItemVOList.Select(x => x.ProdutoEmbalagem).ToList();

							tipoOperacaoEstoqueEnumList.AddRange(new[] { TipoOperacaoEstoqueEnum.Vendas });

							if (atendimentoItemVOList.Any(x => x.FichaTecnicaProducaoOperacao != null))
							{
								tipoOperacaoEstoqueEnumList.Add(TipoOperacaoEstoqueEnum.FichaTecnicaSaida);
								tipoOperacaoEstoqueEnumList.Add(TipoOperacaoEstoqueEnum.FichaTecnicaEntrada);

								// Items with a production operation also bring in the packaging of
								// their production-sheet items, so ingredient stock is
								// recalculated too.
								produtoEmbalagemVOList.AddRange(FichaTecnicaProducaoBusiness.GetFichaProducaoOperacaoItemList(venda.Empresa, atendimentoItemVOList.Where(x => x.FichaTecnicaProducaoOperacao != null).Select(x => x.FichaTecnicaProducaoOperacao)));
							}

							// Duplicate packaging ids are dropped. For example, items with
							// packagings 10, 10 and 12 plus a sheet item with 12 give the ids {10,
							// 12}.
							IEnumerable<double?> produtoEmbalagemIdList = produtoEmbalagemVOList.Select(x => x.Id).Distinct();

							// Vendas is always in the type list by this point, so the call depends
							// on there being at least one packaging id.
							if (tipoOperacaoEstoqueEnumList.Count > 0 && produtoEmbalagemIdList.Count() > 0)
							{
								EstoqueBusiness.ExecuteProcedureCalcularEstoque(
									empresaVW,
									venda.Id,
									produtoEmbalagemIdList,
									tipoOperacaoEstoqueEnumList,
									null,
									venda.Data
								);
							}

						}
						catch (Exception ex)
						{
							ControlUtils.ShowApplicationError(ex);
						}

                    // The host callback runs only after the commit and the stock step.
                    if (FinalizarOperacao != null)
                    {
                        FinalizarOperacao();
                    }
                }
                catch
                {
                    // Rolls back whatever the transaction still holds and rethrows, so
                    // FinalizarPedidoVenda's caller, or the change confirm handler, shows the
                    // error.
                    em.RollbackTransaction();

                    throw;
                }
            }
        }

        private VendaVO FinalizarFaturamentoPedidoVenda(
            IEntityManager em,
            AtendimentoVO atendimento,
            UsuarioVO usuario,
            OrdemServicoVO ordemServico = null
        )
        {
            // Builds the sale and its financial records inside the caller's transaction. The
            // user's default register must exist and be open, otherwise it throws before anything
            // is written. Each non-generated payment line of the order is then turned into
            // financial records by type and marked generated.
            FinanceiroRegistradoraVO financeiroRegistradora = RegistradoraBusiness.GetRegistradoraPadrao(
                em,
                atendimento.Empresa,
                usuario
            );

            if (financeiroRegistradora == null)
            {
                throw new Exception("Este usuário não possui registradora.");
            }

            RegistradoraAberturaVO registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(
                em,
                financeiroRegistradora
            );

            if (registradoraAbertura == null)
            {
                throw new Exception("Não há nenhuma registradora aberta para este usuário.");
            }

            // The change register comes from the change window's field and may be null when change
            // was never asked. registradoraAberturaTroco then stays null. Only the Dinheiro,
            // Credito and Vale branches pass it on.
            FinanceiroRegistradoraVO financeiroRegistradoraTroco = new FinanceiroRegistradoraVO();

            financeiroRegistradoraTroco = TxtRegistradoraTroco.GetEntity<FinanceiroRegistradoraVO>(
                    () => financeiroRegistradoraTroco.Id,
                    () => financeiroRegistradoraTroco.Empresa.Id
                );

            RegistradoraAberturaVO registradoraAberturaTroco = null;

            if (financeiroRegistradoraTroco != null)
            {
                registradoraAberturaTroco = RegistradoraBusiness.GetRegistradoraAbertura(
                    em,
                    financeiroRegistradoraTroco
                );
            }

            AtendimentoVO atendimentoVO = new AtendimentoVO();

            // Reloads the order inside em with exactly these fields. Every field read later in
            // this method (seller flags, Estado, Tipo, IdAtendimentoReabertoOrigem, client data)
            // must be listed here, or it will not be loaded.
            atendimento = EntityUtils.FillEntity(
                atendimento,
                em,

                () => atendimentoVO.Id,
                () => atendimentoVO.Operacao.Id,
                () => atendimentoVO.Operacao.Empresa.Id,
                () => atendimentoVO.Empresa.Id,
                () => atendimentoVO.Vendedor.Id,
                () => atendimentoVO.Vendedor.IsBloqueado,
                () => atendimentoVO.Vendedor.PessoaFisica.Pessoa.Id,
                () => atendimentoVO.Vendedor.PessoaFisica.Pessoa.NomeRazao,
                () => atendimentoVO.Vendedor.PessoaFisica.Pessoa.Inativo,
                () => atendimentoVO.Comprador,
                () => atendimentoVO.Observacoes,
                () => atendimentoVO.Fone,
                () => atendimentoVO.Estado,
                () => atendimentoVO.Tipo,
                () => atendimentoVO.IdAtendimentoReabertoOrigem,
                () => atendimentoVO.ValorTotalBruto,
                () => atendimentoVO.ValorTotalLiquido,
                () => atendimentoVO.DescontoProdutoValor,
                () => atendimentoVO.AcrescimoProdutoValor,
                () => atendimentoVO.DescontoValor,
                () => atendimentoVO.DescontoProdutoPercentual,
                () => atendimentoVO.AcrescimoProdutoPercentual,
                () => atendimentoVO.IsRetirarItem,
                () => atendimentoVO.Entregador.Id,
                () => atendimentoVO.Entregador.PessoaFisica.Pessoa.NomeRazao,
                () => atendimentoVO.Veiculo,

                () => atendimentoVO.Cliente.Id,
                () => atendimentoVO.Cliente.Conceito.Id,
                () => atendimentoVO.Cliente.Conceito.Descricao,
                () => atendimentoVO.Cliente.DiaVencimento,
                () => atendimentoVO.Cliente.DiasTolerancia,
                () => atendimentoVO.Cliente.Inativo,
                () => atendimentoVO.Cliente.Observacao,

                () => atendimentoVO.Cliente.Pessoa.Id,
                () => atendimentoVO.Cliente.Pessoa.ApelidoFantasia,
                () => atendimentoVO.Cliente.Pessoa.CpfCnpj,
                () => atendimentoVO.Cliente.Pessoa.DataAlteracao,
                () => atendimentoVO.Cliente.Pessoa.DataInclusao,
                () => atendimentoVO.Cliente.Pessoa.IeProdutor,
                () => atendimentoVO.Cliente.Pessoa.NomeRazao,
                () => atendimentoVO.Cliente.Pessoa.RgIe,
                () => atendimentoVO.Cliente.Pessoa.SituacaoReceita,
                () => atendimentoVO.Cliente.Pessoa.TipoPessoa,

                () => atendimentoVO.Cliente.Regiao.Id,
                () => atendimentoVO.Cliente.Regiao.Descricao,

                () => atendimentoVO.Cliente.Rota.Id,
                () => atendimentoVO.Cliente.Rota.Descricao,

                () => atendimentoVO.Cliente.Segmento.Id,
                () => atendimentoVO.Cliente.Segmento.Descricao,

                () => atendimentoVO.Cliente.Tipo.Id,
                () => atendimentoVO.Cliente.Tipo.Descricao
            );

            // A blocked or inactive seller stops the sale before the sale is created. The message
            // shows the seller id formatted without decimals.
            if (atendimento.Vendedor.IsBloqueado)
            {
                throw new Exception(string.Format("O vendedor[{0:0}] está bloqueado.", atendimento.Vendedor.Id));
            }

            if (atendimento.Vendedor.PessoaFisica.Pessoa.Inativo)
            {
                throw new Exception(string.Format("O vendedor[{0:0}] está inativo.", atendimento.Vendedor.Id));
            }

            // Works on the Atendimento property, not on the local atendimento. It reloads the
            // property outside em, marks all unconfirmed payment lines as confirmed through
            // EntityUtils, and then validates the financial data.
            ValidaFaturamento();

            // When a pre-sale exists, it is given the fully loaded order so that GerarVenda and
            // the OS see the same instance.
            if (LoadPreVenda())
            {
                PreVenda.Atendimento = atendimento;
            }

            // The sale is created or reused, concluded and linked to the open register before any
            // financial record, because every financial branch below reads venda and
            // venda.Operacao.
            VendaVO venda = GerarVenda(em, usuario, atendimento, PreVenda, registradoraAbertura);

			// Orders of type OrdemServico additionally get an OS record with its own operation.
			if(atendimento.Tipo.Equals(AtendimentoTipoEnum.OrdemServico))
			{
				ordemServico = GerarOrdemServico(em, usuario, atendimento, PreVenda, registradoraAbertura);
			}

            EmpresaVO empresa = atendimento.Empresa;

            // Load distribution is adjusted only when the company has the Distribuidora module and
            // the order was reopened from another order.
            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Distribuidora")
                && atendimento.IdAtendimentoReabertoOrigem.HasValue
            )
            {
                DistribuidoraBusiness.AjustarDistribuicaoCarga(em, venda, usuario);
            }

            AtendimentoFaturamentoVO atendimentoFaturamentoVO = new AtendimentoFaturamentoVO();

            // Only lines with IsGerado false are read. Each processed line is set to generated
            // inside the same transaction, so a rollback also undoes that mark.
            IList<AtendimentoFaturamentoVO> atendimentoFaturamentoList = em.GetAllList(
                atendimentoFaturamentoVO,

                ExpressionList.New(() => atendimentoFaturamentoVO.Id,
                () => atendimentoFaturamentoVO.Atendimento.Id,
                () => atendimentoFaturamentoVO.Atendimento.Empresa.Id,
                () => atendimentoFaturamentoVO.Atendimento.Operacao.Id,
                () => atendimentoFaturamentoVO.Atendimento.Operacao.Empresa.Id,
                () => atendimentoFaturamentoVO.Banco.Id,
                () => atendimentoFaturamentoVO.Agencia,
                () => atendimentoFaturamentoVO.CpfCnpjEmitente,
                () => atendimentoFaturamentoVO.Emitente,
                () => atendimentoFaturamentoVO.Fone,
                () => atendimentoFaturamentoVO.FormaPagamento.Id,
                () => atendimentoFaturamentoVO.FormaPagamento.Carencia,
                () => atendimentoFaturamentoVO.FormaPagamento.Compra,
                () => atendimentoFaturamentoVO.FormaPagamento.Venda,
                () => atendimentoFaturamentoVO.FormaPagamento.IsCentralCredito,
                () => atendimentoFaturamentoVO.FormaPagamento.Mensal,
                () => atendimentoFaturamentoVO.FormaPagamento.UsaMaxParcelas,
                () => atendimentoFaturamentoVO.FormaPagamento.ValorMinimoParcela,
                () => atendimentoFaturamentoVO.FormaPagamento.CentroCusto.Id,
                () => atendimentoFaturamentoVO.FormaPagamento.MeioPagamento.Id,
                () => atendimentoFaturamentoVO.IsConfirmado,
                () => atendimentoFaturamentoVO.IsCredito,
                () => atendimentoFaturamentoVO.IsTEF,
                () => atendimentoFaturamentoVO.NumeroAutorizacao,
                () => atendimentoFaturamentoVO.NumeroConta,
                () => atendimentoFaturamentoVO.NumeroDoc,
                () => atendimentoFaturamentoVO.QtdParcelas,
                () => atendimentoFaturamentoVO.RedeCartao.Id,
                () => atendimentoFaturamentoVO.RedeCartao.TaxaCredito,
                () => atendimentoFaturamentoVO.RedeCartao.TaxaDesconto,
                () => atendimentoFaturamentoVO.BandeiraCartao.Id,
                () => atendimentoFaturamentoVO.Tipo,
                () => atendimentoFaturamentoVO.ValorFatura,
                () => atendimentoFaturamentoVO.ValorPago,
                () => atendimentoFaturamentoVO.ValeControle,
                () => atendimentoFaturamentoVO.IsTroco,
                () => atendimentoFaturamentoVO.Cedente.Id,
                () => atendimentoFaturamentoVO.ContaBancaria.Id),

                DetachedCriteria.New(
                    () => atendimentoFaturamentoVO.Atendimento.Id == atendimento.Id,
                    () => atendimentoFaturamentoVO.Atendimento.Empresa.Id == atendimento.Empresa.Id,
                    () => atendimentoFaturamentoVO.IsGerado == false
                )
            );

			ClienteVW cliente = new ClienteVW();

			// Client data for the financial records is reread by the sale's client id. The
			// Dinheiro branch is the only one that does not pass it.
			cliente = EntityUtils.GetEntityByCriteria(
				em,
				cliente,

				ExpressionList.New(() => cliente.Id,
				() => cliente.Conceito.Id,
				() => cliente.Conceito.Descricao,
				() => cliente.DiaVencimento,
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

				() => cliente.Regiao.Id,
				() => cliente.Regiao.Descricao,

				() => cliente.Rota.Id,
				() => cliente.Rota.Descricao,

				() => cliente.Segmento.Id,
				() => cliente.Segmento.Descricao,

				() => cliente.Tipo.Id,
				() => cliente.Tipo.Descricao),

				DetachedCriteria.New(
					() => cliente.Id == venda.Atendimento.Cliente.Id
				)
			);

			// The company is reread with name, tax ids and person type. These fields are what the
			// args below carry, and the register check uses its Id.
			empresa = EntityUtils.GetEntityByCriteria(
				em,
				empresa,
				ExpressionList.New(() =>empresa.Id,
                () => empresa.PessoaJuridica.Pessoa.NomeRazao,
                () => empresa.PessoaJuridica.Pessoa.ApelidoFantasia,
                () => empresa.PessoaJuridica.Pessoa.RgIe,
                () => empresa.PessoaJuridica.Pessoa.CpfCnpj,
                () => empresa.PessoaJuridica.Pessoa.IndicadorIe,
                () => empresa.PessoaJuridica.Pessoa.TipoPessoa),

                DetachedCriteria.New(
                    () => empresa.Id == venda.Atendimento.Empresa.Id
                )
			);

            // Stops sales into another company's register. For example, a company 3 order with
            // register 8 of company 5 throws, and the message shows register 8 and company 5.
            if (empresa.Id != registradoraAbertura.Registradora.Empresa.Id)
            {
                throw new Exception(
                    string.Format(
                        "Não é possível lançar vendas em uma registradora de outra empresa.\nRegistradora: {0:0}\nEmpresa da Registradora: {1:0}",
                        registradoraAbertura.Registradora.Id,
                        registradoraAbertura.Registradora.Empresa.Id
                    )
                );
            }
			
            // Each branch takes its cost center from the company preference for that payment type
            // and calls its own generator. A type matching no branch inside the else still has its
            // installments read and is still marked generated.
            foreach (AtendimentoFaturamentoVO atendimentoFaturamento in atendimentoFaturamentoList)
            {
                AtendimentoFaturamentoParcelaVO atendimentoFaturamentoParcela = new AtendimentoFaturamentoParcelaVO();

                // Cash and credit lines take the change register opening as well, so a change line
                // can be booked against the register chosen in the change window.
                if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Dinheiro)
                {
					FinanceiroCentroCustoVO centroCusto;
						
					centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaDinheiro(em, empresa);
					
                    AtendimentoFaturamentoArgs args = new AtendimentoFaturamentoArgs();
                    args.Empresa = empresa;
                    args.Usuario = usuario;
                    args.AtendimentoFaturamento = atendimentoFaturamento;
                    args.CentroCusto = centroCusto;
                    args.RegistradoraAbertura = registradoraAbertura;
                    args.RegistradoraAberturaTroco = registradoraAberturaTroco;
                    args.TipoOrigem = TipoOperacaoFinanceiraEnum.Venda;
                    args.Venda = venda;
                    args.Operacao = venda.Operacao;

                    VendaBusiness.GerarFinanceiroRegistradora(
                        em,
                        args
                    );
                }
                else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Credito)
                {
					FinanceiroCentroCustoVO centroCusto;
						
					centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaCredito(em, empresa);
					
                    AtendimentoFaturamentoArgs args = new AtendimentoFaturamentoArgs();
                    args.Empresa = empresa;
                    args.Usuario = usuario;
                    args.AtendimentoFaturamento = atendimentoFaturamento;
                    args.CentroCusto = centroCusto;
                    args.RegistradoraAbertura = registradoraAbertura;
                    args.RegistradoraAberturaTroco = registradoraAberturaTroco;
                    args.TipoOrigem = TipoOperacaoFinanceiraEnum.Venda;
                    args.Venda = venda;
                    args.Operacao = venda.Operacao;
                    args.Cliente = cliente;

                    VendaBusiness.GerarFinanceiroCredito(
                        em,
                        args
                    );
                }
                else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Vale)
                {
                    FinanceiroCentroCustoVO centroCusto;

                    centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaVale(em, empresa);

                    AtendimentoFaturamentoArgs args = new AtendimentoFaturamentoArgs();
                    args.Empresa = empresa;
                    args.Usuario = usuario;
                    args.AtendimentoFaturamento = atendimentoFaturamento;
                    args.CentroCusto = centroCusto;
                    args.RegistradoraAbertura = registradoraAbertura;
                    args.RegistradoraAberturaTroco = registradoraAberturaTroco;
                    args.TipoOrigem = TipoOperacaoFinanceiraEnum.Venda;
                    args.Venda = venda;
                    args.Operacao = venda.Operacao;
                    args.Cliente = cliente;
                    // For vale lines, the line's ValeControle is passed on. IsTroco chooses
                    // between the change-vale generator and the ordinary vale generator.
                    args.ValeControle = atendimentoFaturamento.ValeControle;

                    if (atendimentoFaturamento.IsTroco)
                    {
                        VendaBusiness.GerarFinanceiroValeTroco(
                            em,
                            args
                        );
                    }
                    else
                    {
                        VendaBusiness.GerarFinanceiroVale(
                            em,
                            args
                        );
                    }
                }
                else
                {
                    // Installments are matched on line id, order id and company id together. Only
                    // the branches from here on receive them.
                    IList<AtendimentoFaturamentoParcelaVO> atendimentoFaturamentoParcelaList = em.GetAllList(
                            atendimentoFaturamentoParcela,
                            AtendimentoBusiness.AtedimentoFaturamentoParcelaExpressionList,
                            DetachedCriteria.New(
                                () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Id == atendimentoFaturamento.Id,
                                () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Id == atendimentoFaturamento.Atendimento.Id,
                                () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Empresa.Id == atendimentoFaturamento.Atendimento.Empresa.Id
                            )
                        );

                    if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Duplicata)
                    {
						FinanceiroCentroCustoVO centroCusto;
						
						centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaDuplicata(em, empresa);
						
                        AtendimentoFaturamentoArgs args = new AtendimentoFaturamentoArgs();
                        args.Empresa = empresa;
                        args.Usuario = usuario;
                        args.AtendimentoFaturamento = atendimentoFaturamento;
                        args.CentroCusto = centroCusto;
                        args.RegistradoraAbertura = registradoraAbertura;
                        args.TipoOrigem = TipoOperacaoFinanceiraEnum.Venda;
                        args.Venda = venda;
                        args.Operacao = venda.Operacao;
                        args.Cliente = cliente;
                        args.AtendimentoFaturamentoParcelaList = atendimentoFaturamentoParcelaList;

                        VendaBusiness.GerarFinanceiroDuplicata(
                            em,
                            args
                        );
                    }
                    else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Cartao)
                    {
						FinanceiroCentroCustoVO centroCusto;
						
						centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaCartao(em, empresa);
						
                        AtendimentoFaturamentoArgs args = new AtendimentoFaturamentoArgs();
                        args.Empresa = empresa;
                        args.Usuario = usuario;
                        args.AtendimentoFaturamento = atendimentoFaturamento;
                        args.CentroCusto = centroCusto;
                        args.RegistradoraAbertura = registradoraAbertura;
                        args.TipoOrigem = TipoOperacaoFinanceiraEnum.Venda;
                        args.Venda = venda;
                        args.Operacao = venda.Operacao;
                        args.Cliente = cliente;
                        args.AtendimentoFaturamentoParcelaList = atendimentoFaturamentoParcelaList;
                        args.RedeCartao = atendimentoFaturamento.RedeCartao;
                        args.BandeiraCartao = atendimentoFaturamento.BandeiraCartao;
                        
                        VendaBusiness.GerarFinanceiroCartao(
                            em,
                            args
                        );
                    }
                    else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Cheque)
                    {
						FinanceiroCentroCustoVO centroCusto;
						
						centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaCheque(em, empresa);
						
                        AtendimentoFaturamentoArgs args = new AtendimentoFaturamentoArgs();
                        args.Empresa = empresa;
                        args.Usuario = usuario;
                        args.AtendimentoFaturamento = atendimentoFaturamento;
                        args.CentroCusto = centroCusto;
                        args.RegistradoraAbertura = registradoraAbertura;
                        args.TipoOrigem = TipoOperacaoFinanceiraEnum.Venda;
                        args.Venda = venda;
                        args.Operacao = venda.Operacao;
                        args.Cliente = cliente;
                        args.AtendimentoFaturamentoParcelaList = atendimentoFaturamentoParcelaList;

                        VendaBusiness.GerarFinanceiroCheque(
                            em,
                            args
                        );
                    }
                    else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Boleto)
                    {
						FinanceiroCentroCustoVO centroCusto;
						
						centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaBoleto(em, empresa);
                        // A boleto uses the line's own cedente or, when it has none, the company's
                        // default cedente.
                        FinanceiroCedenteVO cedente = atendimentoFaturamento.Cedente
                            ?? PreferenciaEmpresaFinanceiroBusiness.GetCedentePadrao(em, empresa, false);

                        AtendimentoFaturamentoArgs args = new AtendimentoFaturamentoArgs();
                        args.Empresa = empresa;
                        args.Usuario = usuario;
                        args.AtendimentoFaturamento = atendimentoFaturamento;
                        args.CentroCusto = centroCusto;
                        args.RegistradoraAbertura = registradoraAbertura;
                        args.TipoOrigem = TipoOperacaoFinanceiraEnum.Venda;
                        args.Venda = venda;
                        args.Operacao = venda.Operacao;
                        args.Cliente = cliente;
                        args.AtendimentoFaturamentoParcelaList = atendimentoFaturamentoParcelaList;
                        args.Cedente = cedente;

                        VendaBusiness.GerarFinanceiroBoleto(
                            em,
                            args
                        );
                    }
                    else if (atendimentoFaturamento.Tipo == FaturamentoTipoEnum.Pix)
                    {
						FinanceiroCentroCustoVO centroCusto;

						centroCusto = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaPix(em, empresa);
                        // A Pix line uses its own bank account or, when it has none, the default
                        // Pix account.
                        FinanceiroContaBancariaVO contaBancaria = atendimentoFaturamento.ContaBancaria
                            ?? ContaBancariaBusiness.GetContaBancariaPixPadrao(em);

                        AtendimentoFaturamentoArgs args = new AtendimentoFaturamentoArgs();
                        args.Empresa = empresa;
                        args.Usuario = usuario;
                        args.AtendimentoFaturamento = atendimentoFaturamento;
                        args.CentroCusto = centroCusto;
                        args.RegistradoraAbertura = registradoraAbertura;
                        args.TipoOrigem = TipoOperacaoFinanceiraEnum.Venda;
                        args.Venda = venda;
                        args.Operacao = venda.Operacao;
                        args.Cliente = cliente;
                        args.ContaBancariaPix = contaBancaria;
                        args.AtendimentoFaturamentoParcelaList = atendimentoFaturamentoParcelaList;

                        VendaBusiness.GerarFinanceiroPix(
                            em,
                            args
                        );
                    }
                }

                // Only the IsGerado column is written. A later call then skips this line even if
                // other steps of the caller fail after the commit.
                atendimentoFaturamento.IsGerado = true;
                em.Save(atendimentoFaturamento, () => atendimentoFaturamento.IsGerado);

            }

            // Runs once per order, whatever the number of payment lines.
            FichaTecnicaProducaoBusiness.GravarFichaTecnicaProducaoAtendimento(em, usuario, atendimento);

            return venda;
        }

        /// <summary>
        /// Creates or reuses the sale for an order and closes it: the sale becomes Concluida, the
        /// pre-sale is concluded as a sale and the order becomes Finalizado. Throws when the pre-sale
        /// is not pending, the order is neither open, nor paid, nor closed as the given pre-sale, or
        /// a sale already counts for this order.
        /// </summary>
        private VendaVO GerarVenda(
            IEntityManager em,
            UsuarioVO usuario,
            AtendimentoVO atendimento,
            PreVendaVO preVenda,
            RegistradoraAberturaVO registradoraAbertura = null
        )
        {
            // A pre-sale in any state other than Pendente is refused before the order state is
            // checked.
            if (preVenda != null && preVenda.Estado != PreVendaEstadoEnum.Pendente)
            {
                throw new Exception("A Pré-Venda não está pendente.");
            }

            // Allowed states are Aberto, DadosFinanceiroFinalizado, or EncerradoPreVenda when a
            // pre-sale is given. For example, an EncerradoPreVenda order reached without a
            // pre-sale is refused.
            if (atendimento.Estado != AtendimentoEstadoEnum.Aberto &&
                atendimento.Estado != AtendimentoEstadoEnum.DadosFinanceiroFinalizado &&
                !(preVenda != null && atendimento.Estado == AtendimentoEstadoEnum.EncerradoPreVenda))
            {
                throw new Exception(
                    "Atendimento não pode ser finalizado devido seu estado. Estado atual: " +
                    atendimento.Estado.Description()
                );
            }

            // Counts the sales already linked to the order and refuses when the count is above
            // zero.
            if (AtendimentoBusiness.GetCountVendas(em, atendimento) > 0)
            {
                throw new Exception("Atendimento não pode ser finalizado. Já existe uma Venda vinculada à esse atendimento");
            }

            VendaVO venda = new VendaVO();

            // Looks for a sale of this order in the same company. When one is found, that record
            // is updated instead of a new one being created.
            venda = EntityUtils.GetEntityByCriteria(
                em,
                venda,

                ExpressionList.New(() => venda.Id,
                () => venda.Empresa.Id,

                () => venda.Operacao.Id,
                () => venda.Operacao.Empresa.Id,

                () => venda.Atendimento.Id,
                () => venda.Atendimento.Empresa.Id,
                () => venda.Atendimento.Cliente.Id),

                DetachedCriteria.New(
                    () => venda.Atendimento.Id == atendimento.Id,
                    () => venda.Atendimento.Empresa.Id == atendimento.Empresa.Id
                )
            );

            // A new sale gets a new operation, which is saved first because the sale refers to it.
            if (venda == null)
            {
                venda = new VendaVO();
                venda.Empresa = atendimento.Empresa;
                venda.Operacao = OperacaoBusiness.GerarOperacao(
                    atendimento.Empresa,
                    usuario,
                    true
                );
                venda.Operacao.Descricao = "Venda";

                em.Save(venda.Operacao);
                venda.Atendimento = atendimento;
            }

            // DataHora, Data and Hora are each taken from the clock at this point.
            venda.Estado = VendaEstadoEnum.Concluida;
            venda.DataHora = DateTime.Now;
            venda.Data = DateTime.Now.Date;
            venda.Hora = DateTime.Now.TimeOfDay;
            venda.PreVendaOrigem = preVenda;
            venda.RegistradoraAbertura = registradoraAbertura;
            em.Save(venda);

            if (preVenda != null)
            {
                // The consumed pre-sale is marked concluded as a sale, which also stops it from
                // passing the pending check of a later call.
                preVenda.Estado = PreVendaEstadoEnum.ConcluidoVenda;
                em.Save(preVenda, () => preVenda.Estado);
            }

            // The order state is saved through the sale's order reference, writing only Estado.
            // The expense, profit and tax calculation follows, using the loaded order.
            venda.Atendimento.Estado = AtendimentoEstadoEnum.EncerradoVenda;
            em.Save(venda.Atendimento, () => venda.Atendimento.Estado);

			AtendimentoBusiness.CalcularDespesasLucroImpostos ( em , atendimento );

            return venda;
        }

        /// <summary>
        /// Server click handler used when ConfigureButton wires the own-invoice button directly,
        /// without a confirmation prompt.
        /// </summary>
        private void FinalizarNotaFiscal_Click(object sender, DirectEventArgs e)
        {
            FinalizarNotaFiscal(true);
        }

        /// <summary>
        /// Direct method for the own-invoice path. It asks for change first and otherwise opens the
        /// identification window. false returns at once, and errors are shown instead of thrown.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Gui.Controls.Operacao.Atendimento", ShowMask = true)]
        public void FinalizarNotaFiscal(bool value)
        {
            try
            {
                if (!value)
                {
                    return;
                }

                // When change is pending, NotaFiscal is recorded so that btnConfirmarTroco_Click
                // calls this method again with true.
                if (PerguntarTroco())
                {
                    HiddenMetodoPosTroco.StatelessValue = MetodosDeFinalizacaoAtendimento.NotaFiscal;
                    return;
                }
                else
                {
                    HiddenMetodoPosTroco.StatelessValue = null;
                }

                // TipoOperacao must be set before SetWindowIdentificacaoCliente, which picks the
                // model and series from it.
                TipoOperacao = BTN_NOTA_FISCAL;

                SetWindowIdentificacaoCliente();

                WindowIdentificacaoCliente.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void FinalizarNotaFiscalConsumidor_Click(object sender, DirectEventArgs e)
        {
            FinalizarNotaFiscalConsumidor(true);
        }

        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Gui.Controls.Operacao.Atendimento", ShowMask = true)]
        public void FinalizarNotaFiscalConsumidor(bool value)
        {
            try
            {
                if (!value)
                {
                    return;
                }

                if (PerguntarTroco())
                {
                    HiddenMetodoPosTroco.StatelessValue = MetodosDeFinalizacaoAtendimento.NotaFiscalConsumidor;
                    return;
                }
                else
                {
                    HiddenMetodoPosTroco.StatelessValue = null;
                }

                TipoOperacao = BTN_NOTA_FISCAL_CONSUMIDOR;

                SetWindowIdentificacaoCliente();

                WindowIdentificacaoCliente.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Validates the identification window, then issues the invoice in one transaction. A sale
        /// is created first when Venda is null. A client may be found or created, the invoice is
        /// built and saved, and it is optionally sent for authorization, e-mailed and printed.
        /// Every error is caught at the end and shown as a message.
        /// </summary>
        private void GerarNfeNfCe()
        {
            try
            {
                #region DADOS DIGITADOS

                EmpresaVW empresa = this.Page.GetEmpresaVWLogada();
				UsuarioVO usuario = this.Page.GetUsuarioLogado();

                NotaFiscalModeloVO notaFiscalModelo = new NotaFiscalModeloVO();

                // The model is read from the search field. Its Id decides which of the checks
                // below apply.
                notaFiscalModelo = TxtModelo.GetEntity<NotaFiscalModeloVO>(
                    () => notaFiscalModelo.Id
                );

                if (notaFiscalModelo == null)
                {
                    TxtModelo.Focus();

                    throw new Exception("Selecione um modelo para o documento fiscal.");
                }

                string serie = TxtSerie.Text;

                if (serie.IsEmpty())
                {
                    TxtSerie.Focus();

                    throw new Exception("Selecione uma série para o documento fiscal.");
                }
                
                // Masks are stripped before checking. For example, "12.345.678/0001-90" becomes
                // "12345678000190".
                string cpfCnpj = TxtCpfCnpj.Text.OnlyNumericChars();

                // With model "65", CPF/CNPJ, CEP, address, number, district, city and name may all
                // be empty. Any other model requires each of them.
                if (cpfCnpj.IsEmpty() && notaFiscalModelo.Id != "65")
                {
                    TxtCpfCnpj.Focus();

                    throw new Exception("CPF/CNPJ vazio.");
                }

                // With model "65", an empty CPF/CNPJ is accepted, but a typed one must still be
                // valid.
                if (!cpfCnpj.IsEmpty() && notaFiscalModelo.Id == "65")
                {
                    if(!ValidatorHelper.ValidarCnpjCpf(cpfCnpj))
                    {
                        TxtCpfCnpj.Focus();

                        throw new Exception("CPF/CNPJ inválido.");
                    }
                }

                if (!ValidatorHelper.ValidarCnpjCpf(cpfCnpj) && notaFiscalModelo.Id != "65")
                {
                    TxtCpfCnpj.Focus();

                    throw new Exception("CPF/CNPJ inválido.");
                }

                string cep = TxtCep.Text.OnlyNumericChars();

                if (cep.IsEmpty() && notaFiscalModelo.Id != "65")
                {
                    TxtCep.Focus();

                    throw new Exception("CEP vazio.");
                }

                string endereco = TxtEndereco.Text;

                if (endereco.IsEmpty() && notaFiscalModelo.Id != "65")
                {
                    TxtEndereco.Focus();

                    throw new Exception("Endereço vazio.");
                }

                string enderecoComplemento = TxtComplemento.Text;

                string enderecoNumero = TxtNumero.Text;

                if (enderecoNumero.IsEmpty() && notaFiscalModelo.Id != "65")
                {
                    TxtNumero.Focus();

                    throw new Exception("Número vazio.");
                }

                // District and city are read as entities from their search fields. Null means
                // nothing valid was chosen.
                BairroVO bairro = TxtBairro.GetEntity<BairroVO>();

                if (bairro == null && notaFiscalModelo.Id != "65")
                {
                    TxtBairro.Focus();

                    throw new Exception("Bairro inválido.");
                }

                MunicipioVO municipio = TxtMunicipio.GetEntity<MunicipioVO>();

                if (municipio == null && notaFiscalModelo.Id != "65")
                {
                    TxtMunicipio.Focus();

                    throw new Exception("Município inválido.");
                }

                string nome = TxtClienteDescricao.Text;

                if (nome.IsEmpty() && notaFiscalModelo.Id != "65")
                {
                    TxtClienteDescricao.Focus();

                    throw new Exception("Nome vazio.");
                }

                // A CFOP is required for every model.
                EfdCfopVO efdCfop = TxtCfop.GetEntity<EfdCfopVO>();

                if (efdCfop == null)
                {
                    TxtCfop.Focus();

                    throw new Exception("Cfop vazio.");
                }

                #endregion DADOS DIGITADOS

                // The sale, any new client and the invoice share this entity manager. A failure
                // before the first commit rolls all of them back.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        string message = "Nota fiscal emitida com sucesso.";

                        em.BeginTransaction();

                        #region VENDA

                        // A new sale is created here with the full sale-order flow. An existing
                        // sale is reloaded instead, and that also replaces Atendimento and
                        // PreVenda with the sale's own references.
                        if (Venda == null)
                        {
                            Venda = FinalizarFaturamentoPedidoVenda(
                                em,
                                Atendimento,
                                usuario
                            );
                        }
                        else
                        {
							LoadVenda(em);
                        }

                        bool isPedidoVenda = false;
                        bool isCupomFiscal = false;

                        // The sale must have no own invoice yet and must be Concluida or
                        // EmitidaECF. These checks run after the sale was created or loaded, so a
                        // refusal here rolls back a sale created above.
                        if (Venda.NotaFiscalPropria != null)
                        {
                            throw new Exception("Não é possível gerar Nota Fiscal de vendas que já possuem uma nota fiscal gerada.");
                        }

                        if (Venda.Estado != VendaEstadoEnum.Concluida &&
                            Venda.Estado != VendaEstadoEnum.EmitidaECF)
                        {
                            throw new Exception("É possível apenas gerar Nota Fiscal de vendas com estado Concluída ou Cupom Fiscal Emitido.");
                        }

                        if (Venda.Estado == VendaEstadoEnum.Concluida)
                        {
                            isPedidoVenda = true;
                        }

                        if (Venda.Estado == VendaEstadoEnum.EmitidaECF)
                        {
                            isCupomFiscal = true;
                        }

                        // The sale must belong to the company the user is logged into.
                        if (Venda.Empresa.Id != empresa.Id)
                        {
                            throw new Exception("Todas as vendas devem ser da mesma empresa em que foi efetuado o login.");
                        }

                        if (isPedidoVenda && isCupomFiscal)
                        {
                            throw new Exception("As vendas devem ter o estado apenas Concluídas ou apenas Cupom Fiscal Emitido.");
                        }

                        ClienteVW cliente = new ClienteVW();

                        // A client picked in the search field takes precedence. Only when none is
                        // picked and the model is not "65" is the typed CPF/CNPJ used to find or
                        // create one.
                        cliente = TxtCliente.GetEntity<ClienteVW>(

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
                                () => cliente.Endereco.Municipio.Sigla,
                                () => cliente.Fone.Fone,
                                () => cliente.Email.Email

                        );

						// Search by digits-only CPF/CNPJ. This read goes through EntityUtils, not
						// em.
						if (cliente == null && notaFiscalModelo.Id != "65")
                        {
                            cliente = new ClienteVW();

                            cliente = EntityUtils.GetEntityByCriteria(
                                cliente,

                                ExpressionList.New(() => cliente.Id,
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
                                () => cliente.Endereco.Municipio.Sigla,
                                () => cliente.Fone.Fone,
                                () => cliente.Email.Email),
                                DetachedCriteria.New(
                                    () => cliente.Pessoa.CpfCnpj == cpfCnpj
                                )
                            );

                            // When no client has this CPF/CNPJ, a person, its physical or legal
                            // part, a client and a default address are created from the typed data
                            // inside the transaction.
                            if (cliente == null)
                            {
                                #region PESSOA NOVA

                                PessoaVO pessoa = new PessoaVO();
                                pessoa.NomeRazao = nome;
                                pessoa.CpfCnpj = cpfCnpj;
                                pessoa.RgIe = "0";
                                pessoa.DataInclusao = DateTime.Now;
                                pessoa.DataAlteracao = DateTime.Now;

                                // A valid CPF creates a physical person with type "F" and default
                                // sex "M". Otherwise a valid CNPJ creates a legal person with type
                                // "J". Anything else throws. RgIe is stored as "0".
                                if (ValidatorHelper.ValidarCpf(cpfCnpj))
                                {
                                    pessoa.TipoPessoa = "F";
                                    em.Save(pessoa);

                                    PessoaFisicaVO pessoaFisica = new PessoaFisicaVO();
                                    pessoaFisica.Pessoa = pessoa;
                                    pessoaFisica.Sexo = "M";

                                    em.Save(pessoaFisica);
                                }
                                else if (ValidatorHelper.ValidarCnpjCpf(cpfCnpj))
                                {
                                    pessoa.TipoPessoa = "J";
                                    em.Save(pessoa);

                                    PessoaJuridicaVO pessoaJuridica = new PessoaJuridicaVO();
                                    pessoaJuridica.Pessoa = pessoa;

                                    em.Save(pessoaJuridica);
                                }
                                else
                                {
                                    throw new Exception("CPF/CNPJ inválido.");
                                }

                                ClienteVO clienteNovo = new ClienteVO();
                                clienteNovo.Pessoa = pessoa;

                                em.Save(clienteNovo);

                                PessoaEnderecoVO pessoaEndereco = new PessoaEnderecoVO();
                                pessoaEndereco.Pessoa = pessoa;
                                pessoaEndereco.Cep = cep;
                                pessoaEndereco.Descricao = endereco;
                                pessoaEndereco.Complemento = enderecoComplemento;
                                pessoaEndereco.Numero = enderecoNumero;
                                pessoaEndereco.Bairro = bairro;
                                pessoaEndereco.Municipio = municipio;
                                pessoaEndereco.Padrao = true;

                                em.Save(pessoaEndereco);

                                cliente = new ClienteVW();

                                // The new client is reread through em by its new id, so the
                                // invoice receives the same view shape as a searched client.
                                cliente = EntityUtils.GetEntityByCriteria(
                                    em,
                                    cliente,

                                    ExpressionList.New(() => cliente.Id,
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
                                    () => cliente.Endereco.Municipio.Sigla,
                                    () => cliente.Fone.Fone,
                                    () => cliente.Email.Email),
                                    DetachedCriteria.New(
                                        () => cliente.Id == clienteNovo.Id
                                    )
                                );

                                em.FlushTransaction();

                                #endregion
                            }
                            else
                            {
                                // When a registered client is used, its stored name replaces the
                                // typed name on the invoice.
                                nome = cliente.Pessoa.NomeRazao;
                            }
                        }
                        else if (cliente != null)
                        {
                            nome = cliente.Pessoa.NomeRazao;
                        }

                        // A sale with a fiscal coupon (EmitidaECF) can only receive model "55".
                        if (Venda.Estado == VendaEstadoEnum.EmitidaECF &&
                            notaFiscalModelo.Id != "55")
                        {
                            throw new Exception("Não é possível gerar um documento fiscal com modelo diferente de 55 a partir de uma venda ECF.");
                        }

                        ClienteVW clienteVW = new ClienteVW();

                        // The company's general consumer client, loaded with person id and name.
                        // It serves as the recipient when model "65" has no client, and as the
                        // exemption in the CPF/CNPJ match below.
                        ClienteVW clienteEmpresa = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(
                            em,
                            empresa,
                            ExpressionList.New(() => clienteVW.Pessoa.Id,
                            () => clienteVW.Pessoa.NomeRazao)
                        );

                        #endregion VENDA

                        #region NOTA FISCAL PROPRIA

                        #region NOTA FISCAL

                        // The invoice is built from the sale with the chosen client, model, series
                        // and CFOP. The recipient fields are then overwritten below with the typed
                        // data.
                        NotaFiscalPropriaVO notafiscalConsumidor = VendaBusiness.GerarNotaFiscalPropria(
                            em,
                            usuario,
                            Venda,
                            cliente,
                            notaFiscalModelo,
                            serie,
                            efdCfop
                        );

                        // Except for the general consumer, the chosen client's stored CPF/CNPJ
                        // must equal the typed one. For example, a client stored as "11111111111"
                        // with "22222222222" typed throws.
                        if (cliente != null)
                        {
                            if (cliente.Id != clienteEmpresa.Id && cliente.Pessoa.CpfCnpj != cpfCnpj)
                            {
                                throw new Exception("O CPF/CNPJ do cliente selecionado é diferente do CPF/CNPJ digitado na identificação.");
                            }

                            // Recipient address fields come from the window, not from the client
                            // record. Phone and e-mail are the only fields copied from the client.
                            notafiscalConsumidor.DestinatarioPessoa = cliente.Pessoa;
                            notafiscalConsumidor.DestinatarioApelidoFantasia = cliente.Pessoa.ApelidoFantasia;
                            notafiscalConsumidor.DestinatarioNomeRazao = nome;
                            notafiscalConsumidor.DestinatarioCpfCnpj = cpfCnpj;

                            if (bairro != null)
                            {
                                notafiscalConsumidor.DestinatarioBairro = bairro.Nome;
                            }

                            notafiscalConsumidor.DestinatarioCep = cep;
                            notafiscalConsumidor.DestinatarioEndereco = endereco;
                            notafiscalConsumidor.DestinatarioNumero = enderecoNumero;
                            notafiscalConsumidor.DestinatarioComplemento = enderecoComplemento;

                            if (municipio != null)
                            {
                                notafiscalConsumidor.DestinatarioMunicipioId = municipio.Id;
                                notafiscalConsumidor.DestinatarioMunicipio = municipio.Nome;
                                notafiscalConsumidor.DestinatarioUF = municipio.Sigla;
                            }

                            if (cliente.Fone != null)
                            {   
                                notafiscalConsumidor.DestinatarioTelefone = cliente.Fone.Fone;
                            }

                            if (cliente.Email != null)
                            {
                                notafiscalConsumidor.DestinatarioEmail = cliente.Email.Email;
                            }
                        }
                        else
                        {
                            // Without a client, only model "65" fills the recipient, using the
                            // general consumer's person with the typed name, document and address.
                            if (notaFiscalModelo.Id == "65")
                            {
                                notafiscalConsumidor.DestinatarioPessoa = clienteEmpresa.Pessoa;
                                notafiscalConsumidor.DestinatarioNomeRazao = nome;
                                notafiscalConsumidor.DestinatarioCpfCnpj = cpfCnpj;

                                if (bairro != null)
                                {
                                    notafiscalConsumidor.DestinatarioBairro = bairro.Nome;
                                }

                                notafiscalConsumidor.DestinatarioCep = cep;
                                notafiscalConsumidor.DestinatarioEndereco = endereco;
                                notafiscalConsumidor.DestinatarioNumero = enderecoNumero;
                                notafiscalConsumidor.DestinatarioComplemento = enderecoComplemento;

                                if (municipio != null)
                                {
                                    notafiscalConsumidor.DestinatarioMunicipioId = municipio.Id;
                                    notafiscalConsumidor.DestinatarioMunicipio = municipio.Nome;
                                    notafiscalConsumidor.DestinatarioUF = municipio.Sigla;
                                }
                            }
                        }

                        // Typed observations are appended after any the invoice already has,
                        // separated by "|". For example, "A" plus "B" gives "A|B".
                        string observacao = TxtObservacao.Text.Trim();

                        if (observacao.Length > 0)
                        {
                            if (notafiscalConsumidor.Observacao.Length > 0)
                            {
                                notafiscalConsumidor.Observacao = notafiscalConsumidor.Observacao + string.Format("|{0}", observacao);
                            }
                            else
                            {
                                notafiscalConsumidor.Observacao = observacao;
                            }
                        }

                        // The invoice is saved and flushed before sending, so it has its database
                        // identity when it is signed and sent.
                        em.Save(notafiscalConsumidor);

                        em.FlushTransaction();

                        // Model "65" is always sent right away. Other models are sent only when
                        // the company preference below allows it.
                        if (notaFiscalModelo.Id == "65")
                        {
                            string pathServer = Server.MapPath("~");

                            // A sending error is only shown. The flow continues, and the missing
                            // protocol number then leads to the not-sent branch.
                            try
                            {
                                NotaFiscalPropriaBusiness.GerarAssinarEnviar(em, pathServer, notafiscalConsumidor);
                            }
                            catch (Exception ex)
                            {
                                ControlUtils.ShowApplicationError(ex.Message);
                            }

                            em.FlushTransaction();

                            // A protocol number means the invoice was authorized. The client and
                            // accountant e-mails and the client message are sent before the
                            // commit, and the DANFCE is printed after it.
                            if (!StringUtils.IsEmpty(notafiscalConsumidor.NumeroProtocolo))
                            {
                                EmailResult resultEmailCliente = NotaFiscalPropriaBusiness.EnviarNFeEmail(em, usuario, pathServer, notafiscalConsumidor, true);
								
                                EmailResult result = NotaFiscalPropriaBusiness.EnviarNFeEmailContador(em, usuario, pathServer, notafiscalConsumidor);

								empresa = EntityUtils.GetEntityByCriteria(
									em,
									empresa,
									ExpressionList.New(() => empresa.PessoaJuridica.Pessoa),
									DetachedCriteria.New(
										() => empresa.Id == empresa.Id
									)
								);

								VendaBusiness.SendMensagemNotaFiscalConsumidor(em, empresa, cliente, notafiscalConsumidor);

                                em.CommitTransaction();

                                message = "Nota fiscal autorizada com sucesso.";

                                if (resultEmailCliente != null)
                                {
                                    message += string.Format("\n{0}", resultEmailCliente.Message);
                                }

                                if (result != null)
                                {
                                    message += string.Format("\n{0}", result.Message);
                                }

                                Imprimir("DANFCE", NotaFiscalPropriaBusiness.GetRelatorioDanfeNFCe(), Venda);
                            }
                            else
                            {
                                // Even when the invoice was not authorized, the sale and invoice
                                // are committed. The user is sent to the invoice page to retry.
                                em.CommitTransaction();

                                message = string.Format("Nota fiscal não enviada, tente novamente através do menu de notas fiscais próprias.\nMotivo: {0}", notafiscalConsumidor.Motivo);

                                AbrirNotaFiscal(Venda);
                            }
                        }
                        else
                        {
							// For models other than "65", a withdrawal order needs a registered
							// client other than the general consumer. The invoice is adapted for
							// withdrawal, and the withdrawal is generated in the same transaction.
							if (Atendimento.IsRetirarItem)
							{
								if (cliente.Id == clienteEmpresa.Id)
								{
									throw new Exception("Não é possível finalizar como À Retirar sem um cliente registrado.");
								}

								RetirarItemBusiness.AdaptarNotaFiscalFaturamento(em, notafiscalConsumidor);
								
								RetirarItemBusiness.GerarRetirada(em, Venda, usuario);
							}
						
                            // The company preference decides whether other models are sent at
                            // once. When it is off, the invoice is only saved and committed, and
                            // its page is opened.
                            if (PreferenciaEmpresaEFDBusiness.IsNfeAutorizarAutomaticamenteNaVenda(em, empresa))
                            {
                                string pathServer = Server.MapPath("~");

                                try
                                {
                                    NotaFiscalPropriaBusiness.GerarAssinarEnviar(em, pathServer, notafiscalConsumidor);
                                }
                                catch (Exception ex)
                                {
                                    ControlUtils.ShowApplicationError(ex.Message);
                                }

                                em.FlushTransaction();

                                if (!StringUtils.IsEmpty(notafiscalConsumidor.NumeroProtocolo))
                                {
                                    EmailResult resultEmailCliente = NotaFiscalPropriaBusiness.EnviarNFeEmail(em, usuario, pathServer, notafiscalConsumidor, true);
                                    EmailResult result = NotaFiscalPropriaBusiness.EnviarNFeEmailContador(em, usuario, pathServer, notafiscalConsumidor);

                                    em.CommitTransaction();

                                    message = "Nota fiscal autorizada com sucesso.";

                                    if (resultEmailCliente != null)
                                    {
                                        message += string.Format("\n{0}", resultEmailCliente.Message);
                                    }

                                    if (result != null)
                                    {
                                        message += string.Format("\n{0}", result.Message);
                                    }

                                    Imprimir("DANFE", NotaFiscalPropriaBusiness.GetRelatorioDANFE(), Venda);
                                }
                                else
                                {
                                    em.CommitTransaction();

                                    message = string.Format("Nota fiscal não enviada, tente novamente através do menu de notas fiscais próprias.\nMotivo: {0}", notafiscalConsumidor.Motivo);

                                    AbrirNotaFiscal(Venda);
                                }
                            }
                            else
                            {
                                em.Save(notafiscalConsumidor);

                                em.CommitTransaction();

                                AbrirNotaFiscal(Venda);
                            }
                        }

                        // The window is hidden and the result message shown only after a commit.
                        // When anything throws, the window stays open with the typed data.
                        WindowIdentificacaoCliente.Hide();

                        ControlUtils.ShowMessageBox(message);

                        #endregion NOTA FISCAL

                        #endregion NOTA FISCAL PROPRIA

                        if (FinalizarOperacao != null)
                        {
                            FinalizarOperacao();
                        }
                    }
                    catch
                    {
                        // Rolls back and rethrows to the outer catch, which shows the message.
                        em.RollbackTransaction();

                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Builds the maximized, modal and hidden identification window. It holds model, series,
        /// CFOP, client, address and observation fields, plus the hidden fields that carry state
        /// between requests. It runs in OnInit on every request.
        /// </summary>
        private void SetIdentificacaoCliente()
        {
            Veltatec.NFe.Model.Enums.TipoAmbiente tipoAmbiente = (Veltatec.NFe.Model.Enums.TipoAmbiente)PreferenciaEmpresaEFDBusiness.GetAmbienteNFe(this.Page.GetEmpresaLogada());

            string color = "blue";

            // The title turns red for the Homologacao NF-e environment and is blue otherwise, so
            // the user can see which environment invoices go to.
            if (tipoAmbiente == Veltatec.NFe.Model.Enums.TipoAmbiente.Homologacao)
            {
                color = "red";
            }

            WindowIdentificacaoCliente = new PWindow();
            WindowIdentificacaoCliente.ID = "windowIdentificacaoCliente";
            WindowIdentificacaoCliente.Padding = 0;
            WindowIdentificacaoCliente.Title = "<div style='color: " + color + "'>Ambiente de " + tipoAmbiente.Description() + "</div>";
            WindowIdentificacaoCliente.Header = false;
            WindowIdentificacaoCliente.Border = true;
            WindowIdentificacaoCliente.Modal = true;
            WindowIdentificacaoCliente.Hidden = true;
            WindowIdentificacaoCliente.Maximized = true;
            WindowIdentificacaoCliente.Disabled = false;
            WindowIdentificacaoCliente.Width = 520;
            WindowIdentificacaoCliente.Height = 500;

            Ext.Net.Toolbar toolbarClientIdentificacao = new Ext.Net.Toolbar();
            toolbarClientIdentificacao.ID = "windowToolbarClienteIdentificacao";

            WindowIdentificacaoCliente.TopBar.Add(toolbarClientIdentificacao);

            BtnConfirmarClienteIdentificacao = new PButton();
            BtnConfirmarClienteIdentificacao.ID = "btnConfirmarClienteIdentificacao";
            BtnConfirmarClienteIdentificacao.Width = 70;
            BtnConfirmarClienteIdentificacao.Text = " Confirmar";
            BtnConfirmarClienteIdentificacao.IconCls = "css-class-btnConfirmar";
            // Confirm runs btnConfirmarIdentificacaoCliente_Click, which maps the button to a
            // finalization type and calls GerarNfeNfCe. Cancel hides the window and clears its
            // fields.
            BtnConfirmarClienteIdentificacao.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnConfirmarIdentificacaoCliente_Click);

            BtnCancelarClienteIdentificacao = new PButton();
            BtnCancelarClienteIdentificacao.ID = "btnCancelarClienteIdentificacao";
            BtnCancelarClienteIdentificacao.Width = 70;
            BtnCancelarClienteIdentificacao.Text = "Cancelar";
            BtnCancelarClienteIdentificacao.IconCls = "css-class-btnCancelar";
            BtnCancelarClienteIdentificacao.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnCancelarIdentificacaoCliente_Click);

            toolbarClientIdentificacao.Items.Add(BtnConfirmarClienteIdentificacao);
            toolbarClientIdentificacao.Items.Add(BtnCancelarClienteIdentificacao);

            PPanel panelIdentificacaoCliente = new PPanel();
            panelIdentificacaoCliente.ID = "panelIdentificacaoCliente";
            panelIdentificacaoCliente.Border = false;
            panelIdentificacaoCliente.Title = "";
            panelIdentificacaoCliente.Layout = "FormLayout";
            panelIdentificacaoCliente.Padding = 5;

            Parameter parameterIdentificacaoCliente = new Parameter();
            parameterIdentificacaoCliente.Name = "LabelStyle";
            parameterIdentificacaoCliente.Value = "text-align: right;";
            parameterIdentificacaoCliente.Mode = ParameterMode.Value;
            panelIdentificacaoCliente.Defaults.Add(parameterIdentificacaoCliente);

            WindowIdentificacaoCliente.ContentControls.Add(panelIdentificacaoCliente);

            CompositeField cpfModelo = new CompositeField();
            cpfModelo.ID = "cpfModelo";
            cpfModelo.FieldLabel = "Modelo";

            cpfModelo.LabelSeparator = ":"; cpfModelo.Width = 370;

            PTextBox txtModeloDescricao = new PTextBox();
            txtModeloDescricao.ID = "txtModeloDescricao";
            txtModeloDescricao.Width = 265;
            txtModeloDescricao.ControleDeDado = DataControl.Somente_Leitura;

            // Model search field whose description is shown in the read-only box beside it.
            // GerarNfeNfCe reads the model Id from it.
            TxtModelo = new PEntitySearchField();

            TxtModelo.ID = "txtModelo";
            TxtModelo.Width = 100;

            TxtModelo.TriggerIcon = TriggerIcon.Search;
            TxtModelo.TipoDeDado = DataType.Texto;
            TxtModelo.ControleDeDado = DataControl.Editavel;

            NotaFiscalModeloVO modelo = new NotaFiscalModeloVO();

            TxtModelo.SetDataColumn(() => modelo);
            TxtModelo.DefaultTextControl = txtModeloDescricao;

            TxtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
            TxtModelo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            TxtModelo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            cpfModelo.Items.Add(TxtModelo);
            cpfModelo.Items.Add(txtModeloDescricao);

            panelIdentificacaoCliente.ContentControls.Add(cpfModelo);

            // The series is filled by SetWindowIdentificacaoCliente from the company preference
            // for the chosen model.
            TxtSerie = new PTextBox();
            TxtSerie.ID = "txtSerie";
            TxtSerie.FieldLabel = "Série";
            TxtSerie.Width = 100;
            TxtSerie.ControleDeDado = DataControl.Editavel;
            TxtSerie.TipoDeDado = DataType.Serie;
            panelIdentificacaoCliente.ContentControls.Add(TxtSerie);

            CompositeField cpfCFOP = new CompositeField();
            cpfCFOP.ID = "cpfCFOP";
            cpfCFOP.FieldLabel = "CFOP";

            PTextBox txtCfopDescricao = new PTextBox();
            txtCfopDescricao.ID = "txtCfopDescricao";
            txtCfopDescricao.Width = 265;
            txtCfopDescricao.ControleDeDado = DataControl.Somente_Leitura;

            // CFOP search field. It is preselected from the tax rules and can be swapped by
            // ChanceMunicipio when the city changes state.
            TxtCfop = new PEntitySearchField();

            TxtCfop.ID = "txtCfop";
            TxtCfop.Width = 100;

            TxtCfop.TriggerIcon = TriggerIcon.Search;
            TxtCfop.TipoDeDado = DataType.Inteiro;
            TxtCfop.ControleDeDado = DataControl.Editavel;

            EfdCfopVO cfop = new EfdCfopVO();

            TxtCfop.SetDataColumn(() => cfop);
            TxtCfop.DefaultTextControl = txtCfopDescricao;

            TxtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            TxtCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            TxtCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            cpfCFOP.Items.Add(TxtCfop);
            cpfCFOP.Items.Add(txtCfopDescricao);

            panelIdentificacaoCliente.ContentControls.Add(cpfCFOP);

            CompositeField cpfCliente = new CompositeField();
            cpfCliente.ID = "cpfCliente";
            cpfCliente.FieldLabel = "Cliente";

            // The client description box can be edited. GerarNfeNfCe reads it as the name for new
            // persons and for recipients without a client.
            TxtClienteDescricao = new PTextBox();
            TxtClienteDescricao.ID = "txtClienteDescricao";
            TxtClienteDescricao.Width = 265;

            TxtClienteDescricao.ControleDeDado = DataControl.Editavel;

            BtnClienteFillForm = new PFormButton();
            BtnClienteFillForm.ID = "btnClienteFillForm";
            BtnClienteFillForm.Text = "";
            BtnClienteFillForm.Hidden = true;

            ClienteVW cliente = new ClienteVW();

            TxtCliente = new PEntitySearchField();

            TxtCliente.ID = "txtCliente";
            TxtCliente.Width = 100;

            TxtCliente.TriggerIcon = TriggerIcon.Search;
            TxtCliente.TipoDeDado = DataType.Inteiro;
            TxtCliente.ControleDeDado = DataControl.Editavel;

            TxtCliente.FieldLabel = "Bairro";

            TxtCliente.SetDataColumn(() => cliente);
            TxtCliente.DefaultTextControl = TxtClienteDescricao;

            TxtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
            TxtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            TxtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Both a completed search and a click on the hidden after-search button end in
            // FillCliente, which loads the client's document and address into the window.
            TxtCliente.SearchComplete += txtCliente_SearchComplete;
            TxtCliente.BtnAfterSearch = BtnClienteFillForm;

            BtnClienteFillForm.DirectClick += btnFillCliente_Click;

            TxtCliente.IsConsultaMaximized = true;

            cpfCliente.Items.Add(TxtCliente);
            cpfCliente.Items.Add(TxtClienteDescricao);
            cpfCliente.Items.Add(BtnClienteFillForm);

            panelIdentificacaoCliente.ContentControls.Add(cpfCliente);

            // Trigger field whose icon looks up a client by the typed CPF/CNPJ in
            // txtCpfCnpj_TriggerClick. MaxLength 18 fits a masked CNPJ.
            TxtCpfCnpj = new PTriggerField();
            TxtCpfCnpj.ID = "txtCpfCnpj";
            TxtCpfCnpj.TipoDeDado = DataType.CpfCnpj;
            TxtCpfCnpj.ControleDeDado = DataControl.Editavel;
            TxtCpfCnpj.Width = 150;
            TxtCpfCnpj.FieldLabel = "CPF/CNPJ";
            TxtCpfCnpj.MaxLength = 18;
            TxtCpfCnpj.Triggers.Add(new FieldTrigger { IconCls = "css-class-icon-web" });
            TxtCpfCnpj.IgnoreBlurEvent = true;

            TxtCpfCnpj.SetDataColumn(() => cliente.Pessoa.CpfCnpj);

            TxtCpfCnpj.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(txtCpfCnpj_TriggerClick);

            panelIdentificacaoCliente.ContentControls.Add(TxtCpfCnpj);

            PessoaEnderecoVO entity = new PessoaEnderecoVO();

            // Its trigger icon fills the address, district and city from the CEP lookup in
            // btnCEP_Click.
            TxtCep = new PTriggerField();
            TxtCep.ID = "txtCep";
            TxtCep.TipoDeDado = DataType.CEP;
            TxtCep.ControleDeDado = DataControl.Editavel;
            TxtCep.Width = 100;
            TxtCep.FieldLabel = "CEP";
            TxtCep.Triggers.Add(new FieldTrigger { IconCls = "css-class-icon-web" });

            TxtCep.SetDataColumn(() => entity.Cep);

            TxtCep.DirectEvents.TriggerClick.Event += btnCEP_Click;

            panelIdentificacaoCliente.ContentControls.Add(TxtCep);

            TxtEndereco = new PTextBox();
            TxtEndereco.ID = "txtEndereco";
            TxtEndereco.Width = 370;
            TxtEndereco.TipoDeDado = DataType.Texto;
            TxtEndereco.ControleDeDado = DataControl.Editavel;
            TxtEndereco.FieldLabel = "Endereço";
            panelIdentificacaoCliente.ContentControls.Add(TxtEndereco);

            TxtNumero = new PTextBox();
            TxtNumero.ID = "txtNumero";
            TxtNumero.Width = 100;
            TxtNumero.TipoDeDado = DataType.Texto;
            TxtNumero.ControleDeDado = DataControl.Editavel;
            TxtNumero.FieldLabel = "Número";
            panelIdentificacaoCliente.ContentControls.Add(TxtNumero);

            TxtComplemento = new PTextBox();
            TxtComplemento.ID = "txtComplemento";
            TxtComplemento.Width = 370;
            TxtComplemento.TipoDeDado = DataType.Texto;
            TxtComplemento.ControleDeDado = DataControl.Editavel;
            TxtComplemento.FieldLabel = "Complemento";
            panelIdentificacaoCliente.ContentControls.Add(TxtComplemento);

            CompositeField cpfBairro = new CompositeField();
            cpfBairro.ID = "cpfBairro";
            cpfBairro.FieldLabel = "Bairro";
            cpfBairro.CombineErrors = false;

            PTextBox txtBairroDescricao = new PTextBox();
            txtBairroDescricao.ID = "txtBairroDescricao";
            txtBairroDescricao.Width = 265;
            txtBairroDescricao.ControleDeDado = DataControl.Somente_Leitura;

            BairroVO bairro = new BairroVO();

            TxtBairro = new PEntitySearchField();

            TxtBairro.ID = "txtBairro";
            TxtBairro.Width = 100;

            TxtBairro.TriggerIcon = TriggerIcon.Search;
            TxtBairro.TipoDeDado = DataType.Inteiro;
            TxtBairro.ControleDeDado = DataControl.Editavel;

            TxtBairro.FieldLabel = "Bairro";

            TxtBairro.SetDataColumn(() => bairro);
            TxtBairro.DefaultTextControl = txtBairroDescricao;

            TxtBairro.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Bairro.aspx";
            TxtBairro.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            TxtBairro.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            cpfBairro.Items.Add(TxtBairro);
            cpfBairro.Items.Add(txtBairroDescricao);

            panelIdentificacaoCliente.ContentControls.Add(cpfBairro);

            CompositeField cpfMunicipio = new CompositeField();
            cpfMunicipio.ID = "cpfMunicipio";
            cpfMunicipio.FieldLabel = "Município";
            cpfMunicipio.CombineErrors = false;

            PTextBox txtMunicipio = new PTextBox();
            txtMunicipio.ID = "txtMunicipioNome";
            txtMunicipio.Width = 265;
            txtMunicipio.ControleDeDado = DataControl.Somente_Leitura;

            BtnMunicipioFillForm = new PFormButton();
            BtnMunicipioFillForm.ID = "btnMunicipioFillForm";
            BtnMunicipioFillForm.Text = "";
            BtnMunicipioFillForm.Hidden = true;

            MunicipioVO municipio = new MunicipioVO();

            TxtMunicipio = new PEntitySearchField();

            TxtMunicipio.ID = "txtMunicipio";
            TxtMunicipio.Width = 100;

            TxtMunicipio.TriggerIcon = TriggerIcon.Search;
            TxtMunicipio.TipoDeDado = DataType.Inteiro;
            TxtMunicipio.ControleDeDado = DataControl.Editavel;

            TxtMunicipio.FieldLabel = "Município";

            TxtMunicipio.SetDataColumn(() => municipio);
            TxtMunicipio.DefaultTextControl = txtMunicipio;

            TxtMunicipio.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Municipio.aspx";
            TxtMunicipio.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            TxtMunicipio.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // A completed city search, or the hidden after-search button, runs ChanceMunicipio so
            // that the CFOP can follow the state change.
            TxtMunicipio.SearchComplete += txtMunicipio_SearchComplete;
            TxtMunicipio.BtnAfterSearch = BtnMunicipioFillForm;

            BtnMunicipioFillForm.DirectClick += btnChanceMunicipio_Click;

            cpfMunicipio.Items.Add(TxtMunicipio);
            cpfMunicipio.Items.Add(txtMunicipio);
            cpfMunicipio.Items.Add(BtnMunicipioFillForm);

            panelIdentificacaoCliente.ContentControls.Add(cpfMunicipio);

            TxtObservacao = new PTextArea();
            TxtObservacao.ID = "txtObservacao";
            TxtObservacao.FieldLabel = "Observação";

            TxtObservacao.Width = 370;
            TxtObservacao.Height = 100;
            TxtObservacao.ControleDeDado = DataControl.Editavel;

            panelIdentificacaoCliente.ContentControls.Add(TxtObservacao);

            // The hidden state fields sit inside this panel, so they post back with the window's
            // direct events.
            HiddenTipoFinalizacao = new PHidden();
            HiddenTipoFinalizacao.ID = "hiddenTipoFinalizacao";
            panelIdentificacaoCliente.ContentControls.Add(HiddenTipoFinalizacao);

            HiddenTipoOperacao = new PHidden();
            HiddenTipoOperacao.ID = "hiddenTipoOperacao";
            panelIdentificacaoCliente.ContentControls.Add(HiddenTipoOperacao);

            HiddenLiberacaoKeys = new PHidden();
            HiddenLiberacaoKeys.ID = "hiddenLiberacaoKeys";
            panelIdentificacaoCliente.ContentControls.Add(HiddenLiberacaoKeys);

            HiddenLiberacaoPreFilters = new PHidden();
            HiddenLiberacaoPreFilters.ID = "hiddenLiberacaoPreFilters";
            panelIdentificacaoCliente.ContentControls.Add(HiddenLiberacaoPreFilters);

            this.Controls.Add(WindowIdentificacaoCliente);
        }

        /// <summary>
        /// Builds the hidden change window: change value, register search, change type and the
        /// hidden field for the path to resume. Confirm runs btnConfirmarTroco_Click. Cancel gets
        /// its client-side hide script in OnLoad.
        /// </summary>
        private void SetTrocoLayoutControls()
        {
            WindowTroco = new PWindow();
            WindowTroco.ID = "windowTroco";
            WindowTroco.Title = "Troco";
            WindowTroco.Layout = "FitLayout";
            WindowTroco.AutoHeight = true;
            WindowTroco.Width = 550;
            WindowTroco.Hidden = true;
            WindowTroco.Border = true;
            WindowTroco.Maximized = false;

            #region Panel

            PPanel panelTroco = new PPanel();
            panelTroco.ID = "panelTroco";
            panelTroco.Border = false;
            panelTroco.Title = "";
            panelTroco.Layout = "FormLayout";
            panelTroco.AutoHeight = true;
            panelTroco.Padding = 5;

            Parameter parameterTroco = new Parameter();
            parameterTroco.Name = "LabelStyle";
            parameterTroco.Value = "text-align: right;";
            parameterTroco.Mode = ParameterMode.Value;
            panelTroco.Defaults.Add(parameterTroco);

            WindowTroco.ContentControls.Add(panelTroco);

            TxtValorTroco = new PTextBox();
            TxtValorTroco.ID = "txtValorTroco";
            TxtValorTroco.Width = 100;
            TxtValorTroco.TipoDeDado = Veltatec.Base.Enums.DataType.Decimal_2;
            TxtValorTroco.FieldLabel = "Troco";

            panelTroco.ContentControls.Add(TxtValorTroco);

            CompositeField cpfTroco = new CompositeField();
            cpfTroco.ID = "cpfTroco";
            cpfTroco.FieldLabel = "Registradora";

            cpfTroco.LabelSeparator = ":"; cpfTroco.Width = 500;

            PTextBox txtRegistradoraTrocoDescricao = new PTextBox();
            txtRegistradoraTrocoDescricao.ID = "txtRegistradoraTrocoDescricao";
            txtRegistradoraTrocoDescricao.Width = 300;
            txtRegistradoraTrocoDescricao.ControleDeDado = DataControl.Somente_Leitura;

            FinanceiroRegistradoraVO registradora = new FinanceiroRegistradoraVO();

            TxtRegistradoraTroco = new PEntitySearchField();

            TxtRegistradoraTroco.ID = "txtRegistradoraTroco";
            TxtRegistradoraTroco.Width = 100;

            TxtRegistradoraTroco.TriggerIcon = TriggerIcon.Search;
            TxtRegistradoraTroco.TipoDeDado = DataType.Inteiro;

            TxtRegistradoraTroco.SetDataColumn(() => registradora);
            TxtRegistradoraTroco.DefaultTextControl = txtRegistradoraTrocoDescricao;

            TxtRegistradoraTroco.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx";

            // The register search only offers active registers.
            TxtRegistradoraTroco.AddPreFilter(() => registradora.Ativo, true);

            TxtRegistradoraTroco.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            TxtRegistradoraTroco.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            cpfTroco.Items.Add(TxtRegistradoraTroco);
            cpfTroco.Items.Add(txtRegistradoraTrocoDescricao);

            panelTroco.ContentControls.Add(cpfTroco);

            // The hidden field lives in the change panel, so it posts back together with the
            // change confirm click.
            HiddenMetodoPosTroco = new PHidden();
            HiddenMetodoPosTroco.ID = "hiddenMetodoPosTroco";
            panelTroco.ContentControls.Add(HiddenMetodoPosTroco);

            RgTipoTroco = new RadioGroup();
            RgTipoTroco.ID = "rgTipoTroco";
            RgTipoTroco.FieldLabel = "Tipo";
            RgTipoTroco.Width = 300;

            RdDinheiro = new Radio();
            RdDinheiro.ID = "rdDinheiro";
            RdDinheiro.BoxLabel = "Dinheiro";
            RdDinheiro.Checked = true;
            RgTipoTroco.Items.Add(RdDinheiro);

            RdCredito = new Radio();
            RdCredito.ID = "rdCredito";
            RdCredito.BoxLabel = "Crédito";
            RgTipoTroco.Items.Add(RdCredito);

            RdVale = new Radio();
            RdVale.ID = "rdVale";
            RdVale.BoxLabel = "Vale";
            RgTipoTroco.Items.Add(RdVale);

            panelTroco.ContentControls.Add(RgTipoTroco);

            BtnConfirmarTroco = new PButton();
            BtnConfirmarTroco.ID = "btnConfirmarTroco";
            BtnConfirmarTroco.Text = "Confirmar";
            BtnConfirmarTroco.Flat = true;
            BtnConfirmarTroco.IconCls = "css-class-btnConfirmar";

            BtnCancelarTroco = new PButton();
            BtnCancelarTroco.ID = "btnCancelarTroco";
            BtnCancelarTroco.Text = "Cancelar";
            BtnCancelarTroco.Flat = true;
            BtnCancelarTroco.IconCls = "css-class-btnCancelar";
            BtnCancelarTroco.IsBlockScreen = false;

            Ext.Net.Toolbar toolbarTroco = new Ext.Net.Toolbar();
            toolbarTroco.ID = "toolbarTroco";
            toolbarTroco.StyleSpec = "margin-left: 105px; border: none;";

            toolbarTroco.Items.Add(BtnConfirmarTroco);
            toolbarTroco.Items.Add(BtnCancelarTroco);

            panelTroco.BottomBar.Add(toolbarTroco);

            BtnConfirmarTroco.DirectEvents.Click.Event += btnConfirmarTroco_Click;

            #endregion

            this.Controls.Add(WindowTroco);
        }

        /// <summary>
        /// Requires a CFOP, maps the button that opened the window to a finalization type, and then
        /// runs GerarNfeNfCe. Errors from GerarNfeNfCe are shown inside it, so this catch only sees
        /// the checks made here.
        /// </summary>
        private void btnConfirmarIdentificacaoCliente_Click(object sender, DirectEventArgs e)
        {
            try
            {
				var efdCfop = TxtCfop.GetEntity<EfdCfopVO>();
				
				if (efdCfop == null)
				{
					throw new Exception("Selecione o CFOP.");
				}
				
                if (TipoOperacao == BTN_NOTA_FISCAL)
                {
                    TipoFinalizacao = NOTA_FISCAL_LIBERACAO;
                }
                else if (TipoOperacao == BTN_NOTA_FISCAL_CONSUMIDOR)
                {
					// The consumer invoice is refused for withdrawal orders before any work. The
					// own-invoice path handles withdrawals inside GerarNfeNfCe.
					if (Atendimento.IsRetirarItem)
					{
						throw new Exception("Não é possível finalizar uma NFCe como À Retirar.");
					}
				
                    TipoFinalizacao = NOTA_FISCAL_CONSUMIDOR_LIBERACAO;
                }

                GerarNfeNfCe();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Clearing every field keeps a later opening from reusing this attempt's client, address
        /// or CFOP before SetWindowIdentificacaoCliente refills them.
        /// </summary>
        private void btnCancelarIdentificacaoCliente_Click(object sender, DirectEventArgs e)
        {
            WindowIdentificacaoCliente.Hide();
            ControlUtils.LimpaTodosOsCamposNoContainer(WindowIdentificacaoCliente);
        }

        /// <summary>
        /// Records the change as a negative faturamento line of the chosen type, in its own
        /// transaction, and then resumes the finalization that asked for it. A value above the
        /// pending change is refused. For example, with 15.00 pending, 20.00 is rejected, while
        /// 10.00 records a line of -10.00.
        /// </summary>
        private void btnConfirmarTroco_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadAtendimento();
                decimal total = AtendimentoFaturamentoBusiness.GetTotalTrocoPendente(Atendimento);
                decimal totalTroco = TxtValorTroco.GetDecimalValue();

                if (totalTroco > total)
                {
                    TxtValorTroco.Focus();
                    throw new Exception("O valor do troco não pode ser maior do que o calculado.");
                }

                    FinanceiroRegistradoraVO registradora = new FinanceiroRegistradoraVO();

                    registradora = TxtRegistradoraTroco.GetEntity<FinanceiroRegistradoraVO>(
                        () => registradora.Id,
                        () => registradora.Empresa.Id,
                        () => registradora.Descricao
                    );

                    if (registradora == null)
                    {
                        TxtRegistradoraTroco.Focus();
                        throw new Exception("Escolha uma registradora.");
                    }

                    // The chosen register must have an open opening, otherwise an error names the
                    // register id and description.
                    var registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(registradora);

                    if (registradoraAbertura == null)
                    {
                        throw new Exception(string.Format("A registradora [{0} - {1}] não está aberta.", registradora.Id, registradora.Descricao));
                    }

                EmpresaVO empresa = this.Page.GetEmpresaLogada();
                UsuarioVO usuario = this.Page.GetUsuarioLogado();

                FinanceiroCentroCustoVO centroCustoTroco;

                // A register of another company is refused with a message and no exception, so the
                // window stays open and nothing is written.
                if (registradora.Empresa.Id != empresa.Id)
                {
                    ControlUtils.ShowMessageBox("Não é possível realizar uma inclusão em uma registradora de outra empresa.");
                    return;
                }

                // A change cost center must be configured in the company's financial preferences,
                // otherwise it throws before the transaction.
                centroCustoTroco = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoTroco(empresa);

                if (centroCustoTroco == null)
                {
                    throw new Exception("Centro de custo para troco não configurado nas preferências financeiras.");
                }

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        // Exactly one generator runs, chosen by the checked radio, with the change
                        // value negated. The change line is committed before the resumed step
                        // runs.
                        if (RdDinheiro.Checked)
                        {
                            AtendimentoFaturamentoBusiness.GerarFaturamentoDinheiro(em, Atendimento, -totalTroco, 0, true, true);
                        }
                        else if (RdCredito.Checked)
                        {
                            AtendimentoFaturamentoBusiness.GerarFaturamentoCredito(em, Atendimento, -totalTroco, 0, true, true);
                        }
                        else if (RdVale.Checked)
                        {
                            AtendimentoFaturamentoBusiness.GerarFaturamentoVale(em, Atendimento, -totalTroco, 0, true, true);
                        }
						
						em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Resumes whichever path stored its name. Sale order, own invoice and consumer
                // invoice each run again from their start of change checking.
                if (HiddenMetodoPosTroco.StatelessValue.ToString() == MetodosDeFinalizacaoAtendimento.PedidoVenda.ToString())
                {
                    LiberarPedidoVenda();
                }
                else if (HiddenMetodoPosTroco.StatelessValue.ToString() == MetodosDeFinalizacaoAtendimento.NotaFiscal.ToString())
                {
                    FinalizarNotaFiscal(true);
                }
                else if (HiddenMetodoPosTroco.StatelessValue.ToString() == MetodosDeFinalizacaoAtendimento.NotaFiscalConsumidor.ToString())
                {
                    FinalizarNotaFiscalConsumidor(true);
                }

                // The window is hidden only after the resumed step returns. An exception from
                // LiberarPedidoVenda leaves it open with the error shown.
                WindowTroco.Hide();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Decides whether change must be asked before finalizing, and prepares the change window
        /// when it must. It returns true only when the window was shown, and callers then stop and
        /// wait for the change confirmation.
        /// </summary>
        private bool PerguntarTroco()
        {
            LoadAtendimento();

            decimal totalLancadoDinheiro = AtendimentoFaturamentoBusiness.GetTotalLancadoDinheiro(Atendimento, true);
            decimal totalLancadoFaturaDinheiro = AtendimentoFaturamentoBusiness.GetTotalLancadoFaturaDinheiro(Atendimento, true);
            // If no more cash was entered than the cash invoiced lines account for, no change
            // window is shown; change is asked only when this difference is positive.
            if (totalLancadoDinheiro - totalLancadoFaturaDinheiro <= 0) return false;

            decimal totalTroco = AtendimentoFaturamentoBusiness.GetTotalTrocoPendente(Atendimento);

            // Pending change above zero clears the window, preselects the user's default register
            // and fills the value. For example, 7.50 pending shows 7.50 in the change field.
            if (totalTroco > 0)
            {
                ControlUtils.LimpaTodosOsCamposNoContainer(WindowTroco);

                UsuarioVO usuario = this.Page.GetUsuarioLogado();

                FinanceiroRegistradoraVO registradoraPadrao = PreferenciaUsuarioFinanceiroBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuario);
                bool todasRegistradoras = PreferenciaUsuarioFinanceiroBusiness.IsTodasRegistradoras(PageUtils.GetEmpresaLogada(Page), usuario);

                // A user without access to all registers must have a default register, because the
                // register field is then locked to it.
                if (!todasRegistradoras && registradoraPadrao == null)
                {
                    throw new Exception("Usuário não possui uma registradora padrão cadastrada nas preferências.");
                }

                if (registradoraPadrao != null)
                {
                    TxtRegistradoraTroco.SearchEntity(registradoraPadrao);
                }

                // The register field can be edited only by users allowed to use all registers.
                TxtRegistradoraTroco.Disabled = !todasRegistradoras;

                TxtValorTroco.SetTextValue(totalTroco, false);

                WindowTroco.Show();
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Reloads the order by its primary key and replaces Atendimento with the result. Only the
        /// listed fields are loaded. Callers needing others, such as
        /// FinalizarFaturamentoPedidoVenda, load their own.
        /// </summary>
        private void LoadAtendimento()
        {
            if (Atendimento == null)
            {
                throw new Exception("Atendimento não referenciado");
            }

            AtendimentoVO atendimentoVO = new AtendimentoVO();

            // This read uses EntityUtils without an entity manager, so inside a transaction it
            // does not see that transaction's uncommitted writes.
            this.Atendimento = EntityUtils.GetEntityByCriteria(
                atendimentoVO,

                ExpressionList.New(() => atendimentoVO.Id,
                () => atendimentoVO.Empresa.Id,
                () => atendimentoVO.Estado,
                () => atendimentoVO.Observacoes,
                () => atendimentoVO.Vendedor.PessoaFisica.Pessoa.NomeRazao,
                () => atendimentoVO.Cliente.Pessoa.NomeRazao,
                () => atendimentoVO.DescontoProdutoValor,
                () => atendimentoVO.DescontoValor,
                () => atendimentoVO.ValorTotalBruto,
                () => atendimentoVO.ValorTotalLiquido,
                () => atendimentoVO.IsRetirarItem,
                () => atendimentoVO.CpfCnpjIdentificacao),

                DetachedCriteria.NewFromKeys(atendimentoVO, Atendimento.PrimaryKey)
            );
        }

        /// <summary>
        /// Returns false only when neither PreVenda nor PreVendaPrimaryKey is set. Otherwise it
        /// loads the pre-sale's Estado, which GerarVenda checks.
        /// </summary>
        private bool LoadPreVenda()
        {
            if (StringUtils.IsEmpty(PreVendaPrimaryKey) && PreVenda == null)
            {
                return false;
            }

            // With only the key known, an entity carrying that primary key is built and then
            // filled.
            if (PreVenda == null)
            {
                PreVenda = new PreVendaVO();
                PreVenda.SetPrimaryKey(PreVendaPrimaryKey);
            }

            PreVendaVO preVendaVO = new PreVendaVO();

            PreVenda = EntityUtils.FillEntity(
                PreVenda,
                () => preVendaVO.Estado
            );

            PreVenda.MakeLoaded();

            return true;
        }

        /// <summary>
        /// Reloads Venda inside em with its state, invoice number, order and pre-sale. It then
        /// points Atendimento and PreVenda at the sale's references, so GerarNfeNfCe reads the
        /// order tied to the sale.
        /// </summary>
        private void LoadVenda(IEntityManager em)
        {
            VendaVO vendaVO = new VendaVO();

            Venda = EntityUtils.FillEntity(
                Venda,
                em,

                () => vendaVO .Id,
                () => vendaVO .Empresa.Id,
                () => vendaVO.Estado,
                () => vendaVO.NotaFiscalPropria.Numero,

                () => vendaVO .Atendimento.Id,
                () => vendaVO .Atendimento.Estado,
                () => vendaVO .Atendimento.Empresa.Id,
                () => vendaVO .Atendimento.Cliente.Id,
                () => vendaVO.Atendimento.DescontoValor,
                () => vendaVO.Atendimento.IsRetirarItem,
                () => vendaVO.Atendimento.ValorTotalBruto,
                () => vendaVO.Atendimento.Cliente.Pessoa.Id,
                () => vendaVO.Atendimento.ValorTotalLiquido,
                () => vendaVO.Atendimento.CpfCnpjIdentificacao,
                () => vendaVO.Atendimento.DescontoProdutoValor,
                () => vendaVO.Atendimento.Cliente.Pessoa.NomeRazao,
                () => vendaVO.Atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao,

                () => vendaVO.PreVendaOrigem.Id,
                () => vendaVO.PreVendaOrigem.Estado,
                () => vendaVO.PreVendaOrigem.Empresa.Id
            );

            Atendimento = Venda.Atendimento;
            PreVenda = Venda.PreVendaOrigem;
        }

        private OrdemServicoVO GerarOrdemServico(
           IEntityManager em,
           UsuarioVO usuario,
           AtendimentoVO atendimento,
           PreVendaVO preVenda,
           RegistradoraAberturaVO registradoraAbertura = null
       )
        {
            // The OS gets its own new operation, saved before the OS because the OS refers to it,
            // and starts in state Aberto.
            OrdemServicoVO ordemServico = new OrdemServicoVO();
            ordemServico.Atendimento = atendimento;
            ordemServico.Empresa = atendimento.Empresa;
            ordemServico.Operacao = OperacaoBusiness.GerarOperacao(
                    atendimento.Empresa,
                    usuario,
                    true
                );
            ordemServico.Operacao.Descricao = "Ordem de Serviço";
            ordemServico.Estado = OrdemServicoEstadoEnum.Aberto;
            ordemServico.DataHora = DateTime.Now;
            ordemServico.Data = DateTime.Now.Date;
            ordemServico.Hora = DateTime.Now.TimeOfDay;
            ordemServico.PreVendaOrigem = preVenda;
            ordemServico.RegistradoraAbertura = registradoraAbertura;

            em.Save(ordemServico.Operacao);

            em.Save(ordemServico);

            return ordemServico;
        }

        /// <summary>
        /// The order matters. The order is reloaded, its unconfirmed payment lines are marked
        /// confirmed, and only then are its financial data validated.
        /// </summary>
        private void ValidaFaturamento()
        {
            LoadAtendimento();

            ConfirmaAtendimentoFaturamento();

            AtendimentoUtils.ValidaAtendimentoFinanceiro(Atendimento);
        }

        /// <summary>
        /// Every release requested from this control carries the observation "Venda".
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Venda";
        }

        /// <summary>
        /// Closing the release window abandons the pending finalization. Clearing TipoFinalizacao
        /// stops OnLoad from rebinding LiberarPedidoVenda.
        /// </summary>
        private void OperacaoLiberacaoControl_WindowHide(object sender, DirectEventArgs e)
        {
            TipoFinalizacao = null;
        }

        /// <summary>
        /// Fills the identification window from the order. It loads client document and address,
        /// the CPF/CNPJ typed on the order, a CFOP from the tax rules, the model and series for
        /// TipoOperacao, and the order's observations.
        /// </summary>
        private void SetWindowIdentificacaoCliente()
        {
            LoadAtendimento();

			EmpresaVW empresa = new EmpresaVW();
			
			// Only the company city's state code is loaded. The CFOP choice compares it with the
			// client's.
			empresa = EntityUtils.FillEntity(
				this.Page.GetEmpresaVWLogada(),
				
				() => empresa.Endereco.Municipio.Sigla
            );

            ClienteVW clienteVW = new ClienteVW();

            clienteVW = ClienteBusiness.GetClienteVW(
                Atendimento.Cliente,

                ExpressionList.New(() => clienteVW.Id,
                () => clienteVW.Pessoa.NomeRazao,
                () => clienteVW.Pessoa.CpfCnpj,
                () => clienteVW.Endereco.Cep,
                () => clienteVW.Endereco.Descricao,
                () => clienteVW.Endereco.Numero,
                () => clienteVW.Endereco.Complemento,
                () => clienteVW.Endereco.Bairro.Id,
                () => clienteVW.Endereco.Bairro.Nome,
                () => clienteVW.Endereco.Municipio.Id,
                () => clienteVW.Endereco.Municipio.Nome,
                () => clienteVW.Endereco.Municipio.Sigla)
            );

            FillCliente(clienteVW);

            // A CPF/CNPJ typed on the order overrides the client's, with its symbols removed.
            if (!Atendimento.CpfCnpjIdentificacao.IsEmpty())
            {
                TxtCpfCnpj.SetTextValue(Atendimento.CpfCnpjIdentificacao.RemoveSimbols());
            }

            EfdCfopVO cfopVO = new EfdCfopVO();

            RegraTributariaVO regraTributariaVO = new RegraTributariaVO();

            RegraTributariaVO regraTributariaPadrao = PreferenciaEmpresaEFDBusiness.GetRegraTributariaPadrao(
                empresa,
                ExpressionList.New(() => regraTributariaVO.CfopSaida.Id,
                () => regraTributariaVO.CfopSaida.Descricao,
                () => regraTributariaVO.CfopSaidaFora.Id,
                () => regraTributariaVO.CfopSaidaFora.Descricao)
            );

            // A client without a known city gets the default rule's in-state CFOP when a default
            // rule exists.
            if ((clienteVW.Endereco == null || clienteVW.Endereco.Municipio == null) && regraTributariaPadrao != null)
            {
                TxtCfop.SearchEntityWithoutSearch(regraTributariaPadrao.CfopSaida);
            }

            // Withdrawal orders require the future-delivery rule and take their CFOP from it.
            // Other orders use the default rule when there is one.
            if (Atendimento.IsRetirarItem)
            {
                RegraTributariaVO regraTributariaEntregaFutura = PreferenciaEmpresaEFDBusiness.GetRegraTributariaEntregaFuturaFaturamento(
                    empresa
                );
                
                if (regraTributariaEntregaFutura == null)
                {
                    throw new Exception("Não é possível finalizar um faturamento à retirar sem uma regra tributária de Entrega Futura cadastrada.");
                }

                // A client city in another state than the company's selects the out-of-state CFOP.
                // For example, company in "SP" and client in "RJ" selects CfopSaidaFora, while a
                // client in "SP" selects CfopSaida.
                if (clienteVW.Endereco?.Municipio != null && empresa.Endereco.Municipio.Sigla != clienteVW.Endereco.Municipio.Sigla)
                {
                    TxtCfop.SearchEntityWithoutSearch(
                        EntityUtils.FillEntity(
                            regraTributariaEntregaFutura.CfopSaidaFora,

                            () => cfopVO.Id,
                            () => cfopVO.Descricao
                        )
                    );
                }
                else
                {
                    TxtCfop.SearchEntityWithoutSearch(
                        EntityUtils.FillEntity(
                            regraTributariaEntregaFutura.CfopSaida,

                            () => cfopVO.Id,
                            () => cfopVO.Descricao
                        )
                    );
                }
            }
            else
            {
                if (regraTributariaPadrao != null)
                {
                    if (clienteVW.Endereco?.Municipio != null && empresa.Endereco.Municipio.Sigla != clienteVW.Endereco.Municipio.Sigla)
                    {
                        TxtCfop.SearchEntityWithoutSearch(
                            EntityUtils.FillEntity(
                                regraTributariaPadrao.CfopSaidaFora,

                                () => cfopVO.Id,
                                () => cfopVO.Descricao
                            )
                        );
                    }
                    else
                    {
                        TxtCfop.SearchEntityWithoutSearch(
                            EntityUtils.FillEntity(
                                regraTributariaPadrao.CfopSaida,

                                () => cfopVO.Id,
                                () => cfopVO.Descricao
                            )
                        );
                    }
                }
            }

            // The own-invoice button preselects model "55" and the consumer-invoice button model
            // "65", each with its series from the company preference. Without a known button, both
            // stay as they are.
            string modeloId = null;

            if (TipoOperacao == BTN_NOTA_FISCAL)
            {
                modeloId = "55";

                TxtSerie.SetTextValue(
                    PreferenciaEmpresaEFDBusiness.GetSerieNFeVenda(
                        this.Page.GetEmpresaLogada()
                    ),
                    false
                );
            }
            else if (TipoOperacao == BTN_NOTA_FISCAL_CONSUMIDOR)
            {
                modeloId = "65";

                TxtSerie.SetTextValue(
                    PreferenciaEmpresaEFDBusiness.GetSerieNFCeVenda(
                        this.Page.GetEmpresaLogada()
                    ),
                    false
                );
            }

            if (!modeloId.IsEmpty())
            {
                NotaFiscalModeloVO notaFiscalModeloVO = new NotaFiscalModeloVO();

                NotaFiscalModeloVO notaFiscalModelo = EntityUtils.GetEntityByCriteria(
                    notaFiscalModeloVO,

                    ExpressionList.New(() => notaFiscalModeloVO.Id,
                    () => notaFiscalModeloVO.Descricao),

                    DetachedCriteria.New(
                        () => notaFiscalModeloVO.Id == modeloId
                    )
                );

                TxtModelo.SearchEntityWithoutSearch(notaFiscalModelo);
            }

            // The order's observations are placed in the window, and GerarNfeNfCe later appends
            // them to the invoice.
            TxtObservacao.SetTextValue(Atendimento.Observacoes);
        }

        /// <summary>
        /// Opens the sale's own invoice in the own-invoice operation page, where an invoice not
        /// yet authorised is edited and sent again.
        /// </summary>
        public void AbrirNotaFiscal(VendaVO venda)
        {
            // Rereads the sale's invoice key fields by the sale's primary key, then opens the
            // own-invoice page in edit mode under the parent tab.
            VendaVO vendaVO = new VendaVO();
            vendaVO = EntityUtils.GetEntityByCriteria(vendaVO, ExpressionList.New(() => vendaVO.NotaFiscalPropria.Numero, () => vendaVO.NotaFiscalPropria.Empresa.Id, () => vendaVO.NotaFiscalPropria.Modelo.Id, () => vendaVO.NotaFiscalPropria.Serie), DetachedCriteria.NewFromKeys(vendaVO, venda.PrimaryKey));

            // The page URL comes from the page repository, keyed by its virtual path.
            PelnoDex.Domain.Entities.Sistema.PageVO pageVO = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];
            string parentTabId = TabId.StartsWith("parent.") ? TabId : "parent." + TabId;
            ControlUtils.ShowTabCadOperacao(parentTabId, null, "Nota Fiscal Própria", this.Page, $"{pageVO.Url}?PrimaryKey={EncryptUtils.Encrypt(vendaVO.NotaFiscalPropria.PrimaryKey)}&OperacaoTipo={EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Editar))}&TabId={TabId}&MenuId={MenuId}");
        }

        /// <summary>
        /// Opens the sale print page under the parent tab. Errors are shown as a notification and
        /// are not thrown.
        /// </summary>
        private void AbrirTelaImpressao(VendaVO venda)
        {
            try
            {
                string url = "~/Operacoes/Impressoes/Atendimento/FrmVendaImpressoes.aspx";
                QueryStringArray qsa = QueryStringArray.New(
                    QueryString.New(
                        "VendaPrimaryKey",
                        EncryptUtils.Encrypt(venda.PrimaryKey)
                    ),
                    QueryString.New(
                        "Origem",
                        EncryptUtils.Encrypt("UcAtendimentoOperacao")
                    )
                );

                string parentTabId = TabId.StartsWith("parent.") ? TabId : "parent." + TabId;
                WMImpressoes.AbrirPaginaImpressoes(this.Page, "Impressões de Venda", parentTabId, url, qsa, false, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// A single update that sets IsConfirmado to true on every payment line of this order that
        /// is still false. It runs through EntityUtils, not inside a caller's transaction.
        /// </summary>
        public void ConfirmaAtendimentoFaturamento()
        {
            AtendimentoFaturamentoVO atendimentoFaturamentoVO = new AtendimentoFaturamentoVO();

            atendimentoFaturamentoVO.MakeLoaded();

            atendimentoFaturamentoVO.IsConfirmado = true;

            EntityUtils.SaveSingleOperation(atendimentoFaturamentoVO,
                ExpressionList.New(
                    () => atendimentoFaturamentoVO.IsConfirmado
                ),
                DetachedCriteria.New(
                    () => atendimentoFaturamentoVO.Atendimento.Id == Atendimento.Id,
                    () => atendimentoFaturamentoVO.Atendimento.Empresa.Id == Atendimento.Empresa.Id,
                    () => atendimentoFaturamentoVO.IsConfirmado == false
                )
            );
        }

        /// <summary>
        /// Shortcut for the sale-order button, which gets a confirmation prompt running
        /// FinalizarPedidoVenda.
        /// </summary>
        public void ConfigureButtonPedidoVenda(Ext.Net.Button button)
        {
            ConfigureButton(button, TipoButtonEmFinalizarAtendimentoEnum.PedidoVenda);
        }

        public void ConfigureButtonNotaFiscal(Ext.Net.Button button)
        {
            ConfigureButton(button, TipoButtonEmFinalizarAtendimentoEnum.NotaFiscal);
        }

        public void ConfigureButtonNotaFiscalConsumidor(Ext.Net.Button button)
        {
            ConfigureButton(button, TipoButtonEmFinalizarAtendimentoEnum.NotaFiscalConsumidor);
        }

        /// <summary>
        /// The sale-order button gets a yes/no prompt. Both invoice buttons get server click
        /// handlers with no prompt.
        /// </summary>
        public void ConfigureButton(Ext.Net.Button button, TipoButtonEmFinalizarAtendimentoEnum tipoButtonEmFinalizarAtendimentoEnum)
        {
            if (tipoButtonEmFinalizarAtendimentoEnum == TipoButtonEmFinalizarAtendimentoEnum.PedidoVenda)
            {
                ConfigureButton(button, "Confirmação", "Deseja realmente finalizar o atendimento como Pedido de Venda?", FinalizarPedidoVenda, tipoButtonEmFinalizarAtendimentoEnum, this.ClientID);
            }
            else if (tipoButtonEmFinalizarAtendimentoEnum == TipoButtonEmFinalizarAtendimentoEnum.NotaFiscal)
            {
                button.DirectEvents.Click.Event += FinalizarNotaFiscal_Click;
            }
            else if (tipoButtonEmFinalizarAtendimentoEnum == TipoButtonEmFinalizarAtendimentoEnum.NotaFiscalConsumidor)
            {
                button.DirectEvents.Click.Event += FinalizarNotaFiscalConsumidor_Click;
            }
        }

        /// <summary>
        /// The company preference IsFinalizarVendaNoAtendimento decides visibility. When it is on,
        /// the three finalization types and Show display and enable the button, and Hidden hides
        /// and disables it. When it is off, the button is left as it is.
        /// </summary>
        public void ConfigureButton(Ext.Net.Button button, string title, string message, Action<bool> action, TipoButtonEmFinalizarAtendimentoEnum tipoBotaoEmFinalizarAtendimentoEnum = TipoButtonEmFinalizarAtendimentoEnum.Show, string userControlClientId = null)
        {
            if (PelnoDex.Business.Preferencias.Empresa.Cadastro.PreferenciaEmpresaAtendimentoBusiness.IsFinalizarVendaNoAtendimento(this.Page.GetEmpresaLogada()))
            {
                switch (tipoBotaoEmFinalizarAtendimentoEnum)
                {
                    case TipoButtonEmFinalizarAtendimentoEnum.PedidoVenda:
                        // A null action is filled with the matching finalization method only while
                        // the preference is on.
                        action = action ?? FinalizarPedidoVenda;

                        button.Show();
                        button.Disabled = false;
                        break;
                    case TipoButtonEmFinalizarAtendimentoEnum.NotaFiscal:
                        action = action ?? FinalizarNotaFiscal;

                        button.Show();
                        button.Disabled = false;
                        break;
                    case TipoButtonEmFinalizarAtendimentoEnum.NotaFiscalConsumidor:
                        action = action ?? FinalizarNotaFiscalConsumidor;

                        button.Show();
                        button.Disabled = false;
                        break;
                    case TipoButtonEmFinalizarAtendimentoEnum.Show:
                        button.Show();
                        button.Disabled = false;
                        break;
                    case TipoButtonEmFinalizarAtendimentoEnum.Hidden:
                        button.Hide();
                        button.Disabled = true;
                        break;
                }
            }

            // The prompt script is appended to any existing click handler. FinalizarPedidoVenda,
            // FinalizarNotaFiscal and FinalizarNotaFiscalConsumidor each take a bool and do
            // nothing when it is false.
            if (action != null)
            {
                button.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure(
                    title,
                    message,
                    action,
                    userControlClientId,
                    MessageBox.Icon.QUESTION
                );
            }
        }

        /// <summary>
        /// Prints a report for a sale in a tab under the parent. It passes the company and sale ids
        /// as string parameters cEmpresa and cVenda, and the client's e-mail when one exists.
        /// </summary>
        public void Imprimir(string titulo, RelatorioVO relatorio, VendaVO venda)
        {
            var dataFields = new Dictionary<string, ParameterItem>();

            dataFields.Add("cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(venda.Empresa.Id) });
            dataFields.Add("cVenda", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(venda.Id) });

            if (relatorio == null)
            {
                throw new Exception("Relatório não existente ou não configurado.");
            }

            #region email

            string email = null;

            // The e-mail is read from the Venda property's client, not from the venda argument.
            PessoaVW pessoaVW = PessoaBusiness.GetPessoaVW(
                Venda.Atendimento.Cliente.Pessoa
            );

            if (pessoaVW != null && pessoaVW.Email != null && pessoaVW.Email.Email != null)
            {
                email = pessoaVW.Email.Email;
            }

            #endregion email

            // Every "parent." is removed and one is added back. For example, "parent.tab7" and
            // "tab7" both give "parent.tab7".
            ReportUtils.PrintReportTab(
                Page,
                "parent." + TabId.Replace("parent.", ""),
                titulo ?? "",
                relatorio,
                dataFields,
                true,
                false,
                email
            );
        }

        #endregion

        #region FillForm

        /// <summary>
        /// Looks up the typed CEP, then fills the address, district and city. Errors appear as a
        /// notification and focus returns to the CEP field.
        /// </summary>
        protected void btnCEP_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var cep = TxtCep.Text.OnlyNumericChars();

                var result = CepUtils.ConsultarCep(cep);

                var logradouroStr = StringUtils.RemoveSpecials(result.Logradouro).Trim();
                var municipioStr = StringUtils.RemoveSpecials(result.Localidade);
                var bairroStr = StringUtils.RemoveSpecials(result.Bairro);
                var ufStr = result.Uf;

                var municipio = new MunicipioVO();
                // The city must match both name and state code. Nothing is filled when none
                // matches.
                municipio = EntityUtils.GetEntityByCriteria(municipio, () => municipio.Nome == StringUtils.RemoveSpecials(municipioStr), () => municipio.Sigla == ufStr);

                BairroVO bairro = new BairroVO();

                // A district name not on record is created with just that name. An empty name
                // leaves the district null, and several matches use the first.
                var bairroListResults = EntityUtils.GetAll(bairro, () => bairro.Nome == StringUtils.RemoveSpecials(bairroStr)).ToList();

                if (bairroListResults.Count == 0)
                {
                    if (bairroStr.Trim() != "")
                    {
                        bairro = new BairroVO(){ Nome = bairroStr };
                        EntityUtils.SaveSingleOperation(bairro);
                    }
                    else
                    {
                        bairro = null;
                    }
                }
                else {
                    bairro = bairroListResults.First();
                }

                if (!string.IsNullOrEmpty(logradouroStr))
                {
                    TxtEndereco.Text = logradouroStr;
                }

                if (bairro != null)
                {
                    TxtBairro.SearchEntity(bairro);
                }

                if (municipio != null)
                {
                    TxtMunicipio.SearchEntity(municipio);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(
                    new ValidationNotification()
                    {
                        Message = ex.Message
                    }
                );

                TxtCep.Focus();
            }
        }

        /// <summary>
        /// A valid CPF or CNPJ loads the client with that digits-only document and fills the
        /// window. An unknown document passes null, which FillCliente ignores.
        /// </summary>
        void txtCpfCnpj_TriggerClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var isCpf = ValidatorHelper.ValidarCnpjCpf(TxtCpfCnpj.Text);

                if (isCpf)
                {
                    string cpfCnpj = TxtCpfCnpj.Text.OnlyNumericChars();

                    ClienteVW cliente = new ClienteVW();

                    cliente = EntityUtils.GetEntityByCriteria(
                        cliente,

                        ExpressionList.New(() => cliente,
                        () => cliente.Pessoa,
                        () => cliente.Endereco,
                        () => cliente.Endereco.Bairro,
                        () => cliente.Endereco.Municipio),

                        DetachedCriteria.New(
                            () => cliente.Pessoa.CpfCnpj == cpfCnpj
                        )
                    );

                    FillCliente(cliente);
                }
                else
                {
                    var notification = new ValidationNotification();
                    notification.Message = "CPF/CNPJ inválido.";

                    ControlUtils.ShowNotificationError(notification);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Loads a client's document and address into the window. A null client changes nothing.
        /// The general consumer clears the client and address fields, and a client without an
        /// address clears the address fields.
        /// </summary>
        public void FillCliente(ClienteVW cliente)
        {
            if (cliente != null)
            {
                EmpresaVW empresaVW  = this.Page.GetEmpresaVWLogada();
                
                ClienteVW clienteConsumidorGeral = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(
                    empresaVW
                );

                if (clienteConsumidorGeral != null && cliente.Id == clienteConsumidorGeral.Id)
                {
                    TxtCliente.ClearTexts();
                    TxtCpfCnpj.Clear();
                    TxtCep.Clear();
                    TxtEndereco.Clear();
                    TxtNumero.Clear();
                    TxtComplemento.Clear();
                    TxtBairro.ClearTexts();
                    TxtMunicipio.ClearTexts();

                    return;
                }

                TxtCliente.SearchEntityWithoutSearch(cliente);

                TxtCpfCnpj.SetTextValue(cliente.Pessoa.CpfCnpj);

                if (cliente.Endereco == null)
                {
                    TxtCep.Clear();
                    TxtEndereco.Clear();
                    TxtNumero.Clear();
                    TxtComplemento.Clear();
                    TxtBairro.ClearTexts();
                    TxtMunicipio.ClearTexts();

                    return;
                }

                TxtCep.SetTextValue(cliente.Endereco.Cep);
                TxtEndereco.SetTextValue(cliente.Endereco.Descricao, false);
                TxtNumero.SetTextValue(cliente.Endereco.Numero, false);
                TxtComplemento.SetTextValue(cliente.Endereco.Complemento, false);
                

                // District and city are set without a new search. ChanceMunicipio then checks
                // whether the CFOP must switch between in-state and out-of-state.
                TxtBairro.SearchEntityWithoutSearch(cliente.Endereco.Bairro);
                TxtMunicipio.SearchEntityWithoutSearch(cliente.Endereco.Municipio);
                ChanceMunicipio(cliente.Endereco.Municipio);
            }
        }

        /// <summary>
        /// Rereads the searched client with document and address, and passes it to the same path as
        /// a completed search.
        /// </summary>
        void btnFillCliente_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ClienteVW clienteVW = new ClienteVW();

                ClienteVW cliente = TxtCliente.GetEntity<ClienteVW>(

                        () => clienteVW.Pessoa.NomeRazao,
                        () => clienteVW.Pessoa.CpfCnpj,
                        () => clienteVW.Endereco.Cep,
                        () => clienteVW.Endereco.Descricao,
                        () => clienteVW.Endereco.Complemento,
                        () => clienteVW.Endereco.Numero,
                        () => clienteVW.Endereco.Bairro,
                        () => clienteVW.Endereco.Municipio

                    );

                txtCliente_SearchComplete(cliente);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void txtCliente_SearchComplete(IEntity obj)
        {
            try
            {
                FillCliente((ClienteVW)obj);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Switches the chosen CFOP between the default rule's in-state and out-of-state CFOPs when
        /// the city's state differs from the current choice. It does nothing without a CFOP or a
        /// default rule, or when the CFOP is not one of that rule's two.
        /// </summary>
        private void ChanceMunicipio(MunicipioVO municipio)
        {
            EmpresaVW empresaVW = new EmpresaVW();

            empresaVW = EntityUtils.FillEntity(
                this.Page.GetEmpresaVWLogada(),

                () => empresaVW.Endereco.Municipio.Sigla
            );

            EfdCfopVO cfopVO = new EfdCfopVO();

            EfdCfopVO efdCfop = TxtCfop.GetEntity<EfdCfopVO>(
                () => cfopVO.Id,
                () => cfopVO.IsForaUF
            );

            if (efdCfop == null)
            {
                return;
            }
            
            // A null city gives a null state code, so it counts as out of state.
            bool isCfopSaidaFora = empresaVW.Endereco.Municipio.Sigla != municipio?.Sigla;

            // When the CFOP's IsForaUF already matches, it stays. For example, company "SP", city
            // "MG" and a CFOP with IsForaUF true is left unchanged.
            if (isCfopSaidaFora == efdCfop.IsForaUF)
            {
                return;
            }

            RegraTributariaVO regraTributariaVO = new RegraTributariaVO();

            RegraTributariaVO regraTributaria = PreferenciaEmpresaEFDBusiness.GetRegraTributariaPadrao(
                empresaVW,

                ExpressionList.New(() => regraTributariaVO.CfopSaida.Id,
                () => regraTributariaVO.CfopSaida.Descricao,
                () => regraTributariaVO.CfopSaidaFora.Id,
                () => regraTributariaVO.CfopSaidaFora.Descricao)
            );

            if (regraTributaria == null)
            {
                return;
            }

            // A CFOP the user picked outside the default rule is never replaced.
            if (efdCfop.Id != regraTributaria.CfopSaida.Id && efdCfop.Id != regraTributaria.CfopSaidaFora.Id)
            {
                return;
            }

            // The CFOP is replaced by the rule's matching one, and a notification names the
            // direction.
            TxtCfop.SearchEntityWithoutSearch(isCfopSaidaFora ? regraTributaria.CfopSaidaFora : regraTributaria.CfopSaida);

            ControlUtils.ShowNotification(string.Format("CFOP alterado de acordo com a Regra Tributária Padrão para Saída {0}.", isCfopSaidaFora ? "Fora do Estado" : "Dentro do Estado"), Icon.Accept);
        }

        /// <summary>
        /// Rereads the chosen city's state code and runs the same CFOP check as a completed city
        /// search.
        /// </summary>
        private void btnChanceMunicipio_Click(object sender, DirectEventArgs e)
        {
            try
            {
                MunicipioVO municipioVO = new MunicipioVO();

                MunicipioVO municipio = TxtMunicipio.GetEntity<MunicipioVO>(
                    () => municipioVO.Sigla
                );

                txtMunicipio_SearchComplete(municipio);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        private void txtMunicipio_SearchComplete(IEntity obj)
        {
            try
            {
                ChanceMunicipio((MunicipioVO)obj);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        #endregion FillForm
    }
}
