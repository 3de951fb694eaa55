/// <summary>
	///Classe do FrmFichaTecnicaProducaoOperacao, onde é desenvolvida toda regra de negócio e acesso as classes VOx e classes CtrlBasePage.
	///</summary>
	#region Usings

	using System;
	using System.Linq;
	using System.Web.UI;

	using Veltatec.Base.Utils;
	using Veltatec.Serialization;
	using Veltatec.Data.Framework.Criteria;
	using Veltatec.Data.Framework.Manager;
	using Veltatec.Data.Framework.SqlCommand;

	using PelnoDex.Core;
	using PelnoDex.Web.UI.Entity.Controls.Grids;
	using PelnoDex.Web.Gui.Controls;
	using PelnoDex.Web.Gui.Web.Pages;

	using Ext.Net;
	using PelnoDex.Web.UI.Entity.Controls.Utils;

	using PageVO = PelnoDex.Domain.Entities.Sistema.PageVO;
	using RepositorySingleton = PelnoDex.Core.Repository;
	using PelnoDex.Web.UI.Entity.Controls;
	using PelnoDex.Web.Gui.Enumeradores;
	using PelnoDex.Business.Operacoes.Estoque;
	using PelnoDex.Business.Operacoes.Supervisao;
	using PelnoDex.Domain.Entities.Cadastro.Estoque;
	using PelnoDex.Domain.Entities.Operacao.Supervisao;
	using PelnoDex.Web.UI.Utils;
	using PelnoDex.Domain.Enums.Estoque;
	using PelnoDex.Business;
	using PelnoDex.Domain.Entities.Sistema;
	using PelnoDex.Web.UI.Rendering;

	#endregion

namespace PelnoDex.Web.Operacoes.Estoque
{
	/// <summary>
	///Classe FrmFichaTecnicaProducaoOperacao.
	///</summary>
	public class FrmFichaTecnicaProducaoOperacao : WPGenerica
	{
		#region Properties TabPanel

		/// <summary>
		/// Declaração da propriedade referente ao BorderLayout.
		/// </summary>
		protected BorderLayout layoutPrincipal1;
		/// <summary>
		/// Declaração da propriedade referente ao Container.
		/// </summary>
		protected PPanel panelPrincipal;
		/// <summary>
		/// Declaração da propriedade referente ao hiddenLiberacaoKeys.
		/// </summary>
		protected PHidden hiddenLiberacaoKeys;
		/// <summary>
		/// Declaração da propriedade referente ao hiddenLiberacaoPreFilters.
		/// </summary>
		protected PHidden hiddenLiberacaoPreFilters;
		/// <summary>
		/// Declaração da propriedade referente ao hiddenConsultaPreFilters.
		/// </summary>
		protected PHidden HiddenConsultaPreFilters;
		/// <summary>
		/// Declaração da propriedade referente ao listar consulta.
		/// </summary>
		protected UcConsulta consulta;
		/// <summary>
		/// Declaração da propriedade referente ao OperacaoLiberacaoControl.
		/// </summary>
		protected PelnoDex.Web.Gui.Controls.Operacao.Supervisao.UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

		#endregion

		#region Events

		/// <summary>
		/// Evento PreInit.
		/// </summary>
		/// <param name="e"> Argumentos da Página.</param>
		protected override void OnPreInit(EventArgs e)
		{
			base.OnPreInit(e);
			UcGridPanel.SetLockingGridView(Context);
		}

		/// <summary>
		/// Evento Init.
		/// </summary>
		/// <param name="e"> Argumentos da Página.</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// The liberation control is created in code, not in markup, so it has to be added to
			// panelPrincipal during OnInit on every request to take part in ViewState and postback
			// handling; the fixed ID lets Ext.Net direct events find the same control again on
			// later requests.
			OperacaoLiberacaoControl = new Gui.Controls.Operacao.Supervisao.UcOperacaoLiberacao()
			{
				ID = "OperacaoLiberacaoControl"
			};
			// Only the PreencherDadosLiberacao hook is attached here; the LiberacaoAceita and
			// VerificarLiberacoes handlers and the hidden fields are attached in Page_Load, after
			// the control exists.
			OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
			panelPrincipal.Controls.Add(OperacaoLiberacaoControl);

			PMenuItem menuIncluir = new PMenuItem
			{
				ID = "menuRetirar",
				Text = "Incluir",
				IconCls = "css-class-btnIncluir"
			};
			// Incluir raises a server-side direct event, so menuIncluir_DirectClick runs on the
			// server without a full postback.
			menuIncluir.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuIncluir_DirectClick);
			consulta.AddMenuItemAcoes(menuIncluir);
			
			PMenuItem menuDetalhar = new PMenuItem
			{
				ID = "menuDetalhar",
				Text = "Detalhar",
				IconCls = "css-class-btnDetalhar"
			};
			menuDetalhar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuDetalhar_DirectClick);
			consulta.AddMenuItemAcoes(menuDetalhar);

			PMenuItem menuCancelar = new PMenuItem
			{
				ID = "menuCancelar",
				Text = "Cancelar Lote",
				IconCls = "css-class-btnCancelar"
			};
			// Cancelar Lote has no direct event of its own. Its client listener shows a Yes/No
			// confirmation, and the user's answer is passed as the bool argument of the direct
			// method menuCancelarLote_Click.
			menuCancelar.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente Cancelar a Operação de Ficha Técnica?", menuCancelarLote_Click);
			consulta.AddMenuItemAcoes(menuCancelar);
		}
		private void menuIncluir_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				// The target page is looked up by virtual path in the Paginas repository. Its Url
				// opens in a new tab with TabId set to the consulta tab panel's client id and no
				// PrimaryKey, which is the difference from Detalhar.
				PageVO pageVO = RepositorySingleton.Paginas["~/Operacoes/Estoque/FrmFichaTecnicaProducaoOperacaoOperacao.aspx"];

				ControlUtils.ShowTabCadOperacao(
					consulta.TabPanel.ClientID,
					null,
					"Incluir",
					Page,
					string.Format("{0}?TabId={1}",
					pageVO.Url,
					consulta.TabPanel.ClientID),
					true);
			}
			catch (Exception ex)
			{
				// Any exception, including a failed page lookup, is shown to the user as an
				// application error and not rethrown.
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		private void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				// Only the first selection model is used, cast to RowSelectionModel. Exactly one
				// selected row is required: with zero or with two or more rows a notification is
				// shown and no tab opens.
				RowSelectionModel rowSelect = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

				if (rowSelect.SelectedRows.Count < 1)
				{
					ControlUtils.ShowNotificationError("É necessário selecionar uma linha do grid!", null, 0);
					return;
				}
				if (rowSelect.SelectedRows.Count > 1)
				{
					ControlUtils.ShowNotificationError("É necessário selecionar apenas uma linha do grid!", null, 0);
					return;
				}

				PageVO pageVO = RepositorySingleton.Paginas["~/Operacoes/Estoque/FrmFichaTecnicaProducaoOperacaoOperacao.aspx"];

				// Both the selected record id and the Detalhar operation type value are encrypted
				// with EncryptUtils before going into the query string, while TabId is sent in
				// plain form.
				ControlUtils.ShowTabCadOperacao(
					consulta.TabPanel.ClientID,
					null,
					"Detalhar",
					Page,
					string.Format("{0}?PrimaryKey={1}&TabId={2}&OperacaoTipo={3}",
						pageVO.Url,
						EncryptUtils.Encrypt(rowSelect.SelectedRecordID),
						consulta.TabPanel.ClientID,
						EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Detalhar))),
					true);
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Registered as a client-callable direct method under this namespace; ShowMask masks the
		/// page while the call runs.
		/// </summary>
		[DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estoque", ShowMask = true)]
		public void menuCancelarLote_Click(bool value)
		{
			// A false value means the user answered No in the confirmation, so nothing is checked
			// or changed.
			if (!value) return;
			try
			{
				RowSelectionModel rowSelect = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

				if (rowSelect.SelectedRows.Count < 1)
				{
					ControlUtils.ShowNotificationError("É necessário selecionar uma linha do grid!", null, 0);
					return;
				}
				if (rowSelect.SelectedRows.Count > 1)
				{
					ControlUtils.ShowNotificationError("É necessário selecionar apenas uma linha do grid!", null, 0);
					return;
				}
				// The empty VO exists only so the lambdas can name property paths. ExpressionList
				// tells GetSelectedEntity which fields of the selected row to fill: operation id,
				// company id, Estado and IsProducaoLote.
				FichaTecnicaProducaoOperacaoVO fichaTecnicaProducaoOperacaoVO = new FichaTecnicaProducaoOperacaoVO();
				FichaTecnicaProducaoOperacaoVO fichaTecnicaVO =
					consulta.GetSelectedEntity<FichaTecnicaProducaoOperacaoVO>(
					ExpressionList.New(
						() => fichaTecnicaProducaoOperacaoVO.ProducaoOperacao.Id,
						() => fichaTecnicaProducaoOperacaoVO.ProducaoOperacao.Empresa.Id,
						() => fichaTecnicaProducaoOperacaoVO.Estado,
						() => fichaTecnicaProducaoOperacaoVO.IsProducaoLote)
					);

				// Early validation: only a row whose Estado is Valida and that is a batch
				// production moves on to the supervisor release step. ConfirmarCancelamento runs
				// the same checks again before it writes anything.
				if (fichaTecnicaVO.Estado != FichaTecnicaOperacaoEstadoEnum.Valida)
					throw new Exception("A Ficha Técnica selecionada já está cancelada.");
				if (!fichaTecnicaVO.IsProducaoLote) throw new Exception("Somente Produções em Lote podem ser canceladas.");

				// Clears any earlier liberation state, then starts a fresh check. The control
				// reaches this page's VerificarLiberacoes and ConfirmarCancelamento through the
				// handlers subscribed in Page_Load.
				OperacaoLiberacaoControl.ClearOperacaoLiberacao();
				OperacaoLiberacaoControl.OnVerificarLiberacoes();
			}
			catch (Exception ex)
			{
				// Errors from the validation throws above reach the user as a notification built
				// from the exception object.
				ControlUtils.ShowNotificationError(ex, null, 0);
			}
		}

		/// <summary>
		/// Evento Load.
		/// </summary>
		/// <param name="sender">Objeto de origem do evento.</param>
		/// <param name="e">Argumento do evento.</param>
		protected override void Page_Load(object sender, EventArgs e)
		{
			// Handlers are attached on every load because OnInit creates a new liberation control
			// for each request. The markup hidden fields are handed to the control so its keys and
			// prefilters are kept on the client between direct events.
			base.Page_Load(sender, e);

			OperacaoLiberacaoControl.LiberacaoAceita += ConfirmarCancelamento;
			OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
			OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
			OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;

			try
			{
				// The consulta receives the master of this page's master, not this page's own
				// master. PrepareGrid and PrepareGridFilters are the callbacks through which
				// consulta asks this page for its columns and filters.
				consulta.Master = (System.Web.UI.MasterPage)Master.Master;
				consulta.PrepareGrid += this.consultaFrmLoad;
				consulta.PrepareGridFilters += consultaPrepareGridFilters;
				consulta.GridPanel.HiddenFilters = HiddenConsultaPreFilters;

			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
		{
			// Every liberation request the control fills gets the same fixed observation text.
			operacaoLiberacao.Observacao = "Cancelar Ficha Técnica";
		}

		protected void VerificarLiberacoes()
		{
			try
			{
				FichaTecnicaProducaoOperacaoVO fichaTecnicaProducaoOperacaoVO = new FichaTecnicaProducaoOperacaoVO();
				// Reads the ids and the packaging description of the selected row. The business
				// method turns them into the liberation requirement that the control then has to
				// satisfy.
				FichaTecnicaProducaoOperacaoVO fichaTecnicaVO =
					consulta.GetSelectedEntity<FichaTecnicaProducaoOperacaoVO>(
					ExpressionList.New(
						() => fichaTecnicaProducaoOperacaoVO.ProducaoOperacao.Id,
						() => fichaTecnicaProducaoOperacaoVO.ProducaoOperacao.Empresa.Id,
						() => fichaTecnicaProducaoOperacaoVO.ProdutoEmbalagem.Descricao)
					);

				OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.ConfirmarCancelarFichaTecnica(fichaTecnicaVO));
			}
			catch
			{
				// The exception is rethrown unchanged, so any failure here goes back to the caller
				// inside the liberation control.
				throw;
			}
		}

		private void ConfirmarCancelamento()
		{
			// The entity manager is disposed by the using block. One transaction covers both the
			// cancellation and the stock recalculation, so either both are committed or the
			// rollback below undoes both.
			using (IEntityManager entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
			{
				try
				{
					entityManager.BeginTransaction();
					FichaTecnicaProducaoOperacaoVO fichaTecnicaProducaoOperacaoVO = new FichaTecnicaProducaoOperacaoVO();
					// The selected row is read again, this time with Data as well, because this
					// handler runs on a later request than the menu click.
					FichaTecnicaProducaoOperacaoVO fichaTecnicaVO =
						consulta.GetSelectedEntity<FichaTecnicaProducaoOperacaoVO>(
						ExpressionList.New(
							() => fichaTecnicaProducaoOperacaoVO.ProducaoOperacao.Id,
							() => fichaTecnicaProducaoOperacaoVO.ProducaoOperacao.Empresa.Id,
							() => fichaTecnicaProducaoOperacaoVO.Data,
							() => fichaTecnicaProducaoOperacaoVO.Estado,
							() => fichaTecnicaProducaoOperacaoVO.IsProducaoLote)
						);
					// These repeat the checks from menuCancelarLote_Click against the freshly read
					// row. A failure throws inside the try block, so the transaction is rolled
					// back.
					if (fichaTecnicaVO.Estado != FichaTecnicaOperacaoEstadoEnum.Valida)
						throw new Exception("A Ficha Técnica selecionada já está cancelada.");
					if (!fichaTecnicaVO.IsProducaoLote) throw new Exception("Somente Produções em Lote podem ser canceladas.");

					// Order matters here. The cancellation, recorded with the logged-in user, goes
					// through the same entity manager first, so the stock calculation that follows
					// runs within the same uncommitted transaction.
					FichaTecnicaProducaoBusiness.CancelarFichaTecnicaProducaoOperacao(entityManager, PageUtils.GetUsuarioLogado(Page), fichaTecnicaVO);
					FichaTecnicaProducaoBusiness.ExecutarCalculoEstoqueFichaTecnicaOperacao(entityManager, fichaTecnicaVO);

					entityManager.CommitTransaction();
					ControlUtils.ShowNotification("Lote cancelado com sucesso", Icon.Accept, 3500);
					// The grid is reloaded only after the commit, so the status icon of the
					// cancelled row switches from the green to the red circle.
					consulta.ReloadGrid();
				}
				catch (Exception ex)
				{
					// Any exception, from the checks, the business calls or the commit, rolls the
					// transaction back before the message is shown.
					entityManager.RollbackTransaction();
					ControlUtils.ShowNotificationError(ex.Message, null, 0);
				}
			}
		}

		void consultaPrepareGridFilters()
		{
			PelnoDex.Domain.Entities.Cadastro.Estoque.FichaTecnicaProducaoOperacaoVW entityInstance = new PelnoDex.Domain.Entities.Cadastro.Estoque.FichaTecnicaProducaoOperacaoVW();
			// The filters are built on the view entity FichaTecnicaProducaoOperacaoVW, the same
			// type consultaFrmLoad uses for the grid query, so filter paths and column paths
			// match.
			consulta.GridPanel.InitFilters(entityInstance);

			consulta.GridPanel.AddFilter(() => entityInstance.ProducaoOperacao.Empresa, "Empresa", true, null, "Empresa", false, null, true);
			// Date and cancellation date use the Equal operator as given here.
			consulta.GridPanel.AddFilter(() => entityInstance.Data, Veltatec.Data.Framework.Enum.OperatorEnum.Equal, "Data");
			consulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem, "Embalagem");
			consulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Descricao, Veltatec.Data.Framework.Enum.OperatorEnum.ILike, "Descrição", true);
			consulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Grupo, "Grupo");
			// IsProducaoLote is given the array { true } as an extra argument, unlike the other
			// filters.
			consulta.GridPanel.AddFilter(() => entityInstance.IsProducaoLote, "Produção Lote?", false, new object[] { true });
			consulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado", false);
			// The cancellation date goes through AddFilterExtra, matching the AddColumnExtra
			// column set up for it in consultaFrmLoad.
			consulta.GridPanel.AddFilterExtra(() => entityInstance.DataCancelamento, Veltatec.Data.Framework.Enum.OperatorEnum.Equal, "D/H Cancelamento");

			// aplica controle por empresa do usuario logado
			Util.EmpresaUtils.ControleGridUsuarioPorEmpresa(consulta.GridPanel);
		}

		private void consultaFrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
		{
			FichaTecnicaProducaoOperacaoVW entityInstance = new FichaTecnicaProducaoOperacaoVW();

			args.GridPanel.SearchConfig.Title = "Ficha Técnica Producao Operação";
			args.GridPanel.SearchConfig.EntityInstance = entityInstance;

			// With AutoLoad on and pagination off, the grid queries as soon as it opens and shows
			// every matching row on one page, newest DataHora first.
			args.GridPanel.StorePrimary.AutoLoad = true;
			args.GridPanel.HasPagination = false;
			args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.DataHora);

			// Estado is mapped twice: here as a 25-pixel icon column with LoadInQuery false, and
			// later as the Situação text column. The renderer casts the raw value to the enum:
			// Valida gives a green circle, Cancelada gives a red circle, and any other value
			// renders empty.
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			{
				Header = "",
				LoadInQuery = false,
				Fixed = true,
				Width = 25,
				Renderer = new DelegateRenderer(
					(object arg) =>
					{
						FichaTecnicaOperacaoEstadoEnum estadoOperacao = (FichaTecnicaOperacaoEstadoEnum)arg;
						if (estadoOperacao == FichaTecnicaOperacaoEstadoEnum.Valida)
						{
							return new ImageRenderer()
							{
								ImageClass = "css-class-icon-GreenCircle",
								Renderer = new EmptyRenderer()
							};
						}
						else if (estadoOperacao == FichaTecnicaOperacaoEstadoEnum.Cancelada)
						{
							return new ImageRenderer()
							{
								ImageClass = "css-class-icon-RedCircle",
								Renderer = new EmptyRenderer()
							};
						}
						return new EmptyRenderer();
					})
			});

			// The renderer casts the cell value straight to bool and draws a green check for true.
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsProducaoLote, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			{
				Sortable = false,
				Header = "Produção Lote?",
				Width = 100,
				Renderer = RendererUtils.GreenCheck(x => (bool)x)
			});
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProducaoOperacao.Empresa.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			{
				Header = "Empresa",
				Width = 80,
				Renderer = new IntegerRenderer(),
				Alignment = Ext.Net.Alignment.Center
			});
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProducaoOperacao.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			{
				Header = "Operação",
				Width = 80,
				Renderer = new IntegerRenderer(),
				Alignment = Ext.Net.Alignment.Center
			});
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			{
				Header = "Embalagem",
				Width = 80,
				Renderer = new IntegerRenderer()
			});
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Descricao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			{
				Header = "Descrição",
				Width = 300,
				Renderer = new TextRenderer()
			});
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeSolicitada, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			{
				Header = "Qtd Solicitada",
				Width = 90,
				Renderer = new DecimalFlexRenderer(),
			});
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataHora, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			{
				Header = "Data/Hora",
				Width = 130,
				Renderer = new DateTimeRenderer()
			});
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Venda, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			{
				Header = "Venda",
				Width = 70,
				Renderer = new IntegerRenderer()
			});
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			{
				Header = "Situação",
				Width = 100,
				Renderer = new EnumRenderer()
			});
			
			// The cancellation date column is added through AddColumnExtra instead of AddColumn.
			ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.DataCancelamento, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
			{
				Header = "Data Cancelamento",
				Width = 130,
				Renderer = new DateTimeRenderer()
			});
			// The master page title is copied from the grid title once the grid has been
			// configured.
			Master.Title = args.GridPanel.SearchConfig.Title;
		}
		#endregion Events

		/// <summary>
		/// Obtém Master.
		/// </summary>
		public new Gui.Master.Pages.WMGenericDefault Master
		{
			// Hides the base Master property with the concrete master type. If the page runs under
			// a different master class, the cast throws InvalidCastException, which breaks
			// Page_Load and consultaFrmLoad because both use this property.
			get { return (Gui.Master.Pages.WMGenericDefault)base.Master; }
		}
	}
}
