/*
 * Builds a search screen over supplier invoices (NotaFiscalFornecedorVW) in a grid control called
 * consulta, with an actions menu that works on the selected row. OnPreInit configures the grid and
 * OnInit builds the menu. Page_Load wires the grid's callbacks: ConsultaFrmLoad defines the
 * columns, consulta_PrepareGridFilters defines the filters, and consulta_BeforeExecuteQuery
 * adjusts sorting before each query. Each menu handler reads the selection from consulta, checks
 * the note's state, and then either calls a business method or opens another page in a tab,
 * passing encrypted keys in the query string. Every handler catches its own exceptions and shows
 * the message to the user instead of letting them propagate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Enums.Produto;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Relatorios.Operacoes.NotaFiscal;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Relatorios.Operacoes.NotaFiscal;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Relatorios.Operacoes.NotaFiscal;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Enum;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.Util;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedor : WPGenerica
    {
        #region Life Circle

        /// <summary>
        /// Runs in PreInit, the earliest page stage, so the locking grid setting is applied before
        /// any control runs its Init, the grid control included.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            // The base page's PreInit runs first, so the grid setting below is applied after it.
            base.OnPreInit(e);

            UcGridPanel.SetLockingGridView(this.Context);
        }

        /// <summary>
        /// The menu is rebuilt on every request, postbacks included. This way the handler wired to
        /// each DirectEvent exists again when a click comes back to the server. If an item were
        /// created only on first load, its click would have no server handler to reach.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // The base Init runs before any menu item is added to consulta.
            base.OnInit(e);

            // Menu Acoes
            Ext.Net.MenuItem btnLancarNacional = new Ext.Net.MenuItem();
            btnLancarNacional.ID = "menuLancarNota";
            btnLancarNacional.Text = "Lançar Nota Fiscal";
            btnLancarNacional.IconCls = "css-class-btnIncluir";
            // Each item is attached only to its server handler. Any checks on the selected row
            // happen inside that handler, not in the browser.
            btnLancarNacional.DirectEvents.Click.Event += this.menuLancarNota_DirectClick;
            consulta.AddMenuItemAcoes(btnLancarNacional);

            Ext.Net.MenuItem btnEditar = new Ext.Net.MenuItem();
            btnEditar.ID = "btnEditar";
            btnEditar.Text = "Editar";
            btnEditar.IconCls = "css-class-btnEditar";
            btnEditar.DirectEvents.Click.Event += this.menuEditar_DirectClick;
            consulta.AddMenuItemAcoes(btnEditar);

            Ext.Net.MenuItem btnVisualizar = new Ext.Net.MenuItem();
            btnVisualizar.ID = "btnDetalhar";
            btnVisualizar.Text = "Detalhar";
            btnVisualizar.IconCls = "css-class-btnDetalhar";
            btnVisualizar.DirectEvents.Click.Event += this.menuDetalhar_DirectClick;
            consulta.AddMenuItemAcoes(btnVisualizar);

            PMenuItem menuImportar = new PMenuItem();
            menuImportar.ID = "menuImportar";
            menuImportar.Text = "Importar";
            menuImportar.IconCls = "css-class-icon-RemessaRetorno";
            menuImportar.DirectEvents.Click.Event += this.menuImportar_DirectClick;
			consulta.AddMenuItemAcoes(menuImportar);

			PMenuItem menuConsultarDestinatario = new PMenuItem();
			menuConsultarDestinatario.ID = "menuConsultarDestinatario";
			menuConsultarDestinatario.Text = "Consultar Distribuição DF-e";
			menuConsultarDestinatario.IconCls = "css-class-icon-exportar";
			menuConsultarDestinatario.DirectEvents.Click.Event += this.menuConsultarDestinatario_DirectClick;
			consulta.AddMenuItemAcoes(menuConsultarDestinatario);

			PMenuItem menuConferenciaPedido = new PMenuItem();
			menuConferenciaPedido.ID = "menuConferenciaPedido";
			menuConferenciaPedido.Text = "Conferência Pedido";
			menuConferenciaPedido.IconCls = "css-class-icon-Check-Black";
			menuConferenciaPedido.DirectEvents.Click.Event += this.menuConferenciaPedido_DirectClick;
			consulta.AddMenuItemAcoes(menuConferenciaPedido);
                   
            PMenuItem menuFaturar = new PMenuItem();
			menuFaturar.ID = "menuFaturar";
			menuFaturar.Text = "Faturamento";
			menuFaturar.IconCls = "css-class-icon-confirmar-faturamento";
			menuFaturar.DirectEvents.Click.Event += this.menuFaturar_Click;
			consulta.AddMenuItemAcoes(menuFaturar);

            PMenuItem menuFormacaoPreco = new PMenuItem();
			menuFormacaoPreco.ID = "menuFormacaoPreco";
			menuFormacaoPreco.Text = "Formação de Preço";
			menuFormacaoPreco.IconCls = "css-class-icon-formacao-preco";
			menuFormacaoPreco.DirectEvents.Click.Event += this.menuFormacaoPreco_Click;
			consulta.AddMenuItemAcoes(menuFormacaoPreco);

            PMenuItem menuConfirmarEstoque = new PMenuItem();
			menuConfirmarEstoque.ID = "menuConfirmarEstoque";
			menuConfirmarEstoque.Text = "Confirmar Estoque";
			menuConfirmarEstoque.IconCls = "css-class-confirmar-estoque";
			menuConfirmarEstoque.DirectEvents.Click.Event += this.menuConfirmarEstoque_Click;
			// In Raw mode the parameter value is emitted as a script expression and not as a
			// quoted string. The browser runs the confirmar call at click time and sends its
			// result as "Confirmacao". The handler goes on only when that value arrives as the
			// text "true". String.Format has no arguments here, so it returns the literal
			// unchanged.
			menuConfirmarEstoque.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("Confirmacao", String.Format("confirmar('Deseja realmente confirmar o estoque desta nota?')"), Ext.Net.ParameterMode.Raw));
			consulta.AddMenuItemAcoes(menuConfirmarEstoque);

            PMenuItem menuExportarEtiquetas = new PMenuItem();
			menuExportarEtiquetas.ID = "menuExportarEtiquetas";
			menuExportarEtiquetas.Text = "Exportar Etiquetas";
			menuExportarEtiquetas.IconCls = "css-class-icon-exportar-etiqueta";
			menuExportarEtiquetas.DirectEvents.Click.Event += this.menuExportarEtiquetas_Click;
			consulta.AddMenuItemAcoes(menuExportarEtiquetas);


			PMenuItem menuGerarReclassificacao = new PMenuItem();
			menuGerarReclassificacao.ID = "menuGerarReclassificacao";
			menuGerarReclassificacao.Text = "Gerar Reclassificação";
			menuGerarReclassificacao.IconCls = "css-class-icon-gerar-classificacao";
			menuGerarReclassificacao.DirectEvents.Click.Event += this.menuGerarReclassificacao_Click;
			// Uses the same confirmation mechanism as Confirmar Estoque.
			// menuGerarReclassificacao_Click checks the result before loading anything.
			menuGerarReclassificacao.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("Confirmacao", String.Format("confirmar('Deseja realmente realizar a reclassificação desta nota fiscal?')"), Ext.Net.ParameterMode.Raw));
			consulta.AddMenuItemAcoes(menuGerarReclassificacao);

			PMenuItem menuImprimirEspelho = new PMenuItem();
			menuImprimirEspelho.ID = "menuImprimirEspelho";
			menuImprimirEspelho.Text = "Imprimir DANFE Espelho";
			menuImprimirEspelho.IconCls = "css-class-icon-print";
			// The explicit delegate construction is equivalent to the method-group form used by
			// the other items.
			menuImprimirEspelho.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuImprimirEspelho_Click);
			consulta.AddMenuItemAcoes(menuImprimirEspelho);

			PMenuItem menuCancelar = new PMenuItem();
			menuCancelar.ID = "menuCancelar";
			menuCancelar.Text = "Cancelar";
			menuCancelar.IconCls = "css-class-btnCancelar";
			menuCancelar.DirectEvents.Click.Event += this.menuCancelar_Click;
			// Cancellation is guarded by the same browser confirmation, and menuCancelar_Click
			// checks it first.
			menuCancelar.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("Confirmacao", String.Format("confirmar('Deseja realmente cancelar esta nota fiscal?')"), Ext.Net.ParameterMode.Raw));
			consulta.AddMenuItemAcoes(menuCancelar);

			PMenuItem menuDevolucao = new PMenuItem();
			menuDevolucao.ID = "menuDevolucao";
			menuDevolucao.Text = "Devolução";
			menuDevolucao.IconCls = "css-class-icon-Refund";
			menuDevolucao.DirectEvents.Click.Event += this.menuDevolucao_Click;
			consulta.AddMenuItemAcoes(menuDevolucao);

			PMenuItem menuConferenciaCega = new PMenuItem();
			menuConferenciaCega.ID = "menuConferenciaCega";
			menuConferenciaCega.Text = "Conferência Cega";
			menuConferenciaCega.IconCls = "css-class-icon-Check-Black-Eye";
			menuConferenciaCega.DirectEvents.Click.Event += this.menuConferenciaCega_Click;
			consulta.AddMenuItemAcoes(menuConferenciaCega);

            // Menu Imprimir Registros
            consulta.GridPanel.ImprimiRegistrosAditionalParameters += () => ReportUtils.GetImprimiRegistrosAditionalParameters(this.Page);
            consulta.SetMenuUpload();
        }

		/// <summary>
		/// Opens the blind-check page in Editar mode for the selected note. The note must be
		/// Autorizada or Gerada and must not already have an accepted blind check. All three
		/// query-string values are encrypted before they are added.
		/// </summary>
		private void menuConferenciaCega_Click(object sender, Ext.Net.DirectEventArgs e)
		{
			try
			{
				// GetSelectedEntity returns null when no row is selected, which the next check
				// turns into a message.
				var selectedEntity = consulta.GetSelectedEntity<NotaFiscalFornecedorVO>();

				if (selectedEntity == null)
				{
					throw new Exception("É necessário selecionar uma linha do grid!");
				}

				// Only the Autorizada and Gerada states pass. Any other state throws before the
				// business lookup runs.
				if (selectedEntity.Estado != NotaFiscalFornecedorEstado.Autorizada &&
					selectedEntity.Estado != NotaFiscalFornecedorEstado.Gerada)
				{
					throw new Exception(String.Format("Não é possível formar preço de uma nota não autorizada."));
				}

				// Queries the business layer for an accepted blind check on this note. When one
				// exists, the tab is not opened, so a second check can't be started from this
				// menu.
				if (NotaFiscalFornecedorConferenciaCegaBusiness.HasNotaFiscalFornecedorConferenciaCegaAceita(selectedEntity))
				{
					throw new Exception(String.Format("Já existe uma coferência aceita para essa nota fiscal."));
				}

				// Unlike Editar, this handler also encrypts the TabId value.
				QueryStringArray qs = QueryStringArray.New
				(
					QueryString.New("PrimaryKey", EncryptUtils.Encrypt(selectedEntity.PrimaryKey)),
					QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatString(OperacaoTipoEnum.Editar))),
					QueryString.New("TabId", EncryptUtils.Encrypt(this.consulta.TabPanel.ClientID))
				);

                ControlUtils.AddTab(this.Page, this.consulta.TabPanel.ClientID, null, "Conferência Cega", "~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorConferenciaCegaOperacao.aspx", qs);
			}
			catch (Exception ex)
			{
				// Only the exception message is shown. The stack and exception type are not shown
				// to the user.
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

        /// <summary>
        /// Prints a mirror DANFE for exactly one selected note. The note must hold the process XML
        /// and be of model "55". It reloads the note from the database by the selected key and does
        /// not use the grid row's values.
        /// </summary>
        private void menuImprimirEspelho_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                Ext.Net.RowSelectionModel sm = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                // Count != 1 rejects both an empty selection and a multiple one with the same
                // message.
                if (sm.SelectedRows.Count != 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                // The fresh instance serves only as the template for the property expressions and
                // the key criteria. The loaded entity returned by GetEntityByCriteria replaces it.
                NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
                // XmlProcesso and Modelo.Id are listed for loading, since both are read below.
                notaFiscalFornecedor = EntityUtils.GetEntityByCriteria(notaFiscalFornecedor, ExpressionList.New(() => notaFiscalFornecedor.XmlProcesso,
                    () => notaFiscalFornecedor.Modelo.Id), DetachedCriteria.NewFromKeys<NotaFiscalFornecedorVO>(notaFiscalFornecedor, sm.SelectedRecordID));

                // An empty XmlProcesso fails here, before the model is checked, so a note typed in
                // by hand never reaches the printing step.
                if (StringUtils.IsEmpty(notaFiscalFornecedor.XmlProcesso))
                    throw new Exception("Não é possível imprimir uma nota que não foi importada pelo XML ou pela Consulta de Destinatário.");

                // Model is compared as text, so only the exact code "55" prints. Any other code,
                // empty included, goes to the else branch and throws.
                if (notaFiscalFornecedor.Modelo.Id == "55")
                {
                    // Impressão da Nota
                    NotaFiscalFornecedorReportUtils.PrintDANFEEspelho(this.Page, consulta.TabPanel.ClientID, notaFiscalFornecedor);
                }
                else
                {
                    throw new Exception("Só é possível imprimir DANFE Espelho de Nota Fiscais Eletrônicas (55).");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Given to consulta in Page_Load as its GetOperacaoVO callback, so the grid control can
        /// ask for the selected note's operation. On zero or several selected rows it shows a
        /// message box and returns null instead of throwing, so the caller gets null in those
        /// cases.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {

                Ext.Net.RowSelectionModel sm = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                // Zero and several selected rows get separate messages. The two checks together
                // let exactly one row through.
                if (sm.SelectedRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                if (sm.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                NotaFiscalFornecedorVO entityVO = new NotaFiscalFornecedorVO();
                // Only the Operacao path is requested for loading, since it is the only value this
                // method returns.
                entityVO = EntityUtils.GetEntityByCriteria(entityVO, ExpressionList.New(() => entityVO.Operacao), DetachedCriteria.NewFromKeys(entityVO, sm.SelectedRecordID));
                return entityVO.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
                // The exception is already shown here, so the null return is the only signal the
                // caller gets.
                return null;
            }
        }

		/// <summary>
		/// Creates a return operation for the selected note through the business layer, then opens
		/// the return page on the new record. The note must be Autorizada or Gerada.
		/// </summary>
		private void menuDevolucao_Click(object sender, Ext.Net.DirectEventArgs e)
		{
			try
			{
				var selectedEntity = consulta.GetSelectedEntity<NotaFiscalFornecedorVO>();

				if (selectedEntity == null)
				{
					throw new Exception("É necessário selecionar uma linha do grid!");
				}

				// Same state rule as the other row actions: only Autorizada or Gerada notes can
				// start a return.
				if (selectedEntity.Estado != NotaFiscalFornecedorEstado.Autorizada &&
					selectedEntity.Estado != NotaFiscalFornecedorEstado.Gerada)
				{
					throw new Exception("Não é possível formar preço de uma nota não autorizada.");
				}

				// Called with the logged-in company and user before any tab opens. If it throws,
				// the catch shows the error and no tab is created.
				NotaFiscalFornecedorDevolucaoVO operacaoDevolucao = NotaFiscalFornecedorDevolucaoBusiness.OperacaoDevolucao(
					PageUtils.GetEmpresaVWLogada(Page), PageUtils.GetUsuarioLogado(Page), selectedEntity);

				// The tab id is passed unencrypted in this URL, while the primary key is
				// encrypted.
				string tabId = consulta.TabPanel.ClientID;
                PageVO p = Repository.Paginas["~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorDevolucaoOperacao.aspx"];
				// The PrimaryKey sent is the key of the return record produced above, not the key
				// of the selected note.
				PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacao(tabId, null, "Devolução Nota de Fornecedor", Page, String.Format("{0}?PrimaryKey={1}&TabId={2}", p.Url, EncryptUtils.Encrypt(operacaoDevolucao.PrimaryKey), tabId), true);
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

        /// <summary>
        /// Reclassifies the selected note after the browser confirmation. This is allowed only once
        /// the note's stock has been confirmed. The grid is not reloaded afterwards, unlike after a
        /// cancellation.
        /// </summary>
        private void menuGerarReclassificacao_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Any value other than the exact text "true" ends the handler silently, with no
                // message.
                if (e.ExtraParams["Confirmacao"] != "true")
                    return;

                // GetSelectedId is null when no row is selected, which is turned into the error
                // below.
                string Id = this.consulta.GetSelectedId;
                if (Id == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
                // Only these paths are requested for loading. They include the key, number, stock
                // flag, reclassification key and the company's legal person, which is the data
                // handed to ReclassificarNotaFiscal below.
                notaFiscalFornecedor = EntityUtils.GetEntityByCriteria(notaFiscalFornecedor, ExpressionList.New(() => notaFiscalFornecedor.Chave,
                    () => notaFiscalFornecedor.Numero,
                    () => notaFiscalFornecedor.IsEstoqueConfirmado,
                    () => notaFiscalFornecedor.ReclassificacaoPrimaryKey,
                    () => notaFiscalFornecedor.Empresa.PessoaJuridica.Pessoa), DetachedCriteria.NewFromKeys<NotaFiscalFornecedorVO>(notaFiscalFornecedor, Id));

                // Enforces the order of steps: Confirmar Estoque must succeed before a
                // reclassification can be generated.
                if(!notaFiscalFornecedor.IsEstoqueConfirmado)
                {
                    throw new Exception("Para gerar reclassificações é necessário antes confirmar o estoque desta nota fiscal.");
                }

                UsuarioVO criadoPor = PageUtils.GetUsuarioLogado(this.Page);
                // The logged-in user is recorded as the creator of the reclassification.
                NotaFiscalFornecedorBusiness.ReclassificarNotaFiscal(criadoPor, notaFiscalFornecedor);

                ControlUtils.ShowMessageBox("Nota fiscal reclassificada com sucesso.");
            }
            catch (Exception ex)
            {
                // This overload receives the exception itself rather than just its message, unlike
                // the tab-opening handlers.
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Confirms the stock of the selected note after the browser confirmation. This is allowed
        /// only for notes in the Gerada state that are not yet confirmed.
        /// </summary>
        private void menuConfirmarEstoque_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                if (e.ExtraParams["Confirmacao"] != "true")
                    return;

                string Id = this.consulta.GetSelectedId;
                if (Id == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
                // The confirming user's name and the confirmation time are loaded only so the
                // "already confirmed" message below can show them.
                notaFiscalFornecedor = EntityUtils.GetEntityByCriteria(notaFiscalFornecedor, ExpressionList.New(() => notaFiscalFornecedor.Estado,
                    () => notaFiscalFornecedor.Operacao.Id,
                    () => notaFiscalFornecedor.IsEstoqueConfirmado,
                    () => notaFiscalFornecedor.UsuarioEstoqueConfirmado.Nome,
                    () => notaFiscalFornecedor.DataHoraEstoqueConfirmado,
                    () => notaFiscalFornecedor.DataLancamento), DetachedCriteria.NewFromKeys<NotaFiscalFornecedorVO>(notaFiscalFornecedor, Id));

                // Stricter than the other row actions: an Autorizada note is also rejected here,
                // and only Gerada passes.
                if (notaFiscalFornecedor.Estado != NotaFiscalFornecedorEstado.Gerada)
                {
                    throw new Exception(String.Format("É possível confirmado estoque apenas de notas fiscais com estado Gerada."));
                }

                if (notaFiscalFornecedor.IsEstoqueConfirmado)
                {
                    // The time is formatted as day/month/year followed by 24-hour hours and
                    // minutes, after the user's name in brackets.
                    throw new Exception(String.Format("O estoque desta nota ja foi confirmado por [{0}] em {1:dd/MM/yyyy HH:mm}", notaFiscalFornecedor.UsuarioEstoqueConfirmado.Nome, notaFiscalFornecedor.DataHoraEstoqueConfirmado));
                }

                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                // Runs only after both checks pass, so a note is never confirmed twice through
                // this menu.
                NotaFiscalFornecedorBusiness.ConfirmarEstoque(usuario, notaFiscalFornecedor);
                ControlUtils.ShowMessageBox("Estoque confirmado com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Cancels the selected note after the browser confirmation, then reloads the grid so the
        /// row shows its new state. No state check is made here; the loaded note goes straight to
        /// the business call.
        /// </summary>
        private void menuCancelar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                if (e.ExtraParams["Confirmacao"] != "true")
                    return;

                NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
                // This overload both looks up the selected row and loads the listed paths. These
                // include the operation's company id, which the business call receives with the
                // note.
                notaFiscalFornecedor = this.consulta.GetSelectedEntity<NotaFiscalFornecedorVO>(ExpressionList.New(
                    () => notaFiscalFornecedor.Numero,
                    () => notaFiscalFornecedor.Operacao.Id,
					() => notaFiscalFornecedor.Operacao.Empresa.Id,
					() => notaFiscalFornecedor.DataLancamento));

                if (notaFiscalFornecedor == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                NotaFiscalFornecedorBusiness.CancelarNotaFiscal(notaFiscalFornecedor);

                // The reload comes after the business call, so it runs only when the cancellation
                // did not throw.
                consulta.ReloadGrid();
                ControlUtils.ShowMessageBox("Nota fiscal cancelada com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Opens the label export page for the selected note when it is Autorizada or Gerada. The
        /// PrimaryKey and the TabId are both encrypted.
        /// </summary>
        private void menuExportarEtiquetas_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
                // Only Numero and Estado are requested. The note's PrimaryKey, used for the URL,
                // comes with the selected entity.
                notaFiscalFornecedor = this.consulta.GetSelectedEntity<NotaFiscalFornecedorVO>(ExpressionList.New(
                    () => notaFiscalFornecedor.Numero,
                    () => notaFiscalFornecedor.Estado));

                if (notaFiscalFornecedor == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                if (notaFiscalFornecedor.Estado != NotaFiscalFornecedorEstado.Autorizada &&
                    notaFiscalFornecedor.Estado != NotaFiscalFornecedorEstado.Gerada)
                {
                    throw new Exception("Não é possível exportar etiquetas de uma nota não autorizada.");
                }

                PageVO p = Repository.Paginas["~/Operacoes/NotaFiscal/Fornecedor/FrmExportarEtiqueta.aspx"];
                // Passes the fixed tab identifier "ExportarEtiquetas", whereas several other
                // handlers pass null in that position.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, "ExportarEtiquetas", "Exportar Etiquetas", Page, String.Format("{0}?PrimaryKey={1}&TabId={2}", p.Url, EncryptUtils.Encrypt(notaFiscalFornecedor.PrimaryKey), EncryptUtils.Encrypt(consulta.TabPanel.ClientID)), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the price formation page for the selected note's operation when the note is
        /// Autorizada or Gerada.
        /// </summary>
        private void menuFormacaoPreco_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
                // Operacao.Id and Operacao.Empresa.Id are loaded because the page is keyed by the
                // operation.
                notaFiscalFornecedor = this.consulta.GetSelectedEntity<NotaFiscalFornecedorVO>(ExpressionList.New(
                    () => notaFiscalFornecedor.Operacao.Id,
                    () => notaFiscalFornecedor.Operacao.Empresa.Id,
                    () => notaFiscalFornecedor.Estado));

                if (notaFiscalFornecedor == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                if (notaFiscalFornecedor.Estado != NotaFiscalFornecedorEstado.Autorizada &&
                    notaFiscalFornecedor.Estado != NotaFiscalFornecedorEstado.Gerada)
                {
                    throw new Exception("Não é possível formar preço de uma nota não autorizada.");
                }

                // The URL carries the operation's primary key, not the note's, and no TabId. The
                // page path is a literal here instead of a Repository.Paginas lookup.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, "FormacaoPreco", "Formação de Preço", Page, String.Format("{0}?PrimaryKey={1}", "~/Operacoes/FormacaoPreco/FrmNotaFiscalFornecedorFormacaoPreco.aspx", EncryptUtils.Encrypt(notaFiscalFornecedor.Operacao.PrimaryKey)), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the payables billing page for the selected note with no state check. It passes the
        /// operation key, the note total, the supplier person and the financial operation type, all
        /// encrypted.
        /// </summary>
        private void menuFaturar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                NotaFiscalFornecedorVO notaFiscalFornecedor = this.consulta.GetSelectedEntity<NotaFiscalFornecedorVO>();

                if (notaFiscalFornecedor == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                // The total goes through FormatDecimal and the type through the enum's integer
                // value, so both travel as formatted text before encryption.
                QueryStringArray qs = QueryStringArray.New(
					QueryString.New("TabId", EncryptUtils.Encrypt(this.consulta.TabPanel.ClientID)),
					QueryString.New("Operacao", EncryptUtils.Encrypt(notaFiscalFornecedor.Operacao.PrimaryKey)),
					QueryString.New("ValorTotal", EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(notaFiscalFornecedor.TotalNotaValor))), 
					QueryString.New("TipoOperacaoFinanceira", EncryptUtils.Encrypt(FormaterUtils.FormatInteger(TipoOperacaoFinanceiraEnum.NFFornecedor.ToInteger()))),
					QueryString.New("Pessoa", EncryptUtils.Encrypt(notaFiscalFornecedor.Pessoa.PrimaryKey))
				);

				// The second argument is false here, matching the qs.ToString(false) used by
				// Editar.
				string url = qs.Url("~/Operacoes/FaturamentoPagar/FrmOperacaoRealizarFaturamentoPagar.aspx", false);
				
				PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Faturamento", Page, url, true);
            }
            catch (Exception ex)
            {
				PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Opens the import page in a new tab without using any grid selection. The tab is built by
        /// AddTab and then passed to ControlUtils.Call, rather than opened through
        /// ShowTabCadOperacao.
        /// </summary>
        private void menuImportar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
			{
				// The virtual path is resolved to a client URL with an empty query string.
				string url = ControlUtils.ResolveUrl(this.Page, "~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorImportarSefaz.aspx", "");
				var tabInfo = ControlUtils.AddTab(consulta.TabPanel.ClientID, "Importar Nota Fiscal", "Importar Nota Fiscal", url);
				PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.Call(tabInfo);                
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the DF-e distribution query page in a tab with no selection needed. PageId and
        /// TabId are appended unencrypted.
        /// </summary>
        private void menuConsultarDestinatario_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                PageVO p = Repository.Paginas["~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorConsultarDestinatario.aspx"];
				// The page's Url is resolved against the current page before the query string is
				// added. The registered page id is sent as PageId.
				var tabInfo = ControlUtils.AddTab(consulta.TabPanel.ClientID, "Consultar Destinatário", "Consultar Destinatário", String.Format("{0}?PageId={1}&TabId={2}", ControlUtils.ResolveUrl(Page, p.Url, ""), p.Id, consulta.TabPanel.ClientID));
				PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.Call(tabInfo);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the order-check page for the selected note when it is Autorizada or Gerada,
        /// passing only the encrypted PrimaryKey.
        /// </summary>
        private void menuConferenciaPedido_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
                notaFiscalFornecedor = this.consulta.GetSelectedEntity<NotaFiscalFornecedorVO>(ExpressionList.New(
                    () => notaFiscalFornecedor.Numero,
                    () => notaFiscalFornecedor.Estado));

                if (notaFiscalFornecedor == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                if (notaFiscalFornecedor.Estado != NotaFiscalFornecedorEstado.Autorizada &&
                    notaFiscalFornecedor.Estado != NotaFiscalFornecedorEstado.Gerada)
                {
                    throw new Exception("Não é possível formar preço de uma nota não autorizada.");
                }

                PageVO p = Repository.Paginas["~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorConferenciaPedido.aspx"];
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, "ConferenciaPedido", "Conferência de Pedido", Page, String.Format("{0}?PrimaryKey={1}", p.Url, EncryptUtils.Encrypt(notaFiscalFornecedor.PrimaryKey)), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Needs no selection. It opens the same operation page used by Editar and Detalhar, with
        /// only the tab id and no PrimaryKey or OperacaoTipo.
        /// </summary>
        protected void menuLancarNota_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                PageVO p = Repository.Paginas["~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorOperacao.aspx"];
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Lançar Nota de Fornecedor", Page, String.Format("{0}?TabId={1}", p.Url, consulta.TabPanel.ClientID), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the operation page in Editar mode for the selected row. An empty selection ends
        /// with a message and a return instead of an exception.
        /// </summary>
        protected void menuEditar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                Ext.Net.RowSelectionModel sm = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                // SelectedIndex is negative when no row is selected.
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                NotaFiscalFornecedorVO notaSelecionada = this.consulta.GetSelectedEntity<NotaFiscalFornecedorVO>();

                // This message does not stop the handler: the edit tab still opens after it is
                // shown.
                if (notaSelecionada.IsEstoqueConfirmado)
                {
                    ControlUtils.ShowMessageBox("Esta nota fiscal teve seu estoque anulado.");
                }

                // PrimaryKey and OperacaoTipo are encrypted, while TabId is passed as plain text.
                QueryStringArray qs = QueryStringArray.New(
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(sm.SelectedRecordID)),
                    QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatString(OperacaoTipoEnum.Editar))),
                    QueryString.New("TabId", this.consulta.TabPanel.ClientID)
                );

                PageVO p = Repository.Paginas["~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorOperacao.aspx"];
                // ToString(false) renders the query string that is appended directly to the page
                // URL.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Editar Nota de Fornecedor", Page, p.Url + qs.ToString(false), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Same flow as Editar with OperacaoTipo Detalhar and without the stock check. The tab is
        /// opened through the AddTab overload that takes the page and the query-string array.
        /// </summary>
        protected void menuDetalhar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                Ext.Net.RowSelectionModel sm = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                QueryStringArray qs = QueryStringArray.New(
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(sm.SelectedRecordID)),
                    QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatString(OperacaoTipoEnum.Detalhar))),
                    QueryString.New("TabId", this.consulta.TabPanel.ClientID)
                );

                ControlUtils.AddTab(this.Page, this.consulta.TabPanel.ClientID, null, "Detalhar Nota de Fornecedor", "~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorOperacao.aspx", qs);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region Page

        /// <summary>
        /// Wires the grid's callbacks on every load, postbacks included. Each request gets a new
        /// page instance, so handlers attached on an earlier request are not present.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base Page_Load runs before the wiring and outside this try block, so its
            // exceptions are not caught here.
            base.Page_Load(sender, e);

            try
            {
                // this.Master is the typed property at the end of the class, and its Master is the
                // enclosing master page handed to the grid.
                this.consulta.Master = this.Master.Master;
                this.consulta.PrepareGrid += new ConsultaEventHandler(ConsultaFrmLoad);
                this.consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                this.consulta.GridPanel.BeforeExecuteQuery += consulta_BeforeExecuteQuery;
                // Hands the designer's PHidden field to the grid panel as its hidden pre-filter
                // holder.
                this.consulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;
                // Lets the grid control obtain the selected note's operation through
                // GetOperacaoVO, which returns null on a bad selection.
                this.consulta.GetOperacaoVO += this.GetOperacaoVO;

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Adds a descending Numero sort after any sort on DataEmissao. Notes sharing an emission
        /// date are then ordered by number. For example, two notes on the same date numbered 10 and
        /// 12 list 12 first. The Numero key is appended descending even when the date sort is
        /// ascending.
        /// </summary>
        private void consulta_BeforeExecuteQuery(IEnumerable<string> accessPaths, Veltatec.Data.Framework.Criteria.DetachedCriteria criteria, List<OrderBy> orderBy, int start, int limit)
        {
            NotaFiscalFornecedorVW entityInstance = new NotaFiscalFornecedorVW();
            // Builds the same access-path string the OrderBy entries carry, so the comparison
            // below matches by path.
            string dataEmissaoAccessPath = ExpressionProcessor.GetFullQualifiedAccessPath(() => entityInstance.DataEmissao);
            // A null list or a sort without DataEmissao is left as it is.
            if (orderBy != null && orderBy.Any(x => x.AccessPath == dataEmissaoAccessPath))
            {
                // Added at the end of the list, so it only breaks ties left by the earlier sort
                // keys.
                orderBy.Add(OrderByDesc.New(() => entityInstance.Numero));
            }
        }

        /// <summary>
        /// Declares the grid's search filters over the view's fields, then applies the per-user
        /// company control once all filters exist.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            NotaFiscalFornecedorVW entityInstance = new NotaFiscalFornecedorVW();
            // InitFilters is called before any AddFilter.
            this.consulta.GridPanel.InitFilters(entityInstance, false, false, false);

            // The company filter differs from the others in its label key argument and in a true
            // flag in the eighth position.
            this.consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true, null, false, null);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Cfop, "Cfop", true, null, null, false, null, false, null, false, null);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Chave, "Chave", true, null, null, false, null, false, null, false, null);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Numero, "Número", true, null, null, false, null, false, null, false, null);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Serie, "Série", true, null, null, false, null, false, null, false, null);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Modelo, "Modelo", true, null, null, false, null, false, null, false, null);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Pessoa, "Emitente", true, null, null, false, null, false, null, false, null);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado", false, null, null, false, null, false, null, false, null);
            this.consulta.GridPanel.AddFilter(() => entityInstance.IsEstoqueConfirmado, "Est. Confirmado?", true, null, null, false, null, false, null, false, null);
            // The two date filters use Between, so they take a start and an end value instead of a
            // single value.
            this.consulta.GridPanel.AddFilter(() => entityInstance.DataEmissao, OperatorEnum.Between, "Emissão", false, null, "Emissao", false, null, false);
            this.consulta.GridPanel.AddFilter(() => entityInstance.DataLancamento, OperatorEnum.Between, "Lançamento", false, null, null, false, null, false);

            // Runs after every AddFilter call, including the Empresa filter added above.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(this.consulta.GridPanel);
        }

        #endregion

        #region Consulta

        /// <summary>
        /// Called by the grid to configure the search: the title, the entity instance, no automatic
        /// loading, newest emission date first, and the column set.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            NotaFiscalFornecedorVW entityInstance = new NotaFiscalFornecedorVW();
            args.GridPanel.SearchConfig.Title = "Nota Fiscal de Fornecedor";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            // With AutoLoad off, the store does not fetch rows when it is first rendered.
            args.GridPanel.StorePrimary.AutoLoad = false;
            // Ordenação inicial do grid
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList
            (
                () => entityInstance.DataEmissao
            );

            // Informações das colunas
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo, new ColumnMetaData() { Sortable = false, Header = "", Fixed = true, Width = 25, ConfigLabel = "Anexo", Renderer = new ConditionalRenderer(new ImageRenderer() { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => x != null) }, null);
            // The return icon appears only when the value is the Cancelado state; null shows
            // nothing.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.HasDevolucao, new ColumnMetaData() { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new ConditionalRenderer(new ImageRenderer() { ImageClass = "css-class-icon-Refund", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => { if (x != null) { DevolucaoEstadoEnum y = (DevolucaoEstadoEnum)x; return y == DevolucaoEstadoEnum.Cancelado; } else return false; }) }, null);
            // Each boolean value is passed to NotaFornecedorEstoqueConfirmado, which picks a green
            // or red circle.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsEstoqueConfirmado, new ColumnMetaData { Header = "", Fixed = true, Width = 25, ConfigLabel = "Estoque Confirmado", Renderer = new DelegateRenderer<bool>(NotaFornecedorEstoqueConfirmado) }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id, new ColumnMetaData() { Alignment = Ext.Net.Alignment.Right, Header = "Empresa", Width = 80, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Chave, new ColumnMetaData() { Header = "Chave", Width = 280, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cfop.Id, new ColumnMetaData() { Header = "CFOP", Width = 60, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Modelo.Id, new ColumnMetaData() { Header = "Modelo", Width = 70, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Serie, new ColumnMetaData() { Header = "Série", Width = 50, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Numero, new ColumnMetaData() { Header = "Número", Width = 80, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.Id, new ColumnMetaData() { Header = "Emitente", Width = 80, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.NomeRazao, new ColumnMetaData() { Header = "Emitente Desc.", Width = 300 }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataEmissao, new ColumnMetaData() { Width = 100, Header = "Emissão", Renderer = new DateRenderer() }, null);
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.DataLancamento, new ColumnMetaData() { Width = 100, Header = "Lançamento", Renderer = new DateRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData() { Width = 80, Header = "Estado", Renderer = new EnumRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.TotalNotaValor, new ColumnMetaData() { Width = 100, Header = "Total", Renderer = new DoubleRenderer(), Alignment = Ext.Net.Alignment.Right }, null);
            // Shows the check icon only for a count above zero. For example, 0 renders empty and 3
            // renders the green check.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeFormacao, new ColumnMetaData() { Sortable = false, Fixed = true, Header = "Formado Preço?", ConfigLabel = "Quantidade Formação", Width = 105, Renderer = new ConditionalRenderer(new ImageRenderer() { ImageClass = "css-class-icon-GreenCheck", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => { if ((int)x > 0) { return true; } else return false; }) }, null);
            // Same rule as the price-formation column, applied to the billing count.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeFaturamento, new ColumnMetaData() { Sortable = false, Fixed = true, Header = "Faturado?", ConfigLabel = "Quantidade Faturamento", Width = 70, Renderer = new ConditionalRenderer(new ImageRenderer() { ImageClass = "css-class-icon-confirmar-faturamento", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => { if ((int)x > 0) { return true; } else return false; }) }, null);

            // The master page's title is set from the grid title defined at the top of this
            // method.
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }
		#endregion

		#region Helper 
		/// <summary>
		/// Renderer factory for the stock-confirmed column: true gives a green circle and false a
		/// red one. Each call returns a new ImageRenderer with an EmptyRenderer inside.
		/// </summary>
		public static PelnoDex.Web.UI.Rendering.Renderer NotaFornecedorEstoqueConfirmado(bool estoqueConfirmado)
		{
			if (estoqueConfirmado)
			{
				return new PelnoDex.Web.UI.Rendering.ImageRenderer() { ImageClass = "css-class-icon-GreenCircle", Renderer = new EmptyRenderer() };
			}
			else
				return new PelnoDex.Web.UI.Rendering.ImageRenderer() { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() };
		}

		#endregion

		#region Properties

		/// <summary>
		/// Hides the page's Master with a typed version. The cast throws if the page's master is of
		/// another type. Page_Load and ConsultaFrmLoad both go through this property.
		/// </summary>
		public new PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
        }

        #endregion
    }

}
