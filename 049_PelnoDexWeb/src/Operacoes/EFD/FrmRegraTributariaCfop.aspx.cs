/*
 * Lists, adds and deletes links between a company, a CFOP and a tax rule (RegraTributariaCfopVO)
 * in an Ext.Net grid with a popup entry window. OnInit adds Incluir and Excluir items to the
 * consulta control's actions menu. Page_Load binds the three search fields to the entity's
 * properties and registers the grid-setup, filter and window-button handlers. Incluir clears the
 * window and fills in the logged company. Confirming checks the three choices, rejects duplicates
 * and CFOPs the rule does not assign, and saves in a transaction; Excluir deletes the selected row
 * in its own transaction, and both reload the grid afterwards.
 */
using System;
using System.Web.UI;

using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;

using Ext.Net;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.EFD
{
	public class FrmRegraTributariaCfop : WPGenerica
	{
		/// <summary>
		/// Popup window holding the company, CFOP and rule fields; it is cleared on Incluir and on
		/// Cancel.
		/// </summary>
		protected PWindow windowCfop;
		protected PPanel PPanel12;
		protected Toolbar WindowToolbar;
		protected PButton btnConfirmarCfop;
		protected PButton btnCancelarCfop;
		protected PPanel PPanel13;
		protected CompositeField CompositeField1;
		protected PEntitySearchField txtEmpresa;
		protected PTextBox txtEmpresaDescricao;
		protected CompositeField CompositeField2;
		protected PEntitySearchField txtCfop;
		protected PTextBox txtCfopDescricao;
		protected CompositeField CompositeField3;
		protected PEntitySearchField txtRegraTributaria;
		protected PTextBox txtRegraTributariaDescricao;
		protected BorderLayout layoutPrincipal1;
		protected PPanel PPanel1;
		protected Toolbar Toolbar1;
		protected PButton btnVoltar;
		/// <summary>
		/// Hidden field handed to the grid in Page_Load.
		/// </summary>
		protected PHidden HiddenPreFilters;
		protected UcConsulta consulta;

		protected override void OnPreInit(EventArgs e)
		{
			base.OnPreInit(e);

			// Runs at PreInit, so it is in place before OnInit and Page_Load configure the
			// consulta grid.
			UcGridPanel.SetLockingGridView(this.Context);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			var menuIncluir = new PMenuItem
			{
				ID = "menuIncluir",
				Text = "Incluir",
				IconCls = "css-class-btnIncluir"
			};
			// A DirectEvent makes a server round trip to menuIncluir_Click.
			menuIncluir.DirectEvents.Click.Event += menuIncluir_Click;
			consulta.AddMenuItemAcoes(menuIncluir);

			PMenuItem btnExcluir = new PMenuItem
			{
				ID = "btnExcluir",
				Text = "Excluir",
				IconCls = "css-class-btnExcluir"
			};

			btnExcluir.DirectEvents.Click.Event += menuExcluir_Click;
			// ParameterMode.Raw sends the JavaScript expression unquoted, so the client evaluates
			// the confirmar dialog and its result reaches menuExcluir_Click as
			// ExtraParams["Confirmacao"].
			btnExcluir.DirectEvents.Click.ExtraParams.Add(new Parameter("Confirmacao", "confirmar('Deseja realmente excluir a previsão?')", ParameterMode.Raw));
			consulta.AddMenuItemAcoes(btnExcluir);
		}

		private void menuIncluir_Click(object sender, DirectEventArgs e)
		{
			try
			{
				// Clearing first drops values left over from an earlier insert before the company
				// is prefilled.
				windowCfop.LimpaTodosOsCamposNoContainer();

				EmpresaVO empresaVO = new EmpresaVO();

				// Loads only the Id and name of the logged company; SearchEntity then shows it in
				// txtEmpresa, so entry starts with that company.
				EmpresaVO emp = EntityUtils.GetEntityByCriteria(empresaVO, ExpressionList.New(() => empresaVO.Id, () => empresaVO.PessoaJuridica.Pessoa.NomeRazao), DetachedCriteria.New(() => empresaVO.Id == PageUtils.GetEmpresaLogada(Page).Id));

				txtEmpresa.SearchEntity(emp);

				windowCfop.Show();
			}
			catch (Exception ex)
			{
				ControlUtils.ShowMessageBox(ex);
			}
		}

		private void menuExcluir_Click(object sender, DirectEventArgs e)
		{
			try
			{
				// Convert.ToBoolean accepts "true"/"false"; other text throws FormatException,
				// which the outer catch shows as a message.
				bool confirmacao = Convert.ToBoolean(e.ExtraParams["Confirmacao"]);
				if (!confirmacao) { return; }

				// The using block disposes the manager even when the inner catch rethrows after
				// rollback.
				using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null)) {

					try
					{
						manager.BeginTransaction();

						RegraTributariaCfopVO entity = consulta.GridPanel.GetSelectedEntity<RegraTributariaCfopVO>();
						// With no selected row the throw goes through the inner rollback and then
						// the outer message box, and the grid is not reloaded.
						if (entity == null)
						{
							throw new Exception("É necessário selecionar uma linha do grid!");
						}

						manager.Delete(entity);
						manager.CommitTransaction();
					}
					catch
					{
						manager.RollbackTransaction();
						throw;
					}
				}
				// Reached only after a successful commit.
				consulta.GridPanel.Reload();
				ControlUtils.ShowMessageBox("Cfop excluido com sucesso.");
			}
			catch (Exception ex)
			{
				ControlUtils.ShowMessageBox(ex);
			}
		}

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			try
			{
				RegraTributariaCfopVO entityInstance = new RegraTributariaCfopVO();

				// Each search field is bound to one property of the link entity; ConsultaUrl is
				// the lookup page opened by the shared trigger-click and special-key handlers.
				txtCfop.SetDataColumn(() => entityInstance.Cfop);
				txtCfop.DefaultTextControl = txtCfopDescricao;
				txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
				txtCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
				txtCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

				txtEmpresa.SetDataColumn(() => entityInstance.Empresa);
				txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
				txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
				txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
				txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

				txtRegraTributaria.SetDataColumn(() => entityInstance.RegraTributaria);
				txtRegraTributaria.DefaultTextControl = txtRegraTributariaDescricao;
				txtRegraTributaria.ConsultaUrl = "~/Cadastros/EFD/FrmCad_RegraTributaria.aspx";
				txtRegraTributaria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
				txtRegraTributaria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
				
				// Master.Master is the master page's own master, cast to MasterPage.
				consulta.Master = (MasterPage)Master.Master;
				// consulta calls these back to build the columns and the filters.
				consulta.PrepareGrid += ConsultaFrmLoad;
				consulta.PrepareGridFilters += consulta_PrepareGridFilters;
				consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;

				btnConfirmarCfop.DirectClick += BtnConfirmarCfopClick;
				btnCancelarCfop.DirectClick += BtnCancelarCfopClick;

				// After a rule is picked, focus jumps to the confirm button.
				txtRegraTributaria.SetNextFocusComponent(btnConfirmarCfop);

				if (!IsPostBack)
				{
					// The handler is appended only on the first request, not on postbacks.
					btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
				}
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		private void BtnConfirmarCfopClick(object sender, DirectEventArgs e)
		{
			try
			{
				// Checks run in order company, CFOP, rule; the first missing one gets focus and
				// throws before any transaction is opened.
				EmpresaVO empresa = this.txtEmpresa.GetEntity<EmpresaVO>();
				if (empresa == null)
				{
					this.txtEmpresa.Focus();
					throw new Exception("Selecione uma Empresa.");
				}

				EfdCfopVO cfop = txtCfop.GetEntity<EfdCfopVO>();
				if (cfop == null)
				{
					this.txtCfop.Focus();
					throw new Exception("Selecione um CFOP.");
				}

				RegraTributariaVO regra = txtRegraTributaria.GetEntity<RegraTributariaVO>();
				if (regra == null)
				{
					this.txtRegraTributaria.Focus();
					throw new Exception("Selecione uma Regra Tributária.");
				}

				using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				{

					try
					{
						manager.BeginTransaction();

						RegraTributariaCfopVO entity = new RegraTributariaCfopVO();
						// Looks for a row with the same CFOP, company and rule ids; any hit means
						// the triple already exists.
						var rt = manager.GetAllList(entity, ExpressionList.New(() => entity.Cfop.Id, () => entity.Empresa.Id, () => entity.RegraTributaria.Id), DetachedCriteria.New(() => entity.Cfop.Id == cfop.Id, () => entity.Empresa.Id == empresa.Id, () => entity.RegraTributaria.Id == regra.Id));

						if (rt.Count == 0)
						{
							// The CFOP must be the one the rule assigns for its direction and
							// location, as decided by ValidaInsercao.
							if (ValidaInsercao(cfop, regra))
							{
								entity = new RegraTributariaCfopVO();
								entity.Cfop = cfop;
								entity.Empresa = empresa;
								entity.RegraTributaria = regra;

								manager.Save(entity);
							}
							else
							{
								// Only a message is shown; flow goes on to clear the fields and
								// commit with nothing saved.
								ControlUtils.ShowMessageBox("Regra Tributária não referencia CFOP selecionado.");
							}
						}
						else
						{
							ControlUtils.ShowMessageBox("Registro Já Inserido.");
						}

						// The company is kept while the CFOP and rule are cleared, so several
						// CFOPs can be added for one company in a row.
						this.txtCfop.Clear();
						this.txtCfopDescricao.Clear();
						this.txtRegraTributaria.Clear();
						this.txtRegraTributariaDescricao.Clear();

						manager.CommitTransaction();

						// The grid is reloaded after the commit so it shows the new row.
						consulta.GridPanel.Reload();
						txtEmpresa.Focus();
					}
					catch
					{
						manager.RollbackTransaction();
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				ControlUtils.ShowMessageBox(ex.Message);
			}
		}

		/// <summary>
		/// Picks one of the rule's four CFOP slots from the CFOP's flags and compares ids. Example:
		/// IsEntrada true and IsForaUF false compares against CfopEntrada.Id, so the CFOP passes
		/// only if it is that exact CFOP. A flag value other than true takes the else branch,
		/// meaning saída or inside the state.
		/// </summary>
		private static bool ValidaInsercao(EfdCfopVO cfop, RegraTributariaVO regraTributaria)
		{
			if (cfop.IsEntrada == true)
			{
				if (cfop.IsForaUF == true)
				{
					return cfop.Id == regraTributaria.CfopEntradaFora.Id;
				}
				else
				{
					return cfop.Id == regraTributaria.CfopEntrada.Id;
				}
			}
			else
			{
				if (cfop.IsForaUF == true)
				{
					return cfop.Id == regraTributaria.CfopSaidaFora.Id;
				}
				else
				{
					return cfop.Id == regraTributaria.CfopSaida.Id;
				}
			}

		}

		private void BtnCancelarCfopClick(object sender, DirectEventArgs e)
		{
			// Hiding and clearing together leave the window empty for the next Incluir.
			windowCfop.Hide();
			windowCfop.LimpaTodosOsCamposNoContainer();
		}

		void consulta_PrepareGridFilters()
		{
			RegraTributariaCfopVO entityInstance = new RegraTributariaCfopVO();

			// InitFilters must run before the AddFilter calls, which register filters for company,
			// CFOP and rule.
			consulta.GridPanel.InitFilters(entityInstance);
			consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);
			consulta.GridPanel.AddFilter(() => entityInstance.Cfop, "Cfop", true, null, null, false, null, false);
			consulta.GridPanel.AddFilter(() => entityInstance.RegraTributaria, "Regra Tributária", true, null, null, false, null, false);
		}

		
		/// <summary>
		/// Sets up the grid: title, automatic load, no pagination, ordering by CFOP id, and five
		/// columns of ids and descriptions.
		/// </summary>
		private void ConsultaFrmLoad(ConsultaEventArgs args)
		{
			var entityInstance = new RegraTributariaCfopVO();

			args.GridPanel.SearchConfig.Title = "Regra Tributária Cfop";
			args.GridPanel.SearchConfig.EntityInstance = entityInstance;
			args.GridPanel.StorePrimary.AutoLoad = true;
			args.GridPanel.HasPagination = false;

			args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Cfop.Id);

			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id, new ColumnMetaData { Alignment = Alignment.Left, Sortable = true, Header = "Empresa", Width = 100, Renderer = new IntegerRenderer() });
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cfop.Id, new ColumnMetaData { Alignment = Alignment.Left, Sortable = true, Header = "CFOP", Width = 80, Renderer = new IntegerRenderer() });
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cfop.Descricao, new ColumnMetaData { Width = 300, Header = "Descrição", Renderer = new TextRenderer() });
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.RegraTributaria.Id, new ColumnMetaData { Alignment = Alignment.Left, Sortable = true, Header = "Regra Trib", Width = 100, Renderer = new IntegerRenderer() });
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.RegraTributaria.Descricao, new ColumnMetaData { Width = 200, Header = "Descrição", Renderer = new TextRenderer() });

			// The page title follows the grid title.
			Master.Title = args.GridPanel.SearchConfig.Title;
		}

		/// <summary>
		/// Hides the inherited Master with a typed cast; a master page of any other type makes the
		/// cast throw InvalidCastException, both here and through the Master.Master use in
		/// Page_Load.
		/// </summary>
		public new PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
		{
			get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
		}
	}
}
