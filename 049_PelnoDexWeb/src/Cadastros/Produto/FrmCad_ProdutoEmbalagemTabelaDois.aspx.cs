/*
 * Configures a product-packaging lookup screen that runs inside the WMCadastro master page and
 * works through its shared CadastroConsulta grid and tab panel. Page_Load subscribes the
 * grid-preparation callbacks and builds the action menu, adding some items only when company or
 * user preferences allow them. PrepareGridFiltersAfterXml sets the filters and scopes rows to the
 * logged company, and AfterPrepareGrid sets the columns, ordering and paging. Each action handler
 * reads the selected grid key and looks it up in ProdutoCadastroTabelaDoisVW to get the packaging
 * or product id. It then opens a tab or runs a client call that carries that id encrypted.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Rendering;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq;
using System.Web.UI;

namespace PelnoDex.Web.Cadastros.Produto
{
    public partial class FrmCad_ProdutoEmbalagemTabelaDois : WPCadastro
    {
        #region Properties

        /// <summary>
        /// Hides the base Master so handlers can use WMCadastro members such as CadastroConsulta;
        /// the cast throws InvalidCastException if the page is placed under a different master
        /// type.
        /// </summary>
        public new
        WMCadastro Master
        {
            get
            {
                return (WMCadastro)base.Master;
            }
        }

        #endregion Properties

        #region Event Handlers

        /// <summary>
        /// Event subscriptions and menu items are rebuilt on every request, since server-side
        /// delegates and dynamically added controls do not persist between postbacks.
        /// base.Page_Load runs first so the master's CadastroConsulta is ready before it is used.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += new Action(PrepareGridFiltersAfterXml);
            Master.CadastroConsulta.AferPrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(AfterPrepareGrid);
            Master.CadastroConsulta.GridPanel.DirectEvents.Command.Event += new ComponentDirectEvent.DirectEventHandler(CadastroConsulta_Command);
            // Raw mode makes the browser evaluate record.data.primaryKey for the clicked row, so
            // CadastroConsulta_Command receives that row's key as a string rather than the literal
            // text.
            Master.CadastroConsulta.GridPanel.DirectEvents.Command.ExtraParams.Add(new Ext.Net.Parameter("primaryKey", "record.data.primaryKey", ParameterMode.Raw));

            // emp drives the price-formation check below and usu the stock-adjustment check; both
            // describe the logged session.
            EmpresaVW emp = PageUtils.GetEmpresaVWLogada(this.Page);
            UsuarioVO usu = PageUtils.GetUsuarioLogado(this.Page);

            // The simplified price formation action is offered only when the company's price
            // formation type is SimplificadaTabelaDois.
            FormacaoPrecoTipoEnum paramformacaoPrecoTipo = PreferenciaEmpresaEstoqueBusiness.GetFormacaoPrecoTipo(emp);
            if (paramformacaoPrecoTipo == FormacaoPrecoTipoEnum.SimplificadaTabelaDois)
            {
                PMenuItem menuFormulacaoPrecoSimplificada = new PMenuItem
                {
                    ID = "menuFormulacaoPrecoSimplificada",
                    Text = "Formulação de Preço Simplificada",
                    IconCls = "css-class-btnEditar"
                };
                menuFormulacaoPrecoSimplificada.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuFormulacaoPrecoSimplificada_Click);
                Master.CadastroConsulta.AddMenuItemAcoes(menuFormulacaoPrecoSimplificada);
            }

            // The stock adjustment item appears only when the user's stock preference allows it
            // for the logged company.
            if (PreferenciaUsuarioEstoqueBusiness.IsAjustarEstoque(PageUtils.GetEmpresaLogada(Page), usu))
            {
                PMenuItem menuAjustarEstoque = new PMenuItem
                {
                    ID = "menuAjustarEstoque",
                    Text = "Ajustar Estoque",
                    IconCls = "css-class-btnEditar"
                };
                menuAjustarEstoque.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuAjustarEstoque_Click);
                Master.CadastroConsulta.AddMenuItemAcoes(menuAjustarEstoque);
            }

            // The two attachment items are added together, so a company either gets both upload
            // and view actions or neither.
            if (Repository.HasGED(PageUtils.GetEmpresaLogada(this.Page)))
            {

                PMenuItem menuAnexar = new PMenuItem
                {
                    ID = "menuAnexar",
                    Text = "Anexar Docs e Imagens",
                    IconCls = "css-class-icon-anexar"
                };
                menuAnexar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuAnexar_DirectClick);
                Master.CadastroConsulta.AddMenuItemAcoes(menuAnexar);

                PMenuItem menuUploadAnexos = new PMenuItem
                {
                    ID = "menuExibirAnexos",
                    Text = "Exibir Arquivos",
                    IconCls = "css-class-icon-exibir-anexo"
                };
                menuUploadAnexos.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuExibirAnexos_DirectClick);
                Master.CadastroConsulta.AddMenuItemAcoes(menuUploadAnexos);
            }

            // Duplication is offered unconditionally, unlike the other actions.
            PMenuItem menuDuplicar = new PMenuItem
            {
                ID = "menuDuplicar",
                Text = "Duplicar Produto"
            };
            menuDuplicar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuDuplicar_DirectClick);
            // In Raw mode confirmaDuplicacao(gridClientId) runs in the browser at click time, and
            // only its result is posted as ConfirmaDuplicacao for the handler to read as a
            // boolean.
            menuDuplicar.DirectEvents.Click.ExtraParams.Add(
                    new Ext.Net.Parameter("ConfirmaDuplicacao", string.Format("confirmaDuplicacao('{0}')", Master.CadastroConsulta.GridPanel.ClientID), Ext.Net.ParameterMode.Raw)
                );
            Master.CadastroConsulta.AddMenuItemAcoes(menuDuplicar);
        }

        #endregion Event Handlers

        #region Methods

        /// <summary>
        /// Copies the product behind the selected packaging row and opens the copy in an edit tab.
        /// A "false" confirmation returns silently; any failure, including a confirmation value
        /// Convert.ToBoolean cannot parse, is shown through the catch as a message box.
        /// </summary>
        private void menuDuplicar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                bool confirmaDuplicacao = Convert.ToBoolean(e.ExtraParams["ConfirmaDuplicacao"]);

                if (!confirmaDuplicacao)
                    return;

                RowSelectionModel sm = Master.CadastroConsulta.GridPanel.SelectionModel.Primary as RowSelectionModel;

                // Exactly one selected row is required; both zero and several rows get the same
                // message.
                if (sm.SelectedRows.Count != 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }

                // The grid key identifies a row of the view, not a product, so the view is read
                // first to reach the product id.
                string primaryKey = Master.CadastroConsulta.GetSelectedId;

                if (primaryKey == null)
                    throw new Exception("É necessário selecionar um produto.");

                ProdutoCadastroTabelaDoisVW criterio = new ProdutoCadastroTabelaDoisVW();

                // Only the packaging id and its product id are read from the view row matching the
                // grid key.
                criterio = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaDoisVW>(criterio, ExpressionList.New(() => criterio.ProdutoEstoque.ProdutoEmbalagem.Id, () => criterio.ProdutoEstoque.ProdutoEmbalagem.Produto.Id),
                     DetachedCriteria.NewFromKeys(criterio, primaryKey));

                ProdutoVO produto = new ProdutoVO();

                // Reads the listed product properties for the product found through the view row;
                // these are the values passed to DuplicarProduto.
                produto = EntityUtils.GetEntityByCriteria<ProdutoVO>(produto, ExpressionList.New(() => produto.Id, () => produto.Descricao, () => produto.DescricaoVenda, () => produto.Marca.Id, () => produto.Grupo.Id, () => produto.SubGrupo.Id, () => produto.SubGrupo.Grupo.Id, () => produto.Familia.Id,
                    () => produto.Linha.Id, () => produto.Secao.Id, () => produto.NCM.Id, () => produto.Caracteristicas, () => produto.Ativo, () => produto.EstoqueMaximo, () => produto.EstoqueMinimo, () => produto.PermiteDescricaoLivreNaVenda, () => produto.PermiteDescontoNaVenda,
                    () => produto.DescontoMaximoNaVendaPercentual, () => produto.ComissaoNaVendaPercentual, () => produto.Modelo, () => produto.Altura, () => produto.Largura, () => produto.Comprimento, () => produto.Peso, () => produto.Profundidade, () => produto.Cor, () => produto.ProdutoEmbalagemTributavel.Id),
                        DetachedCriteria.New(() => produto.Id == criterio.ProdutoEstoque.ProdutoEmbalagem.Produto.Id));

                // The returned entity is the new product, and its PrimaryKey replaces the grid key
                // so the tab opens the copy rather than the original.
                var produtoDuplicado = ProdutoBusiness.DuplicarProduto(produto);

                OperacaoTipoEnum tipo = OperacaoTipoEnum.Editar;
                string tipoVO = produtoDuplicado.GetType().FullName;
                string idTabControl = Master.CadastroConsulta.TabPanel.ClientID;
                primaryKey = produtoDuplicado.PrimaryKey;

                // The registered FrmCad_Produto page supplies only the page id for the URL, while
                // the tab itself loads FrmCad_ProdutoOperacao.aspx.
                var page = Core.Repository.Paginas["~/Cadastros/Produto/FrmCad_Produto.aspx"];

                // The entity type name and key are encrypted before going into the URL; an empty
                // string is passed for the fifth argument.
                var cadastroOperUrl = UcCadastroConsulta.GetCadastroUrl("~/Cadastros/Produto/FrmCad_ProdutoOperacao.aspx",
                    EncryptUtils.Encrypt(tipoVO), EncryptUtils.Encrypt(primaryKey), tipo, "", idTabControl, page.Id.ToInteger());

                // Opens or reuses the operation tab in Editar mode inside the consultation's tab
                // panel.
                UcCadastroConsulta.SetCadastroOperacao(idTabControl, this.Page, cadastroOperUrl, tipo, primaryKey);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Opens the upload page for the selected row's product, creating an upload operation
        /// record the first time. The record is keyed by Incluir type, product id and the menu id
        /// taken from the query string.
        /// </summary>
        private void menuAnexar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = Master.CadastroConsulta.GridPanel.SelectionModel.Primary as RowSelectionModel;

                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                if (sm.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }

                // Like duplication, the grid key is resolved through the view to the product id,
                // and id is then reused to hold that product id.
                string id = Master.CadastroConsulta.GetSelectedId;

                if (id == null)
                    throw new Exception("É necessário selecionar um produto.");

                ProdutoCadastroTabelaDoisVW criterio = new ProdutoCadastroTabelaDoisVW();

                criterio = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaDoisVW>(criterio, ExpressionList.New(() => criterio.ProdutoEstoque.ProdutoEmbalagem.Id, () => criterio.ProdutoEstoque.ProdutoEmbalagem.Produto.Id),
                     DetachedCriteria.NewFromKeys(criterio, id));

                id = criterio.ProdutoEstoque.ProdutoEmbalagem.Produto.Id.ToString();

                // funcao is the menu id of this page, so the operation record is specific to the
                // menu entry as well as to the product.
                int funcao = Request.QueryString[QUERY_STRING_MENU_ID].ToInteger();
                int tipoOperacao = ((int)OperacaoTipoEnum.Incluir).ToInteger();

                OperacaoCadastroVO consulta = new OperacaoCadastroVO();
                // Reuses an existing operation for this product and menu when one exists, so
                // repeated attachments point at the same operation; the first match is taken if
                // several exist.
                var operCad = EntityUtils.GetAll(consulta, () => consulta.TipoOperacao == tipoOperacao, () => consulta.IdCadastro == id.ToDouble(), () => consulta.Funcao == funcao).FirstOrDefault();

                if (operCad == null)
                {
                    // With no existing record, a new upload operation is saved for the product
                    // under the logged company and user, and its result is used below.
                    operCad = OperacaoBusiness.SaveOperacaoUpload(criterio.ProdutoEstoque.ProdutoEmbalagem.Produto, ((int)OperacaoTipoEnum.Incluir).ToInteger(),
                        PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page), funcao);
                }

                // The upload page receives only the encrypted key of the operation, not the
                // product id.
                string url = string.Format("~/Operacoes/Upload/FrmUpload.aspx?cOperacao={0}", EncryptUtils.Encrypt(operCad.Operacao.PrimaryKey));

                string tabPanelId = Master.CadastroConsulta.TabPanel.ClientID;

                ControlUtils.ShowTabCadOperacao(tabPanelId, null, "Anexar Docs e Imagens", this.Page, url, true);
            }
            catch (Exception e1)
            {
                ControlUtils.ShowApplicationError(e1.Message);
            }
        }

        /// <summary>
        /// Shows the files attached to the selected row's product. Unlike the upload action, it
        /// never creates an operation record; it reports that no attachments exist when none is
        /// found.
        /// </summary>
        private void menuExibirAnexos_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = Master.CadastroConsulta.GridPanel.SelectionModel.Primary as RowSelectionModel;

                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                if (sm.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }

                string id = Master.CadastroConsulta.GetSelectedId;

                if (id == null)
                    throw new Exception("É necessário selecionar um produto.");

                ProdutoCadastroTabelaDoisVW criterio = new ProdutoCadastroTabelaDoisVW();

                criterio = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaDoisVW>(criterio, ExpressionList.New(() => criterio.ProdutoEstoque.ProdutoEmbalagem.Id, () => criterio.ProdutoEstoque.ProdutoEmbalagem.Produto.Id),
                     DetachedCriteria.NewFromKeys(criterio, id));

                id = criterio.ProdutoEstoque.ProdutoEmbalagem.Produto.Id.ToString();

                if (id == null)
                {
                    ControlUtils.ShowMessageBox("Usuario selecionado não encontrado!");
                    return;
                }

                int funcao = Request.QueryString[QUERY_STRING_MENU_ID].ToInteger();
                int tipoOperacao = ((int)OperacaoTipoEnum.Incluir).ToInteger();

                OperacaoCadastroVO consulta = new OperacaoCadastroVO();
                // The same product, Incluir type and menu filter as the upload action, so this
                // finds the operation that menuAnexar_DirectClick created or reused.
                var operCad = EntityUtils.GetAll(consulta, () => consulta.TipoOperacao == tipoOperacao, () => consulta.IdCadastro == id.ToDouble(), () => consulta.Funcao == funcao);


                // Count < 1 means no upload operation exists for this product under this menu, so
                // there is nothing to list.
                if (operCad.Count < 1)
                {
                    ControlUtils.ShowNotificationError("O produto não contém anexos");
                    return;
                }

                var page = Core.Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];

                // Uses the first matching operation; the page id of FrmUploadRetorno and a tag
                // made of "cliente " plus the product id are sent along, with key and tag
                // encrypted.
                string url = string.Format("~/Operacoes/Upload/FrmUploadRetorno.aspx?cOperacao={0}&PageId={1}&tag={2}", EncryptUtils.Encrypt(operCad[0].Operacao.PrimaryKey), page.Id, EncryptUtils.Encrypt("cliente " + id));

                string tabPanelId = Master.CadastroConsulta.TabPanel.ClientID;

                ControlUtils.ShowTabCadOperacao(tabPanelId, null, "Exibir Arquivos", this.Page, url, true);
            }
            catch (Exception e1)
            {
                ControlUtils.ShowApplicationError(e1.Message);
            }
        }

        /// <summary>
        /// Opens the stock adjustment page for the packaging behind the selected row. It checks
        /// only that a key is selected, not how many rows are selected.
        /// </summary>
        private void menuAjustarEstoque_Click(object sender, DirectEventArgs e)
        {
            try
            {
                string primaryKey = Master.CadastroConsulta.GetSelectedId;

                if (primaryKey == null)
                    throw new Exception("É necessário selecionar um produto.");

                ProdutoCadastroTabelaDoisVW criterio = new ProdutoCadastroTabelaDoisVW();

                criterio = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaDoisVW>(criterio, ExpressionList.New(() => criterio.ProdutoEstoque.ProdutoEmbalagem.Id),
                    DetachedCriteria.NewFromKeys(criterio, primaryKey));

                // primaryKey now holds the packaging key, which is used both in the tab title and,
                // encrypted, in the URL.
                primaryKey = criterio.ProdutoEstoque.ProdutoEmbalagem.PrimaryKey;

                var page = Core.Repository.Paginas["~/Operacoes/Estoque/FrmAjustarEstoqueOperacao.aspx"];

                // The tab id is the fixed "AjustarEstoque", and the page URL comes from the
                // registered page; the tab panel's client id is passed encrypted as TabId.
                ControlUtils.ShowTabCadOperacao(Master.CadastroConsulta.TabPanel.ClientID, "AjustarEstoque", "Ajustar Estoque - " + primaryKey, Page,
                    string.Format("{0}?PrimaryKey={1}&TabId={2}", page.Url, EncryptUtils.Encrypt(primaryKey), EncryptUtils.Encrypt(Master.CadastroConsulta.TabPanel.ClientID)), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Opens the simplified price formation page for the packaging behind the selected row by
        /// sending a client-side addTabById call instead of a server tab.
        /// </summary>
        private void menuFormulacaoPrecoSimplificada_Click(object sender, DirectEventArgs e)
        {
            try
            {
                string primaryKey = Master.CadastroConsulta.GetSelectedId;

                if (primaryKey == null)
                    throw new Exception("É necessário selecionar uma linha do grid.");

                ProdutoCadastroTabelaDoisVW criterio = new ProdutoCadastroTabelaDoisVW();

                criterio = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaDoisVW>(criterio, ExpressionList.New(() => criterio.ProdutoEstoque.ProdutoEmbalagem.Id),
                    DetachedCriteria.NewFromKeys(criterio, primaryKey));

                primaryKey = criterio.ProdutoEstoque.ProdutoEmbalagem.PrimaryKey;

                // The cast holds because this handler is attached only to the PMenuItem built in
                // Page_Load.
                PMenuItem PMenu = (PMenuItem)sender;
                // Example: with ID "menuFormulacaoPrecoSimplificada" the tab id becomes
                // "menuFormulacaoPrecoSimplificada1" and the title "Formação de Preço - 1". The
                // doubled braces emit a literal "{ PrimaryKey:'…' }" object carrying the encrypted
                // packaging key.
                string url = string.Format("addTabById('{0}', '{1}{2}', 'Formação de Preço - {2}', 'FrmCad_FormacaoPrecoSimplificadaOperacao.aspx', true, false, {{ PrimaryKey:'{3}' }});", Master.CadastroConsulta.TabPanel.ClientID, PMenu.ID, 1, EncryptUtils.Encrypt(primaryKey));

                ControlUtils.Call(url);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Prepare grid filters after xml.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            // entityInstance only serves as the root of the lambda expressions that name filter
            // paths; its values are never read.
            ProdutoCadastroTabelaDoisVW entityInstance = new ProdutoCadastroTabelaDoisVW();

            Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);

            EmpresaVO emp = PageUtils.GetEmpresaLogada(this.Page);



            // When the page is opened from a menu entry, a missing default price table stops
            // filter preparation with an exception; this method has no catch of its own.
            if (Request.QueryString[QUERY_STRING_MENU_ID] != null)
            {
                TabelaPrecoVO preferenciaTabela = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(emp);

                if (preferenciaTabela == null)
                    throw new Exception("Tabela de preço padrão não configurada.");


            }

            // The pre-filter restricts every query to stock rows of the logged company,
            // independent of what the user chooses in the filter panel.
            Master.CadastroConsulta.AddPreFilter(() => entityInstance.ProdutoEstoque.Empresa.Id, emp.Id);

            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto, "Produto", true);
            // The packaging id uses Like, while description and EAN below use ContainingTo.
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Id, OperatorEnum.Like, "Embalagem");
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Descricao, OperatorEnum.ContainingTo, "Descrição");
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Ean, OperatorEnum.ContainingTo, "EAN");

            // Classification filters on the product and the storage location are registered as
            // extra filters, separate from the main ones above.
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Marca, "Marca");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Grupo, "Grupo");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.SubGrupo, "SubGrupo");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Secao, "Seção");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Familia, "Família");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Linha, "Linha");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagemPreferencia.Localizacao, "Localização");

            // The Ativo filter is given true in its value array.
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Ativo, "Ativo", false, new object[] { true });
        }

        /// <summary>
        /// Handles the grid's image command: the row key posted through the primaryKey extra
        /// parameter is resolved to its packaging. A widgets tab "infos" is then loaded for this
        /// page's id and the encrypted packaging key.
        /// </summary>
        private void CadastroConsulta_Command(object sender, DirectEventArgs e)
        {
            //Recebe o id da tela de consulta
            string id = e.ExtraParams["primaryKey"];

            ProdutoCadastroTabelaDoisVW criterio = new ProdutoCadastroTabelaDoisVW();

            criterio = EntityUtils.GetEntityByCriteria<ProdutoCadastroTabelaDoisVW>(criterio, ExpressionList.New(() => criterio.ProdutoEstoque.ProdutoEmbalagem.Id), DetachedCriteria.NewFromKeys(criterio, id));

            ControlUtils.LoadTabPage(Master.CadastroConsulta.TabPanel,
                   "infos",
                   "Informações",
                   "~/Sistema/FrmExibirWidgets.aspx",
                   QueryStringArray.New(QueryString.New("WidgetPageId", PageId.FormatInteger()),
                   QueryString.New("PrimaryKey", EncryptUtils.Encrypt(criterio.ProdutoEstoque.ProdutoEmbalagem.PrimaryKey)))
                );
        }

        /// <summary>
        /// Defines how the consultation grid queries and shows ProdutoCadastroTabelaDoisVW rows:
        /// ordered by packaging id, paginated 100 rows per page, with stock, price and command
        /// columns.
        /// </summary>
        private void AfterPrepareGrid(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            try
            {


                ProdutoCadastroTabelaDoisVW entityInstance = new ProdutoCadastroTabelaDoisVW();
                // Master.Master is the master page above WMCadastro; its title is the one this
                // screen sets.
                Master.Master.Title = "Consulta de Produtos";

                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                Ext.Net.ImageCommandColumn commandColumn;

                // Header-less fixed 40-wide column that renders the current stock as a bullet
                // through EstoqueBulletRenderer, centred.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEstoque.EstoqueAtual, new ColumnMetaData { Header = "", Fixed = true, Width = 40, Renderer = new DelegateRenderer<decimal>(ProdutoRendering.EstoqueBulletRenderer), Alignment = Alignment.Center });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Id, new ColumnMetaData { Header = "Embalagem", Width = 20 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Ean, new ColumnMetaData { Header = "Ean", Width = 25 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Id, new ColumnMetaData { Header = "Produto", Width = 15 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Descricao, new ColumnMetaData { Header = "Descrição", Width = 45 });
                // Bound to the whole entity so EstoqueMinimoRenderer receives the full row.
                // ExpressionOrder points sorting at EstoqueAtual, since an entity object is not a
                // sortable value.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance, new ColumnMetaData { Header = "Estoque", Width = 20, Renderer = new DelegateRenderer<ProdutoCadastroTabelaDoisVW>(ProdutoRendering.EstoqueMinimoRenderer), Alignment = Ext.Net.Alignment.Left, ExpressionOrder = () => entityInstance.ProdutoEstoque.EstoqueAtual });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.ProdutoUnidade.Sigla, new ColumnMetaData { Header = "UN", Width = 15 });
                args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.ProdutoEmbalagemPreferencia.Localizacao, new ColumnMetaData { Header = "Localização", Width = 15});

                // The format keeps two decimals and allows up to eight more, with grouping, so
                // 1234.5 shows as 1,234.50 (culture separators apply) and 0.123456789 keeps all
                // nine digits.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.PrecoCompra, new ColumnMetaData { Header = "Pr. Compra", Width = 20, Renderer = new DecimalFlexRenderer("###,###,###,###,##0.00########"), Alignment = Ext.Net.Alignment.Left });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.FormacaoPreco.PrecoCusto, new ColumnMetaData { Header = "Pr. Custo", Width = 20, Renderer = new DecimalFlexRenderer("###,###,###,###,##0.00########"), Alignment = Ext.Net.Alignment.Left });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.FormacaoPreco.PrecoVenda, new ColumnMetaData { Header = "Preço", Width = 20, Renderer = new DecimalFlexRenderer("###,###,###,###,##0.00########"), Alignment = Ext.Net.Alignment.Left });
                // PrecoVendaTabelaDois is read directly from the view, unlike the two price
                // columns before it, which come from FormacaoPreco.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.PrecoVendaTabelaDois, new ColumnMetaData { Header = "Preço T2", Width = 20, Renderer = new DecimalFlexRenderer("###,###,###,###,##0.00########"), Alignment = Ext.Net.Alignment.Left });

                
                // The image command "consulta" in this column is what raises the grid Command
                // direct event wired in Page_Load, which CadastroConsulta_Command handles.
                commandColumn = args.GridPanel.AddImageCommandColumn("", "consultas", 20, alignment: Ext.Net.Alignment.Center);
                commandColumn.AddImageCommand("css-class-iconPesquisar", "consulta");

                // Extra expressions are fetched with each row even though they are not shown as
                // columns of their own: current stock, both descriptions and the product's minimum
                // and maximum stock.
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEstoque.EstoqueAtual);

                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Descricao);

                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.Descricao);

                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.EstoqueMinimo);

                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEstoque.ProdutoEmbalagem.Produto.EstoqueMaximo);
            }

            catch (Exception ex)
            {
                // Any failure while configuring the grid is reported as an application error
                // instead of propagating.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion Methods
    }
}
