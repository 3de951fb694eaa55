/*
 * Shows a grid of withdrawal items for one person, chosen by an encrypted control key passed as
 * "PrimaryKey" in the query string. On each request Page_Load copies that key into a hidden field
 * and subscribes the consulta control's grid-preparation and filter-preparation events. On the
 * first load LoadRetirada decrypts the key, finds the control record's person and stores the key
 * of the customer with that person in a second hidden field. consulta_PrepareGridFilters then
 * limits the grid to that person, and ConsultaFrmLoad defines the columns, their renderers and the
 * extra fields those renderers read.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.UI.WebControls;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Enum;
using PelnoDex.Domain.Entities.Operacao.RetirarItem;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Domain.Entities.Cadastro.Cliente;

namespace PelnoDex.Web.Operacoes.RetirarItem
{
    public partial class FrmRetirarItemDetalhe : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        protected BorderLayout layoutPrincipal;
        protected PPanel pnlPrincipal;
        /// <summary>
        /// Holds the primary key of the matching customer; LoadRetirada fills it on the first load
        /// and consulta_PrepareGridFilters reads it.
        /// </summary>
        protected PHidden hiddenClientePrimaryKey;
        /// <summary>
        /// Holds the control key exactly as it arrived in the query string, still encrypted; each
        /// reader decrypts it separately.
        /// </summary>
        protected PHidden hiddenRetirarItemControlePrimaryKey;
        /// <summary>
        /// Handed to the grid in Page_Load, which keeps its pre-filters in this field.
        /// </summary>
        protected PHidden HiddenPreFilters;
        protected UcConsulta consulta;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs after the base PreInit, during the page's earliest stage, ahead of the Load
            // stage that wires up the grid.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                consulta.Master = Master.Master;
                // Handlers are attached on every request, postbacks included, because ASP.NET does
                // not keep event subscriptions between requests.
                consulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(ConsultaFrmLoad);
                consulta.PrepareGridFilters += new Action(consulta_PrepareGridFilters);

                consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;

                // The key is copied on every request that carries it, so
                // consulta_PrepareGridFilters can also read it on postbacks.
                if (Request.QueryString["PrimaryKey"] != null)
                {
                    hiddenRetirarItemControlePrimaryKey.StatelessValue = Request.QueryString["PrimaryKey"];
                }

                if (!IsPostBack)
                {
                    // Only the first load resolves the customer; with an empty key no lookup runs
                    // and the customer field stays empty.
                    if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenRetirarItemControlePrimaryKey.StatelessValue)))
                    {
                        LoadRetirada(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenRetirarItemControlePrimaryKey.StatelessValue)));
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure while wiring or loading becomes an on-screen error notification
                // instead of an error page.
                ControlUtils.ShowNotificationError(exception.Message, null);
            }
        }

        /// <summary>
        /// Resolves the decrypted control key into a customer key in two queries: the control
        /// view's person, then the customer with that person.
        /// </summary>
        private void LoadRetirada(string primaryKey)
        {
            RetirarOperacaoPessoaControleVW itemControleVW = new RetirarOperacaoPessoaControleVW();
            // Only the person's Id is loaded, since it is the one value the customer query needs.
            itemControleVW = EntityUtils.FillEntity(itemControleVW, primaryKey, ExpressionList.New(() => itemControleVW.Pessoa.Id));


            ClienteVO cliente = new ClienteVO();
            cliente = EntityUtils.GetEntityByCriteria<ClienteVO>(cliente, ExpressionList.New(() => cliente.Id, () => cliente.Pessoa.NomeRazao),
                DetachedCriteria.New(() => cliente.Pessoa.Id == itemControleVW.Pessoa.Id));

            // If no customer has this person, the hidden field is left unchanged, and the filter
            // step falls back to the control record's person.
            if (cliente != null)
                hiddenClientePrimaryKey.SetValueCall(cliente.PrimaryKey);
        }


        #region Consulta

        /// <summary>
        /// Builds the user-editable filters and then the fixed person pre-filter that ties the grid
        /// to the record opened from the query string.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            RetirarOperacaoItemVO entityInstance = new RetirarOperacaoItemVO();

            consulta.GridPanel.InitFilters(entityInstance, false, false, false);
            consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            consulta.GridPanel.AddFilter(() => entityInstance.Venda.Id, "Cod. Venda");
            consulta.GridPanel.AddFilter(() => entityInstance.Pessoa, "Pessoa", true);
            consulta.GridPanel.AddFilter(() => entityInstance.Venda.Atendimento.Cliente, "Usuário Venda", true);
            consulta.GridPanel.AddFilter(() => entityInstance.RetirarOperacao.Usuario, "Usuário Retirada", true);
            consulta.GridPanel.AddFilter(() => entityInstance.Venda.Data, OperatorEnum.IgualA, "Data Venda");
            consulta.GridPanel.AddFilter(() => entityInstance.RetirarOperacao.Data, OperatorEnum.IgualA, "Data Retirada");
            consulta.GridPanel.AddFilter(() => entityInstance.IsCredito, "Entrada?");

            // Applied after all user filters have been added to the grid.
            PelnoDex.Web.Util.EmpresaUtils.ControleGridUsuarioPorEmpresa(consulta.GridPanel);

            ClienteVO clienteVO = new ClienteVO();

            // The customer key comes from the hidden field that LoadRetirada fills on the first
            // load. If it is empty or matches nothing, cliente is null; the grid is then limited to
            // the control record's person when a control key is present, and otherwise lists items
            // for every person allowed by the other filters.
            ClienteVO cliente = EntityUtils.GetEntityByCriteria<ClienteVO>(clienteVO, ExpressionList.New(() => clienteVO.Pessoa.Id), DetachedCriteria.NewFromKeys(clienteVO, FormaterUtils.FormatString(hiddenClientePrimaryKey.StatelessValue)));

            if (cliente != null)
                consulta.GridPanel.AddPreFilter(() => entityInstance.Pessoa.Id, cliente.Pessoa.Id, true);
            else if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenRetirarItemControlePrimaryKey.StatelessValue)))
            {
                RetirarOperacaoPessoaControleVW itemControleVW = new RetirarOperacaoPessoaControleVW();
                itemControleVW = EntityUtils.FillEntity(itemControleVW, EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenRetirarItemControlePrimaryKey.StatelessValue)), ExpressionList.New(() => itemControleVW.Pessoa.Id));
                consulta.GridPanel.AddPreFilter(() => entityInstance.Pessoa.Id, itemControleVW.Pessoa.Id, true);
            }
        }

        /// <summary>
        /// Defines the grid: no pagination, automatic loading and a hidden footer, so every
        /// matching item appears in one load, newest person Id first.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            RetirarOperacaoItemVO entityInstance = new RetirarOperacaoItemVO();


            #region PrepareGrid

            args.GridPanel.SearchConfig.Title = "Retirar Itens";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Hidden = true;
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Pessoa.Id);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Venda.Id, new ColumnMetaData() { Header = "Venda", Width = 80, Alignment = Alignment.Center, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.RetirarOperacao.Id, new ColumnMetaData() { Header = "Retirada", Width = 80, Alignment = Alignment.Center, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData() { Header = "Embalagem", Width = 90, Alignment = Alignment.Center, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Descricao, new ColumnMetaData() { Header = "Descrição", Width = 300, Renderer = new TextRenderer() }, null);
            // Bound to the whole item so the renderer can read both Quantidade and IsCredito;
            // credits show in blue, while any other item shows in red with a leading minus, so a
            // debit of quantity 2 reads as its formatted value prefixed by "-".
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData() { Header = "Quantidade", Alignment = Alignment.Center, Width = 100, Renderer = new DelegateTextRenderer(x =>
            {
                RetirarOperacaoItemVO item = (RetirarOperacaoItemVO)x;

                string valorString = FormaterUtils.FormatDecimalPTBR(item.Quantidade, 2, true);
                string strongStyle = "style='color: blue; float: right; font-weight:bold;'";

                if (!item.IsCredito)
                {
                    strongStyle = "style='color: red; float: right; font-weight:bold;'";
                    valorString = "-" + valorString;
                }

                return string.Format("<div {0}>{1}</div>", strongStyle, valorString);
            }) }, null);

            // Items tied to a sale show the sale date; items without a sale show the withdrawal
            // operation's date.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData() { Header = "Data", Width = 130, Renderer = new DelegateTextRenderer(x =>
            {
                RetirarOperacaoItemVO item = (RetirarOperacaoItemVO)x;
                if (item.Venda != null)
                {
                    return FormaterUtils.FormatDateTime(item.Venda.Data);
                }
                else
                    return (FormaterUtils.FormatDateTime(item.RetirarOperacao.Data));
            }

            ) }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.Id, new ColumnMetaData() { Header = "Pessoa", Width = 100, Alignment = Alignment.Center, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.NomeRazao, new ColumnMetaData() { Header = "Nome", Width = 200, Renderer = new TextRenderer() }, null);
            // For a sale item this reads "VENDEDOR [n]" with the seller's Id; otherwise "USUÁRIO
            // [n]" with the Id of the operation's user.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData() { Header = "Responsável", Width = 120, Alignment = Alignment.Center, Renderer = new DelegateTextRenderer(x =>
            {
                RetirarOperacaoItemVO item = (RetirarOperacaoItemVO)x;
                if (item.Venda != null)
                    return String.Format("VENDEDOR [{0}]", item.Venda.Atendimento.Vendedor.Id.ToString());
                else
                    return String.Format("USUÁRIO [{0}]", item.RetirarOperacao.Operacao.Usuario.Id.ToString());
            })}, null);
            // The second "Nome" column names the same responsible party as the previous column:
            // the seller's person name for sale items, otherwise the operation user's name.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData() { Header = "Nome", Width = 300, Renderer = new DelegateTextRenderer(x => 
            {
                RetirarOperacaoItemVO item = (RetirarOperacaoItemVO)x;
                if (item.Venda != null )
                    return item.Venda.Atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao;
                else
                    return item.RetirarOperacao.Operacao.Usuario.Nome;
            })}, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData() { Header = "Estado", Width = 135, Renderer = new EnumRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Observacao, new ColumnMetaData() { Header = "Observação", Width = 400, Renderer = new TextRenderer() }, null);
            // The delegate columns are bound to the whole item rather than to one field, so the
            // fields their renderers read are listed here as additional expressions for the
            // search.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Venda.Data       );
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.RetirarOperacao.Data);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.RetirarOperacao.Pessoa.Id);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.RetirarOperacao.Pessoa.NomeRazao);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.RetirarOperacao.Operacao.Usuario.Id);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.RetirarOperacao.Operacao.Usuario.Nome);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Venda.Atendimento.Cliente.Pessoa.Id);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Venda.Atendimento.Cliente.Pessoa.NomeRazao);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Venda.Atendimento.Vendedor.Id);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Venda.Atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Quantidade);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.IsCredito);
         

            #endregion


            // The page title follows the grid title set at the start of this method.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        #endregion


        #region Propriedades

        /// <summary>
        /// Hides the base Master with a typed cast; Page_Load uses it to give consulta the outer
        /// master page.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
        }

        #endregion
    }
}
