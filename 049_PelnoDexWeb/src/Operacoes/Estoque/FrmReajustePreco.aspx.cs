/*
 * Reprices, in bulk, the price-formation rows (FormacaoPrecoVW) of one price table, chosen by
 * product, category, price-range and reference filters. Page_Load wires the lookup fields and
 * buttons. btnFiltrar_Click reloads gridEmbalagens, whose PrepareGridFilters handler turns the
 * same field values into grid pre-filters. btnConfirmar_Click, ValidarValores and
 * ConfirmarRetornoValores form a chain of checks and confirmation dialogs that ends in
 * ReajustarValores. ReajustarValores recalculates each row with TributacaoBusiness and saves it,
 * with a history row, in one transaction. The hidden field hiddenIsEmbalagensFiltradas is the
 * shared state: Filtrar sets it, the product lookups clear it, and the confirm path refuses to run
 * while it is cleared.
 */
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ext.Net;
using PelnoDex.Domain.Enums;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Grade;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Produto;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.Estoque
{
    public partial class FrmReajustePreco : Gui.Web.Pages.WPGenerica
    {
        #region Event Handlers

        /// <summary>
        /// Runs base PreInit first, then hands the current request context to
        /// UcGridPanel.SetLockingGridView. This happens in PreInit, before Page_Load configures
        /// gridEmbalagens.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// The C# event subscriptions and lookup settings are redone on every request, because each
        /// request builds a new page object with its own control instances. Client-side listener
        /// scripts, hidden grade fields and the initial cleared flag are set only on the first
        /// load, inside the IsPostBack check.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The new, empty instance only gives the SetDataColumn lambda a target to describe.
            // The lookup learns its entity type from that expression, and this object never holds
            // data.
            TabelaPrecoVO tabelaPreco = new TabelaPrecoVO();
            this.txtTabelaPreco.SetDataColumn(() => tabelaPreco);
            this.txtTabelaPreco.DefaultTextControl = this.txtTabelaPrecoDescricao;
            this.txtTabelaPreco.ConsultaUrl = "~/Cadastros/Produto/FrmCad_TabelaPreco.aspx";
            // Every lookup shares the same UserControlsExtension handlers for the trigger button
            // and for special keys. Only the binding, the description control and the search page
            // differ from field to field.
            this.txtTabelaPreco.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTabelaPreco.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Any table or product-filter lookup that completes a search clears the filtered flag
            // through OnSearchComplete. Changing such a filter after Filtrar therefore forces a
            // new Filtrar before Confirmar is accepted.
            this.txtTabelaPreco.SearchComplete += OnSearchComplete;

            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            this.txtEmbalagem.SetDataColumn(() => produtoEmbalagem);
            this.txtEmbalagem.Template = Util.RepositoryUtils.Template.ProdutoEmbalagemMarca;
            this.txtEmbalagem.DefaultTextControl = this.txtEmbalagemDescricao;
            this.txtEmbalagem.ConsultaUrl = "~/Cadastros/Produto/FrmCad_ProdutoEmbalagem.aspx";
            this.txtEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtEmbalagem.SearchComplete += OnSearchComplete;

            ProdutoVO produto = new ProdutoVO();
            this.txtProduto.SetDataColumn(() => produto);
            this.txtProduto.Template = Util.RepositoryUtils.Template.ProdutoMarca;
            this.txtProduto.DefaultTextControl = this.txtProdutoDescricao;
            this.txtProduto.ConsultaUrl = "~/Cadastros/Produto/FrmCad_Produto.aspx";
            this.txtProduto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProduto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtProduto.SearchComplete += OnSearchComplete;

            // NCM, Marca, Grupo, SubGrupo, Secao, Familia and Linha bind through properties of the
            // shared produto instance. Each lookup resolves its own entity type from that property
            // path.
            this.txtNCM.SetDataColumn(() => produto.NCM);
            this.txtNCM.DefaultTextControl = this.txtNCMDescricao;
            this.txtNCM.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_NCM.aspx";
            this.txtNCM.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtNCM.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtNCM.SearchComplete += OnSearchComplete;

            this.txtMarca.SetDataColumn(() => produto.Marca);
            this.txtMarca.DefaultTextControl = this.txtMarcaDescricao;
            this.txtMarca.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoMarca.aspx";
            this.txtMarca.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtMarca.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtMarca.SearchComplete += OnSearchComplete;

            this.txtGrupo.SetDataColumn(() => produto.Grupo);
            this.txtGrupo.DefaultTextControl = this.txtGrupoDescricao;
            this.txtGrupo.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoGrupo.aspx";
            this.txtGrupo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtGrupo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtGrupo.SearchComplete += OnSearchComplete;

            this.txtSubGrupo.SetDataColumn(() => produto.SubGrupo);
            this.txtSubGrupo.DefaultTextControl = this.txtSubGrupoDescricao;
            this.txtSubGrupo.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoSubGrupo.aspx";
            this.txtSubGrupo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtSubGrupo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtSubGrupo.SearchComplete += OnSearchComplete;

            this.txtSecao.SetDataColumn(() => produto.Secao);
            this.txtSecao.DefaultTextControl = this.txtSecaoDedscricao;
            this.txtSecao.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoSecao.aspx";
            this.txtSecao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtSecao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtSecao.SearchComplete += OnSearchComplete;

            this.txtFamilia.SetDataColumn(() => produto.Familia);
            this.txtFamilia.DefaultTextControl = this.txtFamiliaDescricao;
            this.txtFamilia.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoFamilia.aspx";
            this.txtFamilia.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtFamilia.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtFamilia.SearchComplete += OnSearchComplete;

            this.txtLinha.SetDataColumn(() => produto.Linha);
            this.txtLinha.DefaultTextControl = this.txtDescLinha;
            this.txtLinha.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoLinha.aspx";
            this.txtLinha.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtLinha.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtLinha.SearchComplete += OnSearchComplete;
            // After a value is picked in Linha, focus moves to the Filtrar button, so a keyboard
            // user can end the filter form and filter at once.
            this.txtLinha.NextComponentFocus = this.btnFiltrar;

            // The four grade lookups, from here to txtGradeColuna, subscribe to no SearchComplete
            // handler. Changing one of them does not clear the filtered flag, unlike the product
            // filters above.
            this.txtGrade.SetDataColumn(() => produtoEmbalagem.GradeLinha.Grade);
            this.txtGrade.DefaultTextControl = this.txtGradeDescricao;
            this.txtGrade.ConsultaUrl = "~/Cadastros/Grade/FrmCad_Grade.aspx";
            this.txtGrade.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtGrade.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            
            this.txtGradeEmbalagemBase.SetDataColumn(() => produtoEmbalagem);
            // The lookup for the grade base packaging lists both Id and Ean as unique-key
            // expressions, while every other lookup here keeps its default key.
            this.txtGradeEmbalagemBase.UniqueKeyExpressionList = ExpressionList.NewList(() => produtoEmbalagem.Id, () => produtoEmbalagem.Ean);
            this.txtGradeEmbalagemBase.DefaultTextControl = this.txtGradeEmbalagemBaseDescricao;
            this.txtGradeEmbalagemBase.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            this.txtGradeEmbalagemBase.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtGradeEmbalagemBase.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            
            this.txtGradeLinha.SetDataColumn(() => produtoEmbalagem.GradeLinha);
            this.txtGradeLinha.DefaultTextControl = this.txtGradeLinhaDescricao;
            this.txtGradeLinha.ConsultaUrl = "~/Cadastros/Grade/FrmCad_GradeLinha.aspx";
            this.txtGradeLinha.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtGradeLinha.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtGradeColuna.SetDataColumn(() => produtoEmbalagem.GradeColuna);
            this.txtGradeColuna.DefaultTextControl = this.txtGradeColunaDescricao;
            this.txtGradeColuna.ConsultaUrl = "~/Cadastros/Grade/FrmCad_GradeColuna.aspx";
            this.txtGradeColuna.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtGradeColuna.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Focus moves from the final sale-price bound to txtGrupo, so keyboard order runs from
            // the price range back into the category filters.
            this.txtPrecoVendaFinal.NextComponentFocus = this.txtGrupo;
            
            // PrepareGrid builds the column set in gridEmbalagens_FrmLoad. PrepareGridFilters
            // rebuilds the pre-filters from the form on each load, so a Reload picks up the
            // current field values.
            this.gridEmbalagens.PrepareGrid += gridEmbalagens_FrmLoad;
            this.gridEmbalagens.HiddenPreFilters = this.HiddenFilters;
            this.gridEmbalagens.PrepareGridFilters += gridEmbalagens_PrepareGridFilters;
            
            // Both buttons are server DirectEvents. btnConfirmar starts the validation chain, and
            // btnFiltrar refreshes the grid and sets the filtered flag.
            this.btnFiltrar.DirectEvents.Click.Event += btnFiltrar_Click;
            this.btnConfirmar.DirectEvents.Click.Event += btnConfirmar_Click;

            // The logged company is read on each request but used below only on the first load, to
            // decide whether the grade fields are shown.
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

            if (!IsPostBack)
            {
                // Without the Confeccoes module the four grade fields are hidden.
                // GetReajustePrecoFiltros and gridEmbalagens_PrepareGridFilters check the same
                // module, so hidden grade fields never add a filter.
                if (!Repository.HasModulo(empresa, "Confeccoes"))
                {
                    this.cpfGrade.Hidden = true;
                    this.cpfGradeEmbalagemBase.Hidden = true;
                    this.cpfGradeLinha.Hidden = true;
                    this.cpfGradeColuna.Hidden = true;
                }

                // Cancel is handled wholly on the client by the script from
                // ControlUtils.GetDestroyParentControl, with no server round trip.
                this.btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // The flag starts cleared, so Confirmar is refused until Filtrar has run at least
                // once.
                this.EmbalagensForamFiltradas(false);

                // The four calculation-mode radios (Sugerido, Percentual, Modificadores, MarkUp)
                // run the client function bloquearComponentes whenever one is checked.
                rdPrecoSugerido.Listeners.Check.Handler += "bloquearComponentes()";
                rdPrecoPercentual.Listeners.Check.Handler += "bloquearComponentes()";
                rdModificadores.Listeners.Check.Handler += "bloquearComponentes()";
                rdMarkUp.Listeners.Check.Handler += "bloquearComponentes()";

                // The script gets the client IDs in the order purchase, sale, wholesale, with the
                // field that fired first. Renaming or reordering these arguments changes what the
                // page script receives.
                this.txtPrecoCompraSugerido.Listeners.KeyUp.Handler += "keypress_compra("
                    + this.txtPrecoCompraSugerido.ClientID + ", "
                    + this.txtPrecoVendaSugerido.ClientID + ", "
                    + this.txtPrecoAtacadoSugerido.ClientID + ")";
                // The sale and wholesale fields of the suggested group both call keypress_venda
                // with the same argument order: wholesale, sale, purchase. The script therefore
                // gets identical arguments whichever of the two fired.
                this.txtPrecoVendaSugerido.Listeners.KeyUp.Handler += "keypress_venda("
                    + this.txtPrecoAtacadoSugerido.ClientID + ", "
                    + this.txtPrecoVendaSugerido.ClientID + ", "
                    + this.txtPrecoCompraSugerido.ClientID + ")";
                this.txtPrecoAtacadoSugerido.Listeners.KeyUp.Handler += "keypress_venda("
                    + this.txtPrecoAtacadoSugerido.ClientID + ", "
                    + this.txtPrecoVendaSugerido.ClientID + ", "
                    + this.txtPrecoCompraSugerido.ClientID + ")";

                // The percentage group repeats the wiring of the suggested group, with the same
                // argument orders, but points at the percentage fields.
                this.txtPrecoCompraPercentual.Listeners.KeyUp.Handler += "keypress_compra("
                    + this.txtPrecoCompraPercentual.ClientID + ", "
                    + this.txtPrecoVendaPercentual.ClientID + ", "
                    + this.txtPrecoAtacadoPercentual.ClientID + ")";
                this.txtPrecoVendaPercentual.Listeners.KeyUp.Handler += "keypress_venda("
                    + this.txtPrecoAtacadoPercentual.ClientID + ",  "
                    + this.txtPrecoVendaPercentual.ClientID + ","
                    + this.txtPrecoCompraPercentual.ClientID + ")";
                this.txtPrecoAtacadoPercentual.Listeners.KeyUp.Handler +=  "keypress_venda("
                    + this.txtPrecoAtacadoPercentual.ClientID + ", "
                    + this.txtPrecoVendaPercentual.ClientID + ", "
                    + this.txtPrecoCompraPercentual.ClientID + ")";
            }
        }

        /// <summary>
        /// Called when a bound lookup finishes a search. It only clears the filtered flag, and a
        /// failure is shown in a message box instead of escaping the event.
        /// </summary>
        private void OnSearchComplete(IEntity entity)
        {
            try
            {
                this.EmbalagensForamFiltradas(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        #endregion Event Handlers

        #region Eventos

        /// <summary>
        /// First step of the confirm chain. It checks the user's IsFormarPreco permission, the
        /// filtered flag and the price table, then counts filtered rows with a zero purchase price.
        /// It either asks the user about those rows or goes straight on to ValidarValores(true).
        /// Exceptions thrown here end in ShowApplicationError.
        /// </summary>
        public void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                TabelaPrecoVO tabelaPreco = new TabelaPrecoVO();
                FormacaoPrecoVW formacaoPrecoVO = new FormacaoPrecoVW();

                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                bool hasPermissaoReajustePreco = PreferenciaUsuarioEstoqueBusiness.IsFormarPreco(PageUtils.GetEmpresaLogada(Page), usuario);

                if (!hasPermissaoReajustePreco)
                {
                    throw new Exception("Este usuário não possui permissão " +
                                                  "para realizar o Reajuste de preço.");
                }

                // The hidden value is read as an integer and turned into a bool.
                // EmbalagensForamFiltradas writes 1 or 0, so anything but 1 means the grid has not
                // been filtered since the last filter change.
                if (!hiddenIsEmbalagensFiltradas.StatelessValue.ToInteger().ToBoolean())
                {
                    ControlUtils.ShowNotificationError("É necessário filtrar as Embalagens antes de " +
                                                       "realizar o Reajuste dos Preços.");
                    return;
                }
                else
                {
                    // The lookup is read here only to require a price table.
                    // GetReajustePrecoFiltros reads it again to build the criteria.
                    tabelaPreco = this.txtTabelaPreco.GetEntity<TabelaPrecoVO>(ExpressionList.New(() => tabelaPreco.Id));

                    if (tabelaPreco == null)
                    {
                        throw new Exception("É obrigatório o preenchimento da Tabela de Preço.");
                    }

                    // The count runs over the same criteria the repricing will use. It therefore
                    // reports zero-price rows among exactly the rows that Confirmar would touch.
                    ReajustePrecoFiltrosResult testeTarefaFiltroResult = GetReajustePrecoFiltros();
                    DetachedCriteria criteria = testeTarefaFiltroResult.DetachedCriteria;

                    // GetReajustePrecoFiltros returns a new DetachedCriteria on each call. Adding
                    // the zero-price condition here does not leak into the criteria that
                    // ReajustarValores builds for itself.
                    criteria.Add(() => formacaoPrecoVO.ProdutoEmbalagem.PrecoCompra == 0.0000M);

                    // Counts FormacaoPrecoVW rows that match the filters and also have a packaging
                    // purchase price of exactly zero.
                    int result = EntityUtils.Count<FormacaoPrecoVW>(formacaoPrecoVO, ExpressionList.New(() => formacaoPrecoVO.ProdutoEmbalagem.Id),
                                                                                 criteria);

                    // Example: if 3 of 50 filtered rows have a zero purchase price, the user is
                    // asked, and a yes calls ValidarValores(true). Those 3 rows are then skipped,
                    // because ReajustarValores loads only rows whose purchase price is not zero.
                    if (result > 0)
                    {
                        MessageUtils.ConfirmYesNo("Produtos inválidos", "Existem produtos com Preço de Compra zerados, esses produtos serão ignorados, deseja continuar?", ValidarValores);
                    }
                    else
                    {
                        // No zero-price rows, so no dialog is needed and validation goes on
                        // directly with consent already given.
                        ValidarValores(true);
                    }
                }

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Exposed as a direct method so the client confirmation dialog can call it back with the
        /// user's answer. It checks the chosen mode against the chosen operation (Acrescentar,
        /// Subtrair or the default overwrite). It either rejects the input, opens a second
        /// confirmation that routes to ConfirmarRetornoValores, or blocks the screen and runs the
        /// repricing directly.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estoque", ShowMask=true)]
        public void ValidarValores(bool value)
        {
            try
            {
                // A false value means the user declined the zero-price dialog. Nothing runs, and
                // no unblock is sent because nothing was blocked.
                if (value)
                {
                    if (this.rdPrecoSugerido.Checked)
                    {
                        // In suggested mode, if both the sale and purchase amounts are zero,
                        // adding or subtracting would change nothing, so it is refused.
                        // Overwriting with zeros is allowed after an extra confirmation.
                        if (txtPrecoVendaSugerido.GetDecimalValue() == 0.0000M && txtPrecoCompraSugerido.GetDecimalValue() == 0.0000M)
                        {
                            if (this.rdAcrescentar.Checked)
                            {
                                throw new Exception("Não é possível realizar um acréscimo com o valor de venda sugerido zerado.");
                            }
                            else if (this.rdSubtrair.Checked)
                            {
                                throw new Exception("Não é possível realizar um decréscimo com o valor de venda sugerido zerado.");
                            }
                            else
                            {
                                MessageUtils.ConfirmYesNo("Confirmar Reajuste de Preço", "O valor de venda sugerido esta zerado, deseja continuar?", ConfirmarRetornoValores, icon: Ext.Net.MessageBox.Icon.QUESTION, yesHandlerBefore: ExtHelper.BlockScreen());
                                return;
                            }
                        }
                        else if (txtPrecoAtacadoSugerido.GetDecimalValue() == 0.0000M)
                        {
                            // Reached when a sale or purchase amount was given but the wholesale
                            // amount is zero. The user is asked whatever the operation. Returning
                            // here leaves the repricing to the dialog's yes answer.
                            MessageUtils.ConfirmYesNo("Confirmar Reajuste de Preço", "O preço de atacado sugerido é zero, deseja continuar?", ConfirmarRetornoValores, icon: Ext.Net.MessageBox.Icon.QUESTION, yesHandlerBefore: ExtHelper.BlockScreen());
                            return;
                        }
                    }
                    else if (this.rdPrecoPercentual.Checked)
                    {
                        if (this.rdMarkUp.Checked)
                        {
                            throw new Exception("Não é possível sobrepor com o valor percentual.");
                        }
                        else if (txtPrecoVendaPercentual.GetDecimalValue() == 0.0000M)
                        {
                        }
                        else if (txtPrecoAtacadoPercentual.GetDecimalValue() == 0.0000M)
                        {
                            // In percentage mode, a zero wholesale percentage asks for
                            // confirmation before going on, with the same early return as the
                            // other dialogs.
                            MessageUtils.ConfirmYesNo("Confirmar Reajuste de Preço", "O percentual de atacado sugerido é zero, deseja continuar?", ConfirmarRetornoValores, icon: Ext.Net.MessageBox.Icon.QUESTION, yesHandlerBefore: ExtHelper.BlockScreen());
                            return;
                        }
                    }
                    else if (this.rdModificadores.Checked)
                    {
                        // The check fires only when all four modifiers are zero. For example,
                        // Lucro 5 with the other three at 0 passes straight through to the
                        // repricing.
                        if (txtCustoFuncionalPercentual.GetDecimalValue() == 0.0000M &&
                            txtComissaoPercentual.GetDecimalValue() == 0.0000M &&
                            txtLucroPercentual.GetDecimalValue() == 0.0000M &&
                            txtLucroAtacadoPercentual.GetDecimalValue() == 0.0000M)
                        {
                            if (this.rdAcrescentar.Checked)
                            {
                                throw new Exception("Não é possível realizar um acréscimo com os valores Custo Funcional, " +
                                                    "Comissão, Lucro e Lucro Atacado zerados.");
                            }
                            else if (this.rdSubtrair.Checked)
                            {
                                throw new Exception("Não é possível realizar um decréscimo com os valores Custo Funcional, " +
                                                    "Comissão, Lucro e Lucro Atacado zerados.");
                            }
                            else
                            {
                                MessageUtils.ConfirmYesNo("Confirmar Reajuste de Preço", "Os valores Custo Funcional, Comissão, " +
                                                          "Lucro e Lucro Atacado estão zerados, deseja continuar?", ConfirmarRetornoValores, icon: Ext.Net.MessageBox.Icon.QUESTION, yesHandlerBefore: ExtHelper.BlockScreen());
                                return;
                            }
                        }
                    }
                    else if (this.rdMarkUp.Checked)
                    {
                        // In markup mode a zero value cannot add or subtract anything, so those
                        // operations are refused. Overwriting with zero asks for confirmation
                        // first.
                        if (txtMarkUp.GetDecimalValue() == 0.0000M)
                        {
                            if (this.rdAcrescentar.Checked)
                            {
                                throw new Exception("Não é possível realizar um acréscimo com o valor de mark up zerado.");
                            }
                            else if (this.rdSubtrair.Checked)
                            {
                                throw new Exception("Não é possível realizar um decréscimo com o valor de mark up zerado.");
                            }
                            else
                            {
                                MessageUtils.ConfirmYesNo("Confirmar Reajuste de Preço", "O valor de mark up esta zerado, deseja continuar?", ConfirmarRetornoValores, icon: Ext.Net.MessageBox.Icon.QUESTION, yesHandlerBefore: ExtHelper.BlockScreen());
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Reached when none of the four mode radios is checked. The catch below
                        // turns this into a message box.
                        throw new Exception("Nenhuma forma de reajuste selecionada.");
                    }

                    // The screen is blocked on the server path too, because
                    // ConfirmarRetornoValores unblocks it when it finishes. The dialog paths do
                    // the same through yesHandlerBefore.
                    ControlUtils.Call(ExtHelper.BlockScreen());
                    ConfirmarRetornoValores(true);
                }
            }
            catch (Exception ex)
            {
                // A validation error unblocks first, so the page is not left masked, and then
                // shows the message.
                ControlUtils.Call(ExtHelper.UnblockScreen());
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Does the actual repricing. ConfirmarRetornoValores is a public direct method, so the
        /// permission, filtered-flag and table checks are repeated here instead of relying on
        /// btnConfirmar_Click. Here they show an error and return instead of throwing.
        /// </summary>
        private void ReajustarValores()
        {
            try
            {
                if (!PreferenciaUsuarioEstoqueBusiness.IsFormarPreco(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(this.Page)))
                {
                    ControlUtils.ShowApplicationError("Este usuário não possui permissão " +
                                                      "para realizar o Reajuste de preço.");
                    return;
                }

                if (!hiddenIsEmbalagensFiltradas.StatelessValue.ToInteger().ToBoolean())
                {
                    ControlUtils.ShowNotificationError("É necessário filtrar as Embalagens antes de " +
                                                       "realizar o Reajuste dos Preços.");
                    return;
                }

                FormacaoPrecoVW formacaoPrecoVW = new FormacaoPrecoVW();
                // The criteria are rebuilt from the field values at the moment of confirmation,
                // not from when Filtrar ran. This is why the product lookups clear the flag
                // whenever they change.
                ReajustePrecoFiltrosResult reajustarPrecoFiltrosResult = GetReajustePrecoFiltros();

                if (reajustarPrecoFiltrosResult.TabelaPreco == null)
                {
                    ControlUtils.ShowApplicationError("É obrigatório o preenchimento da Tabela de Preço.");
                    return;
                }
                DetachedCriteria forcedCitiery = reajustarPrecoFiltrosResult.DetachedCriteria;

                // The entity manager is disposed by the using block. Its single transaction covers
                // the operation record, every repriced row, every packaging purchase-price update
                // and every history row.
                using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        // Rows whose packaging purchase price is zero are left out, which matches
                        // the rows counted and announced in btnConfirmar_Click.
                        forcedCitiery.Add(() => formacaoPrecoVW.ProdutoEmbalagem.PrecoCompra != 0.0000M);

                        // Loads the base column list from FormacaoPrecoBusiness, plus the
                        // packaging purchase price, entry and exit tax-rule fields and the
                        // description. The exit tax-rule fields read by
                        // AtualizarImpostosSaidaPrecoVenda must stay in this list.
                        IList<FormacaoPrecoVW> formacoesPreco = em.GetAllList<FormacaoPrecoVW>(
                            formacaoPrecoVW,
                            
                            FormacaoPrecoBusiness.FormacaoPrecoVWExpressionList.
                                Concat(ExpressionList.New(
                                () => formacaoPrecoVW.ProdutoEmbalagem.PrecoCompra,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.CstIcmsEntrada,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.CstPisEntrada,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.CstCofinsEntrada,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.CstIpiEntrada,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsEntrada,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.AliquotaReducaoIcmsEntrada,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.AliquotaReducaoIcmsStEntrada,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsStCreditoEntrada,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsStEntrada,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.MvaEntrada,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.PautaEntrada,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.AliquotaIpiEntrada, 
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.AliquotaPisEntrada,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.AliquotaCofinsEntrada,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.CstIcmsSaida, 
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.CstPisSaida,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.CstCofinsSaida,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.CstIpiSaida,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.AliquotaSimplesNacionalSaida,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsSaida,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.AliquotaReducaoIcmsSaida,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.AliquotaReducaoIcmsStSaida,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsStCreditoSaida,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsStSaida, 
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.MvaSaida,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.PautaSaida,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.AliquotaIpiSaida,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.AliquotaPisSaida,
                                () => formacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.AliquotaCofinsSaida,
                                () => formacaoPrecoVW.ProdutoEmbalagem.Descricao)),
                            forcedCitiery);
                        
                        EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                        UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                        // All form inputs are read once, before the loop, so every row in this run
                        // is adjusted with the same values. precoInicial comes from the suggested
                        // purchase field.
                        decimal precoInicial = txtPrecoCompraSugerido.GetDecimalValue();
                        decimal precoVendaSugerido = txtPrecoVendaSugerido.GetDecimalValue();
                        decimal precoAtacadoSugerido = txtPrecoAtacadoSugerido.GetDecimalValue();
                        decimal precoCompraPercentual = txtPrecoCompraPercentual.GetDecimalValue();
                        decimal precoVendaPercentual = txtPrecoVendaPercentual.GetDecimalValue();
                        decimal precoAtacadoPercentual = txtPrecoAtacadoPercentual.GetDecimalValue();
                        decimal precoCustoFuncionalPercentual = txtCustoFuncionalPercentual.GetDecimalValue();
                        decimal precoComissaoPercentual = txtComissaoPercentual.GetDecimalValue();
                        decimal precoLucroPercentual = txtLucroPercentual.GetDecimalValue();
                        decimal precoLucroAtacadoPercentual = txtLucroAtacadoPercentual.GetDecimalValue();
                        decimal precoMarkUpPercentual = txtMarkUp.GetDecimalValue();
                        bool isManterCustoFuncional = checkBoxCustoFuncionalPercentual.Checked;
                        bool isManterComissao = checkBoxComissaoPercentual.Checked;
                        bool isManterLucro = checkBoxLucroPercentual.Checked;
                        bool isManterLucroAtacado = checkBoxLucroAtacadoPercentual.Checked;

                        // The reajuste record stores the resolved filter entities and every
                        // entered value, alongside a new operation built by
                        // OperacaoBusiness.GerarOperacao for this company and user.
                        ReajustePrecoOperacaoVO reajustePrecoOperacao = new ReajustePrecoOperacaoVO()
                        {
                            //Cria a nova operação de Reajuste
                            Operacao = PelnoDex.Business.Operacoes.Generic.OperacaoBusiness.GerarOperacao(empresa, usuario, true),

                            TabelaPreco = reajustarPrecoFiltrosResult.TabelaPreco,
                            ProdutoEmbalagem = reajustarPrecoFiltrosResult.ProdutoEmbalagem,
                            Produto = reajustarPrecoFiltrosResult.Produto,
                            NCM = reajustarPrecoFiltrosResult.Ncm,
                            Marca = reajustarPrecoFiltrosResult.Marca,
                            Grupo = reajustarPrecoFiltrosResult.Grupo,
                            SubGrupo = reajustarPrecoFiltrosResult.SubGrupo,
                            Secao = reajustarPrecoFiltrosResult.Secao,
                            Familia = reajustarPrecoFiltrosResult.Familia,
                            Linha = reajustarPrecoFiltrosResult.Linha,
                            CustoFuncionalPercentual = precoCustoFuncionalPercentual,
                            ComissaoPercentual = precoComissaoPercentual,
                            LucroPercentual = precoLucroPercentual,
                            LucroAtacadoPercentual = precoLucroAtacadoPercentual,
                            PrecoCompra = precoInicial,
                            PrecoVenda = precoVendaSugerido,
                            PrecoAtacado = precoAtacadoSugerido,
                            PrecoCompraPercentual = precoCompraPercentual,
                            PrecoVendaPercentual = precoVendaPercentual,
                            PrecoAtacadoPercentual = precoAtacadoPercentual,
                            MarkUpPercentual = precoMarkUpPercentual
                        };

                        // The operation description adds the current local time, formatted as
                        // day/month/year hour:minute.
                        reajustePrecoOperacao.Operacao.Descricao = string.Format("Reajuste de preço - {0:dd/MM/yyyy HH:mm}", DateTime.Now);
                        
                        // Only these three radios set ReajusteTipoOperacao. If none is checked,
                        // the property keeps whatever the new ReajustePrecoOperacaoVO started
                        // with.
                        if (rdSobrepor.Checked)
                        {
                            reajustePrecoOperacao.ReajusteTipoOperacao = ReajusteTipoOperacaoEnum.Sobrepor;
                        }
                        else if (rdAcrescentar.Checked)
                        {
                            reajustePrecoOperacao.ReajusteTipoOperacao = ReajusteTipoOperacaoEnum.Acrescentar;
                        }
                        else if (rdSubtrair.Checked)
                        {
                            reajustePrecoOperacao.ReajusteTipoOperacao = ReajusteTipoOperacaoEnum.Subtrair;
                        }

                        // The operation is saved before the reajuste record that points to it.
                        // Each repriced row then points at that reajuste record in
                        // SalvarFormacaoPreco.
                        em.Save(reajustePrecoOperacao.Operacao);
                        em.Save(reajustePrecoOperacao);

                        // Each row gets its own arguments seeded from its current values.
                        // Optionally its exit tax rates are refreshed, then the chosen mode
                        // changes one group of inputs, and the tax calculation produces the new
                        // prices that are saved.
                        foreach (FormacaoPrecoVW formacaoPreco in formacoesPreco)
                        {
                            // Whatever the chosen mode does not set keeps the defaults from
                            // CriarTributacaoArgs. Those are the current purchase price, the
                            // suggested sale and wholesale fields, and the row's stored
                            // percentages.
                            TributacaoArgs tributacaoArgs = this.CriarTributacaoArgs(em, formacaoPreco);

                            // When checked, the row's exit tax rates are replaced by those of the
                            // packaging's tax rule before the calculation, instead of keeping the
                            // rates stored on the row.
                            if (checkBoxAtualizarImpostosSaidaModificadores.Checked)
                            {
                                AtualizarImpostosSaidaPrecoVenda(tributacaoArgs, formacaoPreco.ProdutoEmbalagem.RegraTributaria);
                            }

                            //Preço sugerido
                            if (rdPrecoSugerido.Checked)
                            {
                                // Suggested plus add: a positive purchase amount is added to the
                                // row's purchase price, for example 10.00 + 2.00 = 12.00.
                                // Otherwise the sale and wholesale amounts are added, for example
                                // 20.00 + 1.50 = 21.50.
                                if (this.rdAcrescentar.Checked)
                                {
                                    if (precoInicial > 0)
                                    {
                                        tributacaoArgs.PrecoInicial = formacaoPreco.PrecoCompra + precoInicial;
                                    }
                                    else
                                    {
                                        tributacaoArgs.PrecoVendaSugerido = formacaoPreco.PrecoVenda + precoVendaSugerido;
                                        tributacaoArgs.PrecoAtacadoSugerido = formacaoPreco.PrecoAtacado + precoAtacadoSugerido;
                                    }
                                }
                                else if (this.rdSubtrair.Checked)
                                {
                                    // Suggested plus subtract works like add, with the amount
                                    // taken away: 10.00 - 2.00 = 8.00. Nothing here bounds the
                                    // result, so 10.00 - 12.00 gives -2.00.
                                    if (precoInicial > 0)
                                    {
                                        tributacaoArgs.PrecoInicial = formacaoPreco.PrecoCompra - precoInicial;
                                    }
                                    else
                                    {
                                        tributacaoArgs.PrecoVendaSugerido = formacaoPreco.PrecoVenda - precoVendaSugerido;
                                        tributacaoArgs.PrecoAtacadoSugerido = formacaoPreco.PrecoAtacado - precoAtacadoSugerido;
                                    }
                                }
                                else
                                {
                                    // The overwrite operation replaces the values instead of
                                    // adjusting them. A positive purchase amount becomes the new
                                    // purchase price; otherwise the entered sale and wholesale
                                    // prices become the suggested prices.
                                    if (precoInicial > 0)
                                    {
                                        tributacaoArgs.PrecoInicial = precoInicial;
                                    }
                                    else
                                    {
                                        tributacaoArgs.PrecoVendaSugerido = precoVendaSugerido;
                                        tributacaoArgs.PrecoAtacadoSugerido = precoAtacadoSugerido;
                                    }
                                }
                            }
                            else if (rdPrecoPercentual.Checked)
                            {
                                // Percentage plus add, with a positive purchase percentage: 10.00
                                // at 5% gives 10.00 + 0.50 = 10.50. The keep-price checkbox then
                                // pins the suggested sale and wholesale prices to the row's
                                // current ones instead of the form fields.
                                if (this.rdAcrescentar.Checked)
                                {
                                    if (precoCompraPercentual > 0)
                                    {
                                        tributacaoArgs.PrecoInicial = formacaoPreco.PrecoCompra + ((formacaoPreco.PrecoCompra * precoCompraPercentual) / 100);
                                        if (checkBoxManterPrecoVendaPrecoSugerido.Checked)
                                        {
                                            tributacaoArgs.PrecoVendaSugerido = formacaoPreco.PrecoVenda;
                                            tributacaoArgs.PrecoAtacadoSugerido = formacaoPreco.PrecoAtacado;
                                        }

                                    }
                                    else
                                    {
                                        // Without a purchase percentage, sale and wholesale each
                                        // rise by their own percentage. For example, 20.00 at 10%
                                        // gives 22.00, and 15.00 at 0% stays 15.00.
                                        tributacaoArgs.PrecoVendaSugerido = formacaoPreco.PrecoVenda + ((formacaoPreco.PrecoVenda * precoVendaPercentual) / 100);
                                        tributacaoArgs.PrecoAtacadoSugerido = formacaoPreco.PrecoAtacado + ((formacaoPreco.PrecoAtacado * precoAtacadoPercentual) / 100);
                                    }
                                }
                                else if (this.rdSubtrair.Checked)
                                {
                                    if (precoCompraPercentual > 0)
                                    {
                                        // Percentage plus subtract lowers the purchase price by
                                        // the percentage: 10.00 at 5% gives 9.50.
                                        tributacaoArgs.PrecoInicial = formacaoPreco.PrecoCompra - ((formacaoPreco.PrecoCompra * precoCompraPercentual) / 100);
                                        if (checkBoxManterPrecoVendaPrecoSugerido.Checked)
                                        {
                                            tributacaoArgs.PrecoVendaSugerido = formacaoPreco.PrecoVenda;
                                            tributacaoArgs.PrecoAtacadoSugerido = formacaoPreco.PrecoAtacado;
                                        }
                                    }
                                    else
                                    {
                                        // Without a purchase percentage, sale and wholesale each
                                        // fall by their own percentage. For example, 20.00 at 10%
                                        // gives 18.00.
                                        tributacaoArgs.PrecoVendaSugerido = formacaoPreco.PrecoVenda - ((formacaoPreco.PrecoVenda * precoVendaPercentual) / 100);
                                        tributacaoArgs.PrecoAtacadoSugerido = formacaoPreco.PrecoAtacado - ((formacaoPreco.PrecoAtacado * precoAtacadoPercentual) / 100);
                                    }
                                }
                                else
                                {
                                    // Thrown inside the transaction, so the inner catch rolls back
                                    // everything saved so far, including the operation record, and
                                    // shows the message.
                                    throw new Exception("Não é possível realizar um sobreposição de porcentagem de valor.");
                                }
                            }

                            //Modificadores
                            else if (rdModificadores.Checked)
                            {
                                // Keeps the row's current sale and wholesale prices as the
                                // suggested ones, instead of the values in the suggested form
                                // fields that CriarTributacaoArgs put there.
                                if (checkBoxManterPrecoVendaModificadores.Checked)
                                {
                                    tributacaoArgs.PrecoVendaSugerido = formacaoPreco.PrecoVenda;
                                    tributacaoArgs.PrecoAtacadoSugerido = formacaoPreco.PrecoAtacado;
                                }

                                // Each modifier changes only when its checkbox is checked. An
                                // unchecked modifier keeps the row's stored percentage. Example:
                                // Lucro stored at 30 with 5 entered and checked gives 35.
                                if (this.rdAcrescentar.Checked)
                                {
                                    if (isManterCustoFuncional)
                                    {
                                        tributacaoArgs.PrecoCustoFuncionalPercentual = formacaoPreco.CustoFuncionalPercentual + precoCustoFuncionalPercentual;
                                    }
                                    if (isManterComissao)
                                    {
                                        tributacaoArgs.PrecoComissaoPercentual = formacaoPreco.ComissaoSaidaPercentual + precoComissaoPercentual;
                                    }
                                    if (isManterLucro)
                                    {
                                        tributacaoArgs.PrecoLucroPercentual = formacaoPreco.LucroPercentual + precoLucroPercentual;
                                    }
                                    if (isManterLucroAtacado)
                                    {
                                        tributacaoArgs.PrecoLucroAtacadoPercentual = formacaoPreco.LucroAtacadoPercentual + precoLucroAtacadoPercentual;
                                    }

                                }
                                else if (this.rdSubtrair.Checked)
                                {
                                    // Subtract lowers each checked modifier by the entered amount:
                                    // Lucro 30 with 5 gives 25. Nothing here bounds the result, so
                                    // it can fall below zero.
                                    if (isManterCustoFuncional)
                                    {
                                        tributacaoArgs.PrecoCustoFuncionalPercentual = formacaoPreco.CustoFuncionalPercentual - precoCustoFuncionalPercentual;
                                    }
                                    if (isManterComissao)
                                    {
                                        tributacaoArgs.PrecoComissaoPercentual = formacaoPreco.ComissaoSaidaPercentual - precoComissaoPercentual;
                                    }
                                    if (isManterLucro)
                                    {
                                        tributacaoArgs.PrecoLucroPercentual = formacaoPreco.LucroPercentual - precoLucroPercentual;
                                    }
                                    if (isManterLucroAtacado)
                                    {
                                        tributacaoArgs.PrecoLucroAtacadoPercentual = formacaoPreco.LucroAtacadoPercentual - precoLucroAtacadoPercentual;
                                    }
                                }
                                else
                                {
                                    // Overwrite sets each checked modifier to the entered value,
                                    // so Lucro 30 with 5 entered becomes 5.
                                    if (isManterCustoFuncional)
                                    {
                                        tributacaoArgs.PrecoCustoFuncionalPercentual = precoCustoFuncionalPercentual;
                                    }
                                    if (isManterComissao)
                                    {
                                        tributacaoArgs.PrecoComissaoPercentual = precoComissaoPercentual;
                                    }
                                    if (isManterLucro)
                                    {
                                        tributacaoArgs.PrecoLucroPercentual = precoLucroPercentual;
                                    }
                                    if (isManterLucroAtacado)
                                    {
                                        tributacaoArgs.PrecoLucroAtacadoPercentual = precoLucroAtacadoPercentual;
                                    }
                                }
                            }
                            else if (rdMarkUp.Checked)
                            {
                                // The flag tells the calculation to derive the price from the
                                // markup. The markup itself is adjusted like the others: 50 + 10 =
                                // 60, 50 - 10 = 40, or set to 10 when overwriting.
                                tributacaoArgs.IsCalcularPrecoPorMarkUp = true;
                                if (this.rdAcrescentar.Checked)
                                {
                                    tributacaoArgs.PrecoMarkUpPercentual = formacaoPreco.MarkUpPercentual + precoMarkUpPercentual;
                                }
                                else if (this.rdSubtrair.Checked)
                                {
                                    tributacaoArgs.PrecoMarkUpPercentual = formacaoPreco.MarkUpPercentual - precoMarkUpPercentual;
                                }
                                else
                                {
                                    tributacaoArgs.PrecoMarkUpPercentual = precoMarkUpPercentual;
                                }
                            }

                            //Calcular Impostos e Encargos na Entrada e Saída
                            TributacaoResult formacaoPrecoResult = TributacaoBusiness.CalcularValores(tributacaoArgs);

                            //Salva as informações da formação de preço
                            SalvarFormacaoPreco(em, usuario, reajustePrecoOperacao, formacaoPreco, formacaoPrecoResult, tributacaoArgs);

                        }

                        // The commit happens only after every row is saved. Any exception in the
                        // loop, from the calculation or a save, rolls back the whole run.
                        em.CommitTransaction();

                        // Reloading re-runs the grid's filter preparation, so the grid shows the
                        // new prices of the repriced rows.
                        this.gridEmbalagens.Reload();
                    }
                    catch (Exception e1)
                    {
                        // Rollback discards the operation, reajuste, row, packaging and history
                        // saves of this run. The error is then shown instead of being rethrown.
                        em.RollbackTransaction();
                        ControlUtils.ShowApplicationError(e1.Message);
                    }
                }
            }
            catch (Exception e2)
            {
                // Errors raised before the transaction are rethrown. When the call came from
                // ValidarValores, its catch unblocks the screen and shows the message.
                throw e2;
            }
        }

       
        /// <summary>
        /// Copies the packaging tax rule's exit rates into the calculation arguments, overwriting
        /// those read from the row. Income tax, CSLL, CPP and the ST credit rate are not set here
        /// and keep their row values.
        /// </summary>
        private void AtualizarImpostosSaidaPrecoVenda(TributacaoArgs tributacaoArgs, RegraTributariaVO regraTributaria)
        {
            tributacaoArgs.PrecoAliquotaSimples = regraTributaria.AliquotaSimplesNacionalSaida;

            tributacaoArgs.PrecoIcmsPercentual = regraTributaria.AliquotaIcmsSaida;
            tributacaoArgs.PrecoReducaoIcmsPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
            tributacaoArgs.PrecoReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsStSaida;
            tributacaoArgs.PrecoIcmsCreditoStPercentual = regraTributaria.AliquotaIcmsStCreditoSaida;
            tributacaoArgs.PrecoIcmsStPercentual = regraTributaria.AliquotaIcmsStSaida;
            tributacaoArgs.PrecoMvaStPercentual = regraTributaria.MvaSaida;
            tributacaoArgs.PrecoPautaValor = regraTributaria.PautaSaida;
            tributacaoArgs.PrecoIpiPercentual = regraTributaria.AliquotaIpiSaida;

            tributacaoArgs.PrecoPisPercentual = regraTributaria.AliquotaPisSaida;
            tributacaoArgs.PrecoCofinsPercentual = regraTributaria.AliquotaCofinsSaida;
        }

        /// <summary>
        /// Reads each filter field and adds an equality condition only when the lookup resolves to
        /// an entity, so an empty field does not narrow the result. The resolved entities go into
        /// the result for the audit record and the grid. A new criteria object is built on every
        /// call.
        /// </summary>
        private ReajustePrecoFiltrosResult GetReajustePrecoFiltros()
        {
            TabelaPrecoVO tabelaPreco = new TabelaPrecoVO();
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            ProdutoVO produto = new ProdutoVO();
            EfdNcmVO ncm = new EfdNcmVO();
            ProdutoMarcaVO marca = new ProdutoMarcaVO();
            ProdutoGrupoVO grupo = new ProdutoGrupoVO();
            ProdutoSubGrupoVO subGrupo = new ProdutoSubGrupoVO();
            ProdutoSecaoVO secao = new ProdutoSecaoVO();
            ProdutoFamiliaVO familia = new ProdutoFamiliaVO();
            ProdutoLinhaVO linha = new ProdutoLinhaVO();
            GradeVO grade = new GradeVO();
            ProdutoEmbalagemVO gradeEmbalagemBase = new ProdutoEmbalagemVO();
            GradeLinhaVO gradeLinha = new GradeLinhaVO();
            GradeColunaVO gradeColuna = new GradeColunaVO();

            FormacaoPrecoVW formacaoPrecoVO = new FormacaoPrecoVW();
            
            ReajustePrecoFiltrosResult result = new ReajustePrecoFiltrosResult();

            DetachedCriteria criteria = DetachedCriteria.New();

            // A missing price table adds no condition here and leaves TabelaPreco null. The
            // callers check for null and refuse to run.
            tabelaPreco = this.txtTabelaPreco.GetEntity<TabelaPrecoVO>(ExpressionList.New(() => tabelaPreco.Id));

            if (tabelaPreco != null)
            {
                criteria.Add(() => formacaoPrecoVO.TabelaPreco.Id == tabelaPreco.Id);
            }

            result.TabelaPreco = tabelaPreco;

            produtoEmbalagem = this.txtEmbalagem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagem.Id));

            if (produtoEmbalagem != null)
            {
                criteria.Add(() => formacaoPrecoVO.ProdutoEmbalagem.Id == produtoEmbalagem.Id);
            }

            result.ProdutoEmbalagem = produtoEmbalagem;

            produto = this.txtProduto.GetEntity<ProdutoVO>(ExpressionList.New(() => produto.Id));

            if (produto != null)
            {
                criteria.Add(() => formacaoPrecoVO.ProdutoEmbalagem.Produto.Id == produto.Id);
            }

            result.Produto = produto;
            
            ncm = this.txtNCM.GetEntity<EfdNcmVO>(ExpressionList.New(() => ncm.Id));

            if (ncm != null)
            {
                criteria.Add(() => formacaoPrecoVO.ProdutoEmbalagem.Produto.NCM.Id == ncm.Id);
            }

            result.Ncm = ncm;

            marca = this.txtMarca.GetEntity<ProdutoMarcaVO>(ExpressionList.New(() => marca.Id));

            if (marca != null)
            {
                criteria.Add(() => formacaoPrecoVO.ProdutoEmbalagem.Produto.Marca.Id == marca.Id);
            }

            result.Marca = marca;

            grupo = this.txtGrupo.GetEntity<ProdutoGrupoVO>(ExpressionList.New(() => grupo.Id));

            if (grupo != null)
            {
                criteria.Add(() => formacaoPrecoVO.ProdutoEmbalagem.Produto.Grupo.Id == grupo.Id);
            }

            result.Grupo = grupo;

            subGrupo = this.txtSubGrupo.GetEntity<ProdutoSubGrupoVO>(ExpressionList.New(() => subGrupo.Id));

            if (subGrupo != null)
            {
                criteria.Add(() => formacaoPrecoVO.ProdutoEmbalagem.Produto.SubGrupo.Id == subGrupo.Id);
            }

            result.SubGrupo = subGrupo;

            secao = this.txtSecao.GetEntity<ProdutoSecaoVO>(ExpressionList.New(() => secao.Id));

            if (secao != null)
            {
                criteria.Add(() => formacaoPrecoVO.ProdutoEmbalagem.Produto.Secao.Id == secao.Id);
            }

            result.Secao = secao;

            familia = this.txtFamilia.GetEntity<ProdutoFamiliaVO>(ExpressionList.New(() => familia.Id));

            if (familia != null)
            {
                criteria.Add(() => formacaoPrecoVO.ProdutoEmbalagem.Produto.Familia.Id == familia.Id);
            }

            result.Familia = familia;

            linha = this.txtLinha.GetEntity<ProdutoLinhaVO>(ExpressionList.New(() => linha.Id));

            if (linha != null)
            {
                criteria.Add(() => formacaoPrecoVO.ProdutoEmbalagem.Produto.Linha.Id == linha.Id);
            }

            result.Linha = linha;

            // A bound of zero or less adds no condition. For example, an initial bound of 10 with
            // a final bound of 0 keeps only rows whose sale price is at least 10.
            decimal precoVendaInicial = this.txtPrecoVendaInicial.GetDecimalValue();

            if (precoVendaInicial > 0)
            {
                criteria.Add(() => formacaoPrecoVO.PrecoVenda >= precoVendaInicial);
            }

            decimal precoVendaFinal = this.txtPrecoVendaFinal.GetDecimalValue();

            if (precoVendaFinal > 0)
            {
                criteria.Add(() => formacaoPrecoVO.PrecoVenda <= precoVendaFinal);
            }

            decimal precoCompraInicial = this.txtPrecoCompraInicial.GetDecimalValue();

            if (precoCompraInicial > 0)
            {
                criteria.Add(() => formacaoPrecoVO.PrecoCompra >= precoCompraInicial);
            }

            decimal precoCompraFinal = this.txtPrecoCompraFinal.GetDecimalValue();

            if (precoCompraFinal > 0)
            {
                criteria.Add(() => formacaoPrecoVO.PrecoCompra <= precoCompraFinal);
            }

            // An empty reference adds no condition. Any other text is matched with IsLike on the
            // row's reference and stored in the result for the grid filters.
            string referencia = this.txtReferencia.Text;

            if (!StringUtils.IsEmpty(referencia))
            {
                criteria.Add(() => formacaoPrecoVO.Referencia.IsLike(referencia));
            }

            result.Referencia = referencia;

            EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

            // The grade filters are read only for companies with the Confeccoes module, as in
            // Page_Load. Otherwise the Grade fields of the result stay null.
            if (Repository.HasModulo(empresa, "Confeccoes"))
            {
                grade = this.txtGrade.GetEntity<GradeVO>(ExpressionList.New(() => grade.Id));

                if (grade != null)
                {
                    criteria.Add(() => formacaoPrecoVO.ProdutoEmbalagem.GradeLinha.Grade.Id == grade.Id);
                }

                result.Grade = grade;
                
                gradeEmbalagemBase = this.txtGradeEmbalagemBase.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => gradeEmbalagemBase.Id));

                if (gradeEmbalagemBase != null)
                {
                    criteria.Add(() => formacaoPrecoVO.ProdutoEmbalagem.ProdutoEmbalagemGradeBase.Id == gradeEmbalagemBase.Id);
                }

                result.GradeEmbalagemBase = gradeEmbalagemBase;
                
                gradeLinha = this.txtGradeLinha.GetEntity<GradeLinhaVO>(ExpressionList.New(() => gradeLinha.Id));

                if (gradeLinha != null)
                {
                    criteria.Add(() => formacaoPrecoVO.ProdutoEmbalagem.GradeLinha.Id == gradeLinha.Id);
                }

                result.GradeLinha = gradeLinha;
                
                gradeColuna = this.txtGradeColuna.GetEntity<GradeColunaVO>(ExpressionList.New(() => gradeColuna.Id));

                if (gradeColuna != null)
                {
                    criteria.Add(() => formacaoPrecoVO.ProdutoEmbalagem.GradeColuna.Id == gradeColuna.Id);
                }

                result.GradeColuna = gradeColuna;
            }

            result.DetachedCriteria = criteria;

            return result;
        }

        /// <summary>
        /// Target of every confirmation dialog, and also called directly by ValidarValores. It
        /// reprices only when value is true, then unblocks the screen, which was blocked before
        /// either path reached it.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estoque", ShowMask=true)]
        public void ConfirmarRetornoValores(bool value)
        {
            if (value)
            {
                this.ReajustarValores();
            }

            ControlUtils.Call(ExtHelper.UnblockScreen());
        }


        /// <summary>
        /// Writes the calculation onto the row. The tax percentages entered come from the
        /// arguments, the computed amounts and prices come from the result, and the row is stamped
        /// with user, time and reajuste. If the purchase price changed it is pushed to the
        /// packaging, and a history copy is saved in the same transaction.
        /// </summary>
        private void SalvarFormacaoPreco(IEntityManager em, UsuarioVO usuario, ReajustePrecoOperacaoVO reajustePrecoOperacao, 
                                         FormacaoPrecoVO formacaoPreco, TributacaoResult formacaoPrecoResult,
                                         TributacaoArgs tributacaoArgs)
        {
            //Impostos - Argumentos
            formacaoPreco.FreteValorEntradaPercentual = formacaoPrecoResult.ImpostoFretePercentual;
            // Freight, other-expenses and discount percentages come from the result, while the
            // remaining rates in this block come from the arguments that were fed into the
            // calculation.
            formacaoPreco.OutrasDespesasEntradaPercentual = formacaoPrecoResult.ImpostoOutrasDespesasPercentual;
            formacaoPreco.DescontoValorEntradaPercentual = formacaoPrecoResult.ImpostoDescontosPercentual;
            formacaoPreco.AliquotaIcmsEntradaPercentual = tributacaoArgs.ImpostoIcmsPercentual;
            formacaoPreco.AliquotaReducaoIcmsEntradaPercentual = tributacaoArgs.ImpostoReducaoIcmsPercentual;
            formacaoPreco.AliquotaReducaoIcmsStEntradaPercentual = tributacaoArgs.ImpostoReducaoIcmsStPercentual;
            formacaoPreco.AliquotaIcmsStEntradaPercentual = tributacaoArgs.ImpostoIcmsStPercentual;
            formacaoPreco.MvaEntradaPercentual = tributacaoArgs.ImpostoMvaStPercentual;
            formacaoPreco.PautaEntradaValor = tributacaoArgs.ImpostoPautaValor;
            formacaoPreco.AliquotaIpiEntradaPercentual = tributacaoArgs.ImpostoIpiPercentual;
            formacaoPreco.AliquotaPisEntradaPercentual = tributacaoArgs.ImpostoPisPercentual;
            formacaoPreco.AliquotaCofinsEntradaPercentual = tributacaoArgs.ImpostoCofinsPercentual;
            formacaoPreco.AliquotaSimplesSaidaPercentual = tributacaoArgs.PrecoAliquotaSimples;
            formacaoPreco.ImpostoRendaSaidaPercentual = tributacaoArgs.PrecoImpostoRendaPercentual;
            formacaoPreco.AliquotaCsllSaidaPercentual = tributacaoArgs.PrecoCsllPercentual;
            formacaoPreco.AliquotaCppSaidaPercentual = tributacaoArgs.PrecoCppPercentual;
            formacaoPreco.AliquotaIcmsSaidaPercentual = tributacaoArgs.PrecoIcmsPercentual;
            formacaoPreco.AliquotaReducaoIcmsSaidaPercentual = tributacaoArgs.PrecoReducaoIcmsPercentual;
            formacaoPreco.AliquotaReducaoIcmsStSaidaPercentual = tributacaoArgs.PrecoReducaoIcmsStPercentual;
            formacaoPreco.AliquotaIcmsStSaidaPercentual = tributacaoArgs.PrecoIcmsStPercentual;
            formacaoPreco.MvaSaidaPercentual = tributacaoArgs.PrecoMvaStPercentual;
            formacaoPreco.AliquotaIpiSaidaPercentual = tributacaoArgs.PrecoIpiPercentual;
            formacaoPreco.AliquotaPisSaidaPercentual = tributacaoArgs.PrecoPisPercentual;
            formacaoPreco.AliquotaCofinsSaidaPercentual = tributacaoArgs.PrecoCofinsPercentual;

            //Impostos - Resultado
            formacaoPreco.FreteValorEntradaValor = formacaoPrecoResult.ImpostoFreteValor;
            // This block stores the computed amounts, in money, beside the percentages stored
            // above. PautaEntradaValor is again taken from the arguments, not the result.
            formacaoPreco.OutrasDespesasEntradaValor = formacaoPrecoResult.ImpostoOutrasDespesasValor;
            formacaoPreco.DescontoValorEntradaValor = formacaoPrecoResult.ImpostoDescontosValor;
            formacaoPreco.AliquotaIcmsEntradaValor = formacaoPrecoResult.ImpostoIcmsValor;
            formacaoPreco.AliquotaReducaoIcmsEntradaValor = formacaoPrecoResult.ImpostoReducaoIcmsValor;
            formacaoPreco.AliquotaReducaoIcmsStEntradaValor = formacaoPrecoResult.ImpostoReducaoIcmsStValor;
            formacaoPreco.AliquotaIcmsStEntradaValor = formacaoPrecoResult.ImpostoIcmsStValor;
            formacaoPreco.MvaEntradaValor = formacaoPrecoResult.ImpostoMvaStValor;
            formacaoPreco.PautaEntradaValor = tributacaoArgs.ImpostoPautaValor;
            formacaoPreco.AliquotaIpiEntradaValor = formacaoPrecoResult.ImpostoIpiValor;
            formacaoPreco.AliquotaPisEntradaValor = formacaoPrecoResult.ImpostoPisValor;
            formacaoPreco.AliquotaCofinsEntradaValor = formacaoPrecoResult.ImpostoCofinsValor;
            // The cost price computed by the calculation replaces the stored one.
            formacaoPreco.PrecoCusto = formacaoPrecoResult.PrecoCusto;

            //Preços Tributados de Venda - Resultado
            formacaoPreco.AliquotaSimplesSaidaValor = formacaoPrecoResult.PrecoSimplesValor;
            formacaoPreco.ImpostoRendaSaidaValor = formacaoPrecoResult.ImpostoRendaValor;
            formacaoPreco.AliquotaCsllSaidaValor = formacaoPrecoResult.CsllValor;
            formacaoPreco.AliquotaCppSaidaValor = formacaoPrecoResult.CppValor;
            formacaoPreco.AliquotaIcmsSaidaValor = formacaoPrecoResult.PrecoIcmsValor;
            formacaoPreco.AliquotaReducaoIcmsSaidaValor = formacaoPrecoResult.PrecoReducaoIcmsValor;
            formacaoPreco.AliquotaIpiSaidaValor = formacaoPrecoResult.PrecoIpiValor;
            formacaoPreco.AliquotaPisSaidaValor = formacaoPrecoResult.PrecoPisValor;
            formacaoPreco.AliquotaCofinsSaidaValor = formacaoPrecoResult.PrecoCofinsValor;

            //Componentes de Custo/Venda - Resultado
            formacaoPreco.CustoFuncionalValor = formacaoPrecoResult.CustoFuncionalValor;
            // Operating-cost and commission percentages are stored from the arguments. Profit and
            // wholesale-profit percentages are stored from the result, so for those two the
            // calculated value wins over what was entered.
            formacaoPreco.CustoFuncionalPercentual = tributacaoArgs.PrecoCustoFuncionalPercentual;
            formacaoPreco.ComissaoSaidaValor = formacaoPrecoResult.ComissaoValor;
            formacaoPreco.ComissaoSaidaPercentual = tributacaoArgs.PrecoComissaoPercentual;
            formacaoPreco.LucroValor = formacaoPrecoResult.LucroValor;
            formacaoPreco.LucroPercentual = formacaoPrecoResult.LucroPercentual;
            formacaoPreco.LucroAtacadoValor = formacaoPrecoResult.LucroAtacadoValor;
            formacaoPreco.LucroAtacadoPercentual = formacaoPrecoResult.LucroAtacadoPercentual;

            //Formação de Preço - Resultado
            formacaoPreco.PrecoEquilibrioFiscal = formacaoPrecoResult.PrecoEquilibrioFiscal;
            formacaoPreco.PrecoEquilibrio = formacaoPrecoResult.PrecoEquilibrio;

            //Formação de Preço - Retorno Cálculo MarkUP
            formacaoPreco.MarkUpPercentual = formacaoPrecoResult.MarkUp;
            // Both markup figures come from the result, so in non-markup modes they are recomputed
            // from the new prices.
            formacaoPreco.MarkUpPrecoCompraPercentual = formacaoPrecoResult.MarkUpPrecoCompra;

            // Preenche o valor inicial, preço de venda e preço de atacado
            //com os seus respectivos valores calculados
            formacaoPreco.PrecoCompra = tributacaoArgs.PrecoInicial;
            // The purchase price is taken from the arguments, as adjusted by the mode, while sale
            // and wholesale come from the calculation result.
            formacaoPreco.PrecoVenda = formacaoPrecoResult.PrecoVenda;
            formacaoPreco.PrecoAtacado = formacaoPrecoResult.PrecoAtacado;

            //Atualiza data e usuario na formação de preco alterada
            formacaoPreco.DataAlteracao = DateTime.Now;
            // Both change dates take the current local time and the last-change user is set. The
            // history row below gets its own timestamp.
            formacaoPreco.DataUltimaAlteracao = DateTime.Now;
            formacaoPreco.UsuarioUltimaAlteracao = usuario;

            // Links the row to this run's reajuste record, so the rows changed by a run can be
            // traced back to it.
            formacaoPreco.ReajustePreco = reajustePrecoOperacao;

            //Atualiza preco de compra na embalagem se houver alteração
            if (formacaoPreco.ProdutoEmbalagem.PrecoCompra != formacaoPreco.PrecoCompra)
            {
                // The packaging purchase price is written only when it differs, and only that
                // property is saved. For example, 10.00 changed to 12.00 updates the packaging,
                // while an unchanged 10.00 skips this save.
                formacaoPreco.ProdutoEmbalagem.PrecoCompra = formacaoPreco.PrecoCompra;
                em.Save(formacaoPreco.ProdutoEmbalagem, () => formacaoPreco.ProdutoEmbalagem.PrecoCompra);
            }

            em.Save(formacaoPreco);

            // The history row is filled from the updated row through ExtendParent, then gets its
            // own time, user and reajuste link. It is saved in the same transaction as the row.
            FormacaoPrecoHistoricoVO formacaoPrecoHistorico = new FormacaoPrecoHistoricoVO();

            formacaoPrecoHistorico.ExtendParent(formacaoPreco);
            formacaoPrecoHistorico.DataHora = DateTime.Now;
            formacaoPrecoHistorico.Usuario = usuario;
            formacaoPrecoHistorico.ReajustePreco = reajustePrecoOperacao;

            em.Save(formacaoPrecoHistorico);
        }

        /// <summary>
        /// Seeds the calculation with the row's current state: the packaging purchase price, the
        /// row's stored percentages and tax rates, and the company's tax regime. The suggested sale
        /// and wholesale prices are taken from the form fields whatever mode is chosen, so the
        /// modes that change them overwrite these defaults.
        /// </summary>
        private TributacaoArgs CriarTributacaoArgs(IEntityManager em, FormacaoPrecoVO formacaoPreco)
        {
            TributacaoArgs tributacaoArgs = new TributacaoArgs();

            tributacaoArgs.PrecoInicial = formacaoPreco.ProdutoEmbalagem.PrecoCompra;
            tributacaoArgs.PrecoVendaSugerido = this.txtPrecoVendaSugerido.GetDecimalValue();
            tributacaoArgs.PrecoAtacadoSugerido = this.txtPrecoAtacadoSugerido.GetDecimalValue();
            tributacaoArgs.PrecoCustoFuncionalPercentual = formacaoPreco.CustoFuncionalPercentual;
            tributacaoArgs.PrecoComissaoPercentual = formacaoPreco.ComissaoSaidaPercentual;
            tributacaoArgs.PrecoLucroPercentual = formacaoPreco.LucroPercentual;
            tributacaoArgs.PrecoLucroAtacadoPercentual = formacaoPreco.LucroAtacadoPercentual;
            tributacaoArgs.ImpostoFreteValor = formacaoPreco.FreteValorEntradaValor;
            tributacaoArgs.ImpostoOutrasDespesasValor = formacaoPreco.OutrasDespesasEntradaValor;
            tributacaoArgs.ImpostoDescontosValor = formacaoPreco.DescontoValorEntradaValor;
            tributacaoArgs.ImpostoIcmsPercentual = formacaoPreco.AliquotaIcmsEntradaPercentual;
            tributacaoArgs.ImpostoReducaoIcmsPercentual = formacaoPreco.AliquotaReducaoIcmsEntradaPercentual;
            tributacaoArgs.ImpostoReducaoIcmsStPercentual = formacaoPreco.AliquotaReducaoIcmsStEntradaPercentual;
            tributacaoArgs.ImpostoIcmsCreditoStPercentual = formacaoPreco.AliquotaIcmsStCreditoEntradaPercentual;
            tributacaoArgs.ImpostoIcmsStPercentual = formacaoPreco.AliquotaIcmsStEntradaPercentual;
            tributacaoArgs.ImpostoMvaStPercentual = formacaoPreco.MvaEntradaPercentual;
            tributacaoArgs.ImpostoPautaValor = formacaoPreco.PautaEntradaValor;
            tributacaoArgs.ImpostoIpiPercentual = formacaoPreco.AliquotaIpiEntradaPercentual;
            tributacaoArgs.ImpostoPisPercentual = formacaoPreco.AliquotaPisEntradaPercentual;
            tributacaoArgs.ImpostoCofinsPercentual = formacaoPreco.AliquotaCofinsEntradaPercentual;
            tributacaoArgs.PrecoAliquotaSimples = formacaoPreco.AliquotaSimplesSaidaPercentual;
            tributacaoArgs.PrecoImpostoRendaPercentual = formacaoPreco.ImpostoRendaSaidaPercentual;
            tributacaoArgs.PrecoCsllPercentual = formacaoPreco.AliquotaCsllSaidaPercentual;
            tributacaoArgs.PrecoCppPercentual = formacaoPreco.AliquotaCppSaidaPercentual;
            tributacaoArgs.PrecoIcmsPercentual = formacaoPreco.AliquotaIcmsSaidaPercentual;
            tributacaoArgs.PrecoReducaoIcmsPercentual = formacaoPreco.AliquotaReducaoIcmsSaidaPercentual;
            tributacaoArgs.PrecoReducaoIcmsStPercentual = formacaoPreco.AliquotaReducaoIcmsStSaidaPercentual;
            tributacaoArgs.PrecoIcmsCreditoStPercentual = formacaoPreco.AliquotaIcmsStCreditoEntradaPercentual;
            tributacaoArgs.PrecoIcmsStPercentual = formacaoPreco.AliquotaIcmsStSaidaPercentual;
            tributacaoArgs.PrecoMvaStPercentual = formacaoPreco.MvaSaidaPercentual;
            tributacaoArgs.PrecoPautaValor = formacaoPreco.PautaSaidaValor;
            tributacaoArgs.PrecoIpiPercentual = formacaoPreco.AliquotaIpiSaidaPercentual;
            tributacaoArgs.PrecoPisPercentual = formacaoPreco.AliquotaPisSaidaPercentual;
            tributacaoArgs.PrecoCofinsPercentual = formacaoPreco.AliquotaCofinsSaidaPercentual;

            //Informa o tipo de regime fiscal da empresa
            tributacaoArgs.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(em, PageUtils.GetEmpresaLogada(this.Page), false).Id;

            return tributacaoArgs;
        }

        #endregion Eventos

        #region Filtros

        /// <summary>
        /// Sets the flag at once, but clears it and throws if no price table is chosen, so
        /// Confirmar stays blocked. Otherwise it reloads the grid and sets the flag again.
        /// </summary>
        public void btnFiltrar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.EmbalagensForamFiltradas(true);

                TabelaPrecoVO tabelaPreco = new TabelaPrecoVO();
                tabelaPreco = this.txtTabelaPreco.GetEntity<TabelaPrecoVO>(ExpressionList.New(() => tabelaPreco.Id));

                if (tabelaPreco == null)
                {
                    this.EmbalagensForamFiltradas(false);
                    throw new Exception("É obrigatório o preenchimento da Tabela de Preço.");
                }

                this.gridEmbalagens.Reload();
                this.EmbalagensForamFiltradas(true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Writes 1 or 0 into the hidden field on the client through SetValueCall.
        /// btnConfirmar_Click and ReajustarValores later read it back through StatelessValue.
        /// </summary>
        private void EmbalagensForamFiltradas(bool isFiltrada)
        {
            this.hiddenIsEmbalagensFiltradas.SetValueCall(isFiltrada.ToInteger());
        }

        /// <summary>
        /// Runs on each grid load. It resets the grid filters, then adds pre-filters from the
        /// current form that repeat the conditions of GetReajustePrecoFiltros, so the grid shows
        /// the rows a repricing would touch. The zero-purchase-price exclusion is not added here.
        /// An error is shown and then rethrown.
        /// </summary>
        private void gridEmbalagens_PrepareGridFilters()
        {
            try
            {
                FormacaoPrecoVW formacaoPreco = new FormacaoPrecoVW();
                this.gridEmbalagens.InitFilters(formacaoPreco, false, false, false);

                // Called only for the resolved lookup entities and the reference. Its criteria
                // object is not used, so the grid filters are built again below.
                ReajustePrecoFiltrosResult reajustePrecoFiltrosResult = GetReajustePrecoFiltros();
                
                if (reajustePrecoFiltrosResult.TabelaPreco != null)
                {
                    this.gridEmbalagens.AddPreFilter(() => formacaoPreco.TabelaPreco.Id, reajustePrecoFiltrosResult.TabelaPreco.Id, true);
                }
                if (reajustePrecoFiltrosResult.ProdutoEmbalagem != null)
                {
                    this.gridEmbalagens.AddPreFilter(() => formacaoPreco.ProdutoEmbalagem.Id, reajustePrecoFiltrosResult.ProdutoEmbalagem.Id, true);
                }
                if (reajustePrecoFiltrosResult.Produto != null)
                {
                    this.gridEmbalagens.AddPreFilter(() => formacaoPreco.ProdutoEmbalagem.Produto.Id, reajustePrecoFiltrosResult.Produto.Id, true);
                }
                if (reajustePrecoFiltrosResult.Ncm != null)
                {
                    this.gridEmbalagens.AddPreFilter(() => formacaoPreco.ProdutoEmbalagem.Produto.NCM.Id, reajustePrecoFiltrosResult.Ncm.Id, true);
                }
                if (reajustePrecoFiltrosResult.Marca != null)
                {
                    this.gridEmbalagens.AddPreFilter(() => formacaoPreco.ProdutoEmbalagem.Produto.Marca.Id, reajustePrecoFiltrosResult.Marca.Id, true);
                }
                if (reajustePrecoFiltrosResult.Grupo != null)
                {
                    this.gridEmbalagens.AddPreFilter(() => formacaoPreco.ProdutoEmbalagem.Produto.Grupo.Id, reajustePrecoFiltrosResult.Grupo.Id, true);
                }
                if (reajustePrecoFiltrosResult.SubGrupo != null)
                {
                    this.gridEmbalagens.AddPreFilter(() => formacaoPreco.ProdutoEmbalagem.Produto.SubGrupo.Id, reajustePrecoFiltrosResult.SubGrupo.Id, true);
                }
                if (reajustePrecoFiltrosResult.Secao != null)
                {
                    this.gridEmbalagens.AddPreFilter(() => formacaoPreco.ProdutoEmbalagem.Produto.Secao.Id, reajustePrecoFiltrosResult.Secao.Id, true);
                }
                if (reajustePrecoFiltrosResult.Familia != null)
                {
                    this.gridEmbalagens.AddPreFilter(() => formacaoPreco.ProdutoEmbalagem.Produto.Familia.Id, reajustePrecoFiltrosResult.Familia.Id, true);
                }
                if (reajustePrecoFiltrosResult.Linha != null)
                {
                    this.gridEmbalagens.AddPreFilter(() => formacaoPreco.ProdutoEmbalagem.Produto.Linha.Id, reajustePrecoFiltrosResult.Linha.Id, true);
                }

                // Uses the same rule as GetReajustePrecoFiltros: a bound of zero or less adds no
                // pre-filter.
                decimal precoVendaInicial = this.txtPrecoVendaInicial.GetDecimalValue();

                if (precoVendaInicial > 0)
                {
                    this.gridEmbalagens.AddPreFilter(() => formacaoPreco.PrecoVenda >= precoVendaInicial);
                }

                decimal precoVendaFinal = this.txtPrecoVendaFinal.GetDecimalValue();

                if (precoVendaFinal > 0)
                {
                    this.gridEmbalagens.AddPreFilter(() => formacaoPreco.PrecoVenda <= precoVendaFinal);
                }

                decimal precoCompraInicial = this.txtPrecoCompraInicial.GetDecimalValue();

                if (precoCompraInicial > 0)
                {
                    this.gridEmbalagens.AddPreFilter(() => formacaoPreco.PrecoCompra >= precoCompraInicial);
                }

                decimal precoCompraFinal = this.txtPrecoCompraFinal.GetDecimalValue();

                if (precoCompraFinal > 0)
                {
                    this.gridEmbalagens.AddPreFilter(() => formacaoPreco.PrecoCompra <= precoCompraFinal);
                }

                // The reference text comes from the filter result rather than being read from the
                // text box again. The result holds the same text.
                if (!StringUtils.IsEmpty(reajustePrecoFiltrosResult.Referencia))
                {
                    this.gridEmbalagens.AddPreFilter(() => formacaoPreco.Referencia.IsLike(reajustePrecoFiltrosResult.Referencia));
                }

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

                // Checks the module again, as Page_Load and GetReajustePrecoFiltros do, so hidden
                // grade fields never filter the grid.
                if (Repository.HasModulo(empresa, "Confeccoes"))
                {
                    if (reajustePrecoFiltrosResult.Grade != null)
                    {
                        this.gridEmbalagens.AddPreFilter(() => formacaoPreco.ProdutoEmbalagem.GradeLinha.Grade.Id, reajustePrecoFiltrosResult.Grade.Id, true);
                    }
                    if (reajustePrecoFiltrosResult.GradeEmbalagemBase != null)
                    {
                        this.gridEmbalagens.AddPreFilter(() => formacaoPreco.ProdutoEmbalagem.ProdutoEmbalagemGradeBase.Id, reajustePrecoFiltrosResult.GradeEmbalagemBase.Id, true);
                    }
                    if (reajustePrecoFiltrosResult.GradeLinha != null)
                    {
                        this.gridEmbalagens.AddPreFilter(() => formacaoPreco.ProdutoEmbalagem.GradeLinha.Id, reajustePrecoFiltrosResult.GradeLinha.Id, true);
                    }
                    if (reajustePrecoFiltrosResult.GradeColuna != null)
                    {
                        this.gridEmbalagens.AddPreFilter(() => formacaoPreco.ProdutoEmbalagem.GradeColuna.Id, reajustePrecoFiltrosResult.GradeColuna.Id, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// Binds the grid to FormacaoPrecoVW and turns off automatic loading, so no rows appear
        /// until Filtrar calls Reload. It then defines the columns in display order.
        /// </summary>
        private void gridEmbalagens_FrmLoad(ConsultaEventArgs args)
        {
            FormacaoPrecoVW entityInstance = new FormacaoPrecoVW();
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            args.GridPanel.StorePrimary.AutoLoad = false;

            // The code column shows the packaging Id, not the row's own key.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Código",
                    Width = 70,
                    Alignment = Alignment.Right,
                    Renderer = (new TextRenderer())
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Descricao,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Embalagem",
                    Width = 300,
                    Alignment = Alignment.Right,
                    Renderer = (new TextRenderer())
                });

            // The purchase-price column shows the packaging's price, the same value
            // ReajustarValores filters on to exclude zero-price rows.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.PrecoCompra,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Pr. Compra",
                    Width = 100,
                    Renderer = (new DoubleRenderer())
                });

            // This is the only column marked Fixed.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CustoFuncionalPercentual,
               new ColumnMetaData
               {
                   Sortable = true,
                   Header = "Custo Func.(%)",
                   Fixed = true,
                   Width = 100,
                   Renderer = (new DecimalFlexRenderer())
               });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ComissaoSaidaPercentual,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Comissão(%)",
                    Width = 100,
                    Renderer = (new DecimalFlexRenderer())
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.LucroPercentual,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Lucro(%)",
                    Width = 70,
                    Renderer = (new DecimalFlexRenderer())
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.LucroAtacadoPercentual,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Lucro At.(%)",
                    Width = 100,
                    Renderer = (new DecimalFlexRenderer())
                });

            // The markup and equilibrium columns show the values that SalvarFormacaoPreco writes
            // from the calculation result, so they change after each repricing.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.MarkUpPercentual,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Mark Up(%)",
                    Width = 100,
                    Renderer = (new DecimalFlexRenderer())
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoEquilibrio,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Pr. Equilíbrio",
                    Width = 100,
                    Renderer = (new DoubleRenderer())
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoAtacado,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Pr. Atac.",
                    Width = 100,
                    Renderer = (new DoubleRenderer())
                });

            // The sale-price column is the last one. After Confirmar reloads the grid, it shows
            // the result of TabelaPreco's repricing.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoVenda,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Pr. Venda",
                    Width = 100,
                    Renderer = (new DoubleRenderer())
                });
        }

        /// <summary>
        /// Retorna o Master/DefaultMaster atual
        /// </summary>
        public new Gui.Master.Pages.WMGenericBase Master
        {
            // Casts the base page's master to WMGenericBase, so callers get the typed master. The
            // cast throws if the page uses a different master type.
            get
            {
                return (Gui.Master.Pages.WMGenericBase)base.Master;
            }
        }

        #endregion Filtros
    }
}
