/*
 * Shows a read-only view of one conditional record, the list of its returns and the item movements
 * of those returns. Page_Load copies the encrypted key from the query string into a hidden field,
 * binds and disables the header fields and wires the events. On the first request only, it
 * decrypts the key and fills the header through LoadCondicional. gridDevolucoes is filtered by the
 * record's Id and Empresa.Id. Detalhar, a double click or Movimentacao each write one of two
 * hidden keys, clear the other and reload gridProdutos, whose PrepareGridFilters picks its filters
 * from whichever key is set. Condicional is shared between these handlers and starts null on every
 * request, so the handlers that need it re-read it from the hidden key.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using System;
using System.Linq.Expressions;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmCondicionalDevolucao : Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Set in full by LoadCondicional on the first request. On later requests
        /// btnMovimentacao_Click or gridDevolucoes_PrepareGridFilters fill it with only Id and
        /// Empresa.Id. Because each request builds a new page instance, it is null at the start of
        /// every request.
        /// </summary>
        protected CondicionalVO Condicional { get; set; }
        protected string TabId { get; set; }

        /// <summary>
        /// Ajusta para grid não travada
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // This runs in PreInit, before the page's controls are initialised, so the setting
            // stored on the request Context is already in place when the grids are built later in
            // the request.
            UI.Entity.Controls.Grids.UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Quando a página é carregada, verifica os dados passados, seta os eventos dos componentes(Grids, DirectEvents)
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The key is stored still encrypted. Each later use decrypts it again with
            // EncryptUtils.Decrypt, so the hidden field always holds the encrypted form.
            if (Request.QueryString["PrimaryKey"] != null)
            {
                this.hiddenCondicionalPrimaryKey.StatelessValue = Request.QueryString["PrimaryKey"];
            }

            TabId = Request.QueryString["TabId"];

            // This instance is never filled. It only serves as the root of the property-path
            // lambdas given to SetDataColumn.
            var condicionalVO = new CondicionalVO();

            // Each lookup field gets the same pattern: a description box, the page used for
            // lookup, and the shared trigger-click and special-key handlers from
            // UserControlsExtension.
            txtCliente.SetDataColumn(() => condicionalVO.Atendimento.Cliente);
            txtCliente.DefaultTextControl = txtClienteDescricao;
            txtCliente.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            txtCliente.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtVendedor.SetDataColumn(() => condicionalVO.Atendimento.Vendedor);
            txtVendedor.DefaultTextControl = txtVendedorDescricao;
            txtVendedor.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            txtVendedor.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtVendedor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtCodAtendimento.SetDataColumn(() => condicionalVO.Atendimento.Id);
            txtEstado.SetDataColumn(() => condicionalVO.Estado);
            txtDataCondicional.SetDataColumn(() => condicionalVO.DataCondicional);
            txtDataRetorno.SetDataColumn(() => condicionalVO.RetornoCondicional);
            txtBairro.SetDataColumn(() => condicionalVO.Bairro);
            txtBairro.DefaultTextControl = txtBairroDescricao;
            txtBairro.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Bairro.aspx";
            txtBairro.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtBairro.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtMunicipio.SetDataColumn(() => condicionalVO.Municipio);
            txtMunicipio.DefaultTextControl = txtMunicipioNome;
            txtMunicipio.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Municipio.aspx";
            txtMunicipio.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtMunicipio.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtCep.SetDataColumn(() => condicionalVO.Cep);

            // Every header field is disabled, so the header is display-only even though the lookup
            // fields have their handlers wired above.
            this.txtCliente.Disabled = true;
            this.txtVendedor.Disabled = true;
            this.txtCodAtendimento.Disabled = true;
            this.txtEstado.Disabled = true;
            this.txtDataCondicional.Disabled = true;
            this.txtDataRetorno.Disabled = true;
            this.txtCep.Disabled = true;
            this.txtEndereco.Disabled = true;
            this.txtNumero.Disabled = true;
            this.txtComplemento.Disabled = true;
            this.txtBairro.Disabled = true;
            this.txtMunicipio.Disabled = true;
            this.txtFone.Disabled = true;

            // Detalhar and a double click on a return share one handler. Movimentacao has its own
            // handler. All three end by reloading gridProdutos.
            this.btnDetalhar.DirectEvents.Click.Event += btnDetalhar_Click;
            this.btnMovimentacao.DirectEvents.Click.Event += btnMovimentacao_Click;
            // Once the Movimentacao request completes, this client script clears the selection in
            // gridDevolucoes. No single return then stays highlighted while the product tab lists
            // the movements of every return.
            this.btnMovimentacao.DirectEvents.Click.Complete += this.gridDevolucoes.ClientID + ".selModel.clearSelections();";

            this.gridDevolucoes.PrepareGrid += gridDevolucoes_FrmLoad;
            this.gridDevolucoes.HiddenPreFilters = this.gridDevolucoesHiddenPreFilters;
            this.gridDevolucoes.PrepareGridFilters += gridDevolucoes_PrepareGridFilters;
            // The screen is blocked before the double-click request and unblocked when it
            // completes, covering the server-side reload of the product grid.
            this.gridDevolucoes.DirectEvents.DblClick.Before += ExtHelper.BlockScreen();
            this.gridDevolucoes.DirectEvents.DblClick.Event += btnDetalhar_Click;
            this.gridDevolucoes.DirectEvents.DblClick.Complete += ExtHelper.UnblockScreen();

            this.gridProdutos.PrepareGrid += gridProdutos_FrmLoad;
            this.gridProdutos.HiddenPreFilters = this.gridProdutosHiddenPreFilters;
            this.gridProdutos.PrepareGridFilters += gridProdutos_PrepareGridFilters;

            // Runs only on the first request: it selects the first tab, appends the destroy-parent
            // script to the Back button and loads the header. Postbacks do not refill the header
            // fields.
            if (!IsPostBack)
            {
                this.tabPanelGrids.ActiveIndex = 0;
                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // If the formatted hidden key is empty, LoadCondicional is not called and the
                // header stays blank. Condicional is then still null when the grids need it.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenCondicionalPrimaryKey.StatelessValue)))
                {
                    LoadCondicional(EncryptUtils.Decrypt(FormaterUtils.FormatString(this.hiddenCondicionalPrimaryKey.StatelessValue)));
                }
            }
        }

        private void btnMovimentacao_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Loads the record lazily, reading only Id and Empresa.Id by the decrypted hidden
                // key.
                if (Condicional == null)
                {
                    var condicionalVO = new CondicionalVO();

                    Condicional = EntityUtils.GetEntityByCriteria<CondicionalVO>(
                        condicionalVO,
                        ExpressionList.New(
                            () => condicionalVO.Id,
                            () => condicionalVO.Empresa.Id
                        ),
                        DetachedCriteria.NewFromKeys(
                            condicionalVO,
                            EncryptUtils.Decrypt(
                                FormaterUtils.FormatString(
                                    this.hiddenCondicionalPrimaryKey.StatelessValue
                                )
                            )
                        )
                    );
                }

                // The Detalhar key must be cleared, because gridProdutos_PrepareGridFilters tests
                // it before the Movimentacao key. Without clearing it, a return chosen earlier
                // would keep winning over this action.
                this.hiddenDevolucoesMovimentacaoPrimaryKey.SetValueCall(Condicional.PrimaryKey);
                this.hiddenDevolucoesDetalharPrimaryKey.SetValueCall(String.Empty);

                // The grid is reloaded first, and only then is its panel enabled and made the
                // active tab.
                gridProdutos.Reload();
                this.pnlGridProdutos.Disabled = false;
                this.tabPanelGrids.SetActiveTab(pnlGridProdutos);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing or undecryptable key, is shown as an
                // application error message. The product tab is not switched in that case.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Responsável por detalhar uma devolução no grid gridDevolucoes / controls: pnlGridDevolução
        /// </summary>
        private void btnDetalhar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var devolucoesVO = new CondicionalDevolucaoVO();

                // Only the Id of the selected row is read. The call gives null when no row is
                // selected.
                var devolucoesVOSelected = this.gridDevolucoes.GetSelectedEntity<CondicionalDevolucaoVO>(
                              ExpressionList.New(
                                  () => devolucoesVO.Id
                                  ));

                if (devolucoesVOSelected == null)
                {
                    // Returns before touching either hidden key, so the product grid keeps
                    // whatever it showed before.
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                // Unlike the main key, the return's PrimaryKey is stored here without encryption.
                // gridProdutos_PrepareGridFilters accordingly reads it without calling Decrypt.
                // Clearing the Movimentacao key keeps the two modes exclusive.
                this.hiddenDevolucoesDetalharPrimaryKey.SetValueCall(devolucoesVOSelected.PrimaryKey);
                this.hiddenDevolucoesMovimentacaoPrimaryKey.SetValueCall(String.Empty);

                gridProdutos.Reload();
                this.pnlGridProdutos.Disabled = false;
                this.tabPanelGrids.SetActiveTab(pnlGridProdutos);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Método responsável por carregar os dados da entidade(Carrega a entidade)
        /// </summary>
        /// <param name="primaryKey">Passado na url</param>
        private void LoadCondicional(string primaryKey)
        {
            var condicionalVO = new CondicionalVO();

            // The primaryKey passed in is already decrypted. The list names every path to fetch,
            // including the client's and the vendor's names and the whole Bairro and Municipio
            // references used further down.
            Condicional = EntityUtils.FillEntity<CondicionalVO>(
                condicionalVO, primaryKey, ExpressionList.New(
                () => condicionalVO.Atendimento.Cliente.Id,
                () => condicionalVO.Atendimento.Cliente.Pessoa.NomeRazao,
                () => condicionalVO.Atendimento.Vendedor.Id,
                () => condicionalVO.Atendimento.Vendedor.PessoaFisica.Pessoa.ApelidoFantasia,
                () => condicionalVO.Atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao,
                () => condicionalVO.Atendimento.Id,
                () => condicionalVO.Estado,
                () => condicionalVO.DataCondicional,
                () => condicionalVO.RetornoCondicional,
                () => condicionalVO.Cep,
                () => condicionalVO.Endereco,
                () => condicionalVO.Numero,
                () => condicionalVO.Complemento,
                () => condicionalVO.Bairro,
                () => condicionalVO.Municipio,
                () => condicionalVO.Fone
            ));

            txtCliente.SetTextValue(Condicional.Atendimento.Cliente);
            txtVendedor.SetTextValue(Condicional.Atendimento.Vendedor);
            txtCodAtendimento.SetTextValue(Condicional.Atendimento.Id);
            // Shows the value's Description() rather than the raw enum value.
            txtEstado.SetTextValue(Condicional.Estado.Description());
            txtDataCondicional.SetTextValue(Condicional.DataCondicional);
            txtDataRetorno.SetTextValue(Condicional.RetornoCondicional);
            txtCep.SetTextValue(Condicional.Cep);
            txtEndereco.SetTextValue(Condicional.Endereco);
            txtNumero.SetTextValue(Condicional.Numero);
            txtComplemento.SetTextValue(Condicional.Complemento);
            // Bairro and Municipio go through SearchEntity, unlike the plain fields above, which
            // take SetTextValue.
            txtBairro.SearchEntity(Condicional.Bairro);
            txtMunicipio.SearchEntity(Condicional.Municipio);
            txtFone.SetTextValue(Condicional.Fone);
        }

        /// <summary>
        /// Evento para quando o grid gridDevolucoes for carregado se enviar alguns parametros por dentro do grid
        /// Este evento é chamado antes do evento FrmLoad
        /// </summary>
        private void gridDevolucoes_PrepareGridFilters()
        {
            var devolucao = new CondicionalDevolucaoVO();

            // Lazily loads the record when LoadCondicional has not run in this request, which is
            // the case on every postback.
            if (Condicional == null)
            {
                var condicionalVO = new CondicionalVO();

                Condicional = EntityUtils.GetEntityByCriteria<CondicionalVO>(
                    condicionalVO,
                    ExpressionList.New(
                        () => condicionalVO.Id,
                        () => condicionalVO.Empresa.Id
                    ),
                    DetachedCriteria.NewFromKeys(
                        condicionalVO,
                        EncryptUtils.Decrypt(
                            FormaterUtils.FormatString(
                                this.hiddenCondicionalPrimaryKey.StatelessValue
                            )
                        )
                    )
                );
            }

            // Filters on both Id and Empresa.Id, so a return whose record has the same Id under
            // another Empresa is not listed.
            gridDevolucoes.AddPreFilter(() => devolucao.Condicional.Id, Condicional.Id, true);
            gridDevolucoes.AddPreFilter(() => devolucao.Condicional.Empresa.Id, Condicional.Empresa.Id, true);
        }

        /// <summary>
        /// Adiciona as colunas no grid gridDevolucoes
        /// </summary>
        private void gridDevolucoes_FrmLoad(ConsultaEventArgs args)
        {
            var devolucoesVO = new CondicionalDevolucaoVO();

            args.GridPanel.SearchConfig.EntityInstance = devolucoesVO;
            args.GridPanel.EntityType = devolucoesVO.GetType();
            // AutoLoad is true, so the returns load as soon as the page renders. The product grid,
            // by contrast, waits for an explicit Reload.
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = true;

            //Seta as colunas
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => devolucoesVO.Id, new ColumnMetaData { Alignment = Alignment.Center, Header = "Devolução", Width = 120, Renderer = new IntegerRenderer(null) });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => devolucoesVO.DataCondicionalDevolucao, new ColumnMetaData { Alignment = Alignment.Center, Header = "Data", Width = 120, Renderer = new DateTimeRenderer(null) });
        }

        /// <summary>
        /// Evento para quando o grid gridProdutos for carregado, se enviar alguns parametros pelo grid
        /// Este evento é chamado antes do evento FrmLoad
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            var itemVO = new CondicionalItemVO();

            // Runs on every reload of the product grid. Clearing first means only the branch
            // chosen below supplies the filters.
            gridProdutos.ClearPreFilters();

            // The Detalhar key takes precedence over the Movimentacao key. The null test comes
            // before ToString, so an unset hidden value does not throw here.
            if (this.hiddenDevolucoesDetalharPrimaryKey.StatelessValue != null
                && !StringUtils.IsEmpty(this.hiddenDevolucoesDetalharPrimaryKey.StatelessValue.ToString()))
            {
                var devolucoesVO = new CondicionalDevolucaoVO();

                // Re-reads the return by its plain key, as stored by btnDetalhar_Click, fetching
                // only its Id.
                devolucoesVO = EntityUtils.GetEntityByCriteria<CondicionalDevolucaoVO>
                    (devolucoesVO,
                        ExpressionList.New(
                            () => devolucoesVO.Id
                        ),
                        DetachedCriteria.NewFromKeys(
                            devolucoesVO,
                            FormaterUtils.FormatString(this.hiddenDevolucoesDetalharPrimaryKey.StatelessValue)
                        )
                    );

                gridProdutos.AddPreFilter(() => itemVO.CondicionalDevolucao.Id, devolucoesVO.Id, true);

                // The item list is also constrained to the record and Empresa from the encrypted
                // main key, in addition to the return's Id.
                var condicionalVO = new CondicionalVO();
                condicionalVO = EntityUtils.GetEntityByCriteria<CondicionalVO>(condicionalVO,
                        ExpressionList.New(
                            () => condicionalVO.Id,
                            () => condicionalVO.Empresa.Id
                        ),
                        DetachedCriteria.NewFromKeys(
                            condicionalVO,
                            EncryptUtils.Decrypt(
                                FormaterUtils.FormatString(
                                    this.hiddenCondicionalPrimaryKey.StatelessValue
                                )
                            )
                        )
                    );

                gridProdutos.AddPreFilter(() => itemVO.CondicionalDevolucao.Condicional.Id, condicionalVO.Id, true);
                gridProdutos.AddPreFilter(() => itemVO.CondicionalDevolucao.Condicional.Empresa.Id, condicionalVO.Empresa.Id, true);
            }
            else if (this.hiddenDevolucoesMovimentacaoPrimaryKey.StatelessValue != null
                && !StringUtils.IsEmpty(this.hiddenDevolucoesMovimentacaoPrimaryKey.StatelessValue.ToString()))
            {
                // Movimentacao mode filters only by the record and its Empresa, so the items of
                // all its returns are listed together.
                var condicionalVO = new CondicionalVO();
                condicionalVO = EntityUtils.GetEntityByCriteria<CondicionalVO>(condicionalVO,
                        ExpressionList.New(
                            () => condicionalVO.Id,
                            () => condicionalVO.Empresa.Id
                        ),
                        DetachedCriteria.NewFromKeys(
                            condicionalVO,
                            EncryptUtils.Decrypt(
                                FormaterUtils.FormatString(
                                    this.hiddenCondicionalPrimaryKey.StatelessValue
                                )
                            )
                        )
                    );

                gridProdutos.AddPreFilter(() => itemVO.CondicionalDevolucao.Condicional.Id, condicionalVO.Id, true);
                gridProdutos.AddPreFilter(() => itemVO.CondicionalDevolucao.Condicional.Empresa.Id, condicionalVO.Empresa.Id, true);
            }
            else
            {
                gridProdutos.AddPreFilter(() => itemVO.CondicionalDevolucao.Id, -1, true); //Se não for enviado o PK do principal, deixa assim para não efetuar a consulta por trazer tudo
            }
        }

        /// <summary>
        /// Adiciona as colunas no grid gridProdutos
        /// </summary>
        private void gridProdutos_FrmLoad(ConsultaEventArgs args)
        {
            var itemVO = new CondicionalItemVO();

            // AutoLoad is false, so nothing is queried until btnDetalhar_Click or
            // btnMovimentacao_Click calls Reload.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = true;
            //Seta as colunas
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => itemVO.CondicionalDevolucao.Id, new ColumnMetaData { Alignment = Alignment.Center, Header = "Devolução", Width = 80, Renderer = new IntegerRenderer(null) });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => itemVO.AtendimentoItem.ProdutoEmbalagem.Produto.Descricao, new ColumnMetaData { Header = "Descrição", Width = 300 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => itemVO.AtendimentoItem.ValorUnitarioBruto, new ColumnMetaData { Sortable = true, Header = "Valor Unit.", Width = 85, Renderer = new DoubleRenderer(null), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => itemVO.AtendimentoItem.Quantidade, new ColumnMetaData { Sortable = true, Header = "Qtde", Width = 70, Renderer = new DecimalFlexRenderer(null, null), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => itemVO.QuantidadeConfirmada, new ColumnMetaData { Sortable = true, Header = "Qtde Confirmada", Width = 120, Renderer = new DecimalFlexRenderer(null, null), Alignment = Alignment.Left });
            // These computed columns bind the whole row entity. Their DelegateRenderer casts the
            // row to CondicionalItemVO and multiplies using the net unit price, while the "Valor
            // Unit." column above shows the gross price.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => itemVO, new ColumnMetaData
            {
                Sortable = true,
                Header = "Vlr Confirmado",
                Width = 110,
                Renderer = new DelegateRenderer(obj =>
                {
                    var itemVo = (CondicionalItemVO)obj;
                    // Example: a net unit price of 10.5 with 3 confirmed gives 31.5. Under the
                    // custom format "0.00##", that keeps at least two and at most four decimals,
                    // and it shows as 31.50.
                    return new DecimalFlexRenderer("0.00##", itemVo.AtendimentoItem.ValorUnitarioLiquido * itemVo.QuantidadeConfirmada);
                }),
                Alignment = Alignment.Left
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => itemVO.QuantidadeDevolvida, new ColumnMetaData { Sortable = true, Header = "Qtde Devolvida", Width = 110, Renderer = new DecimalFlexRenderer(null, null), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => itemVO, new ColumnMetaData
            {
                Sortable = true,
                Header = "Vlr Devolvido",
                Width = 110,
                Renderer = new DelegateRenderer(obj =>
                {
                    var itemVo = (CondicionalItemVO)obj;
                    // Same calculation using the returned quantity. For example, 10.5 × 2 gives
                    // 21, shown as 21.00.
                    return new DecimalFlexRenderer("0.00##", itemVo.AtendimentoItem.ValorUnitarioLiquido * itemVo.QuantidadeDevolvida);
                }),
                Alignment = Alignment.Left
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => itemVO, new ColumnMetaData
            {
                Sortable = true,
                Header = "Vlr Operação",
                Width = 110,
                Renderer = new DelegateRenderer(obj =>
                {
                    var itemVo = (CondicionalItemVO)obj;
                    // Covers confirmed plus returned quantity. For example, 10 × (3 + 2) gives 50,
                    // shown as 50.00.
                    return new DecimalFlexRenderer("0.00##", itemVo.AtendimentoItem.ValorUnitarioLiquido * (itemVo.QuantidadeConfirmada + itemVo.QuantidadeDevolvida));
                }),
                Alignment = Alignment.Left
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => itemVO.DataHora, new ColumnMetaData { Sortable = true, Header = "Data Hora", Width = 120, Renderer = new DateTimeRenderer(null), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => itemVO.CondicionalDevolucao.UsuarioLogado.Nome, new ColumnMetaData { Sortable = true, Header = "Usuário", Width = 200, Renderer = new TextRenderer() });

            // Adds the fields read by the computed columns to the query. The net unit price has no
            // column of its own, so it would not otherwise be among the selected fields.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => itemVO.AtendimentoItem.ValorUnitarioLiquido);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => itemVO.QuantidadeConfirmada);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => itemVO.QuantidadeDevolvida);

            args.GridPanel.SearchConfig.EntityInstance = itemVO;
            args.GridPanel.EntityType = itemVO.GetType();
        }

        /// <summary>
        /// Criado para obter o Master como sendo o Master criado para esta WP.
        /// </summary>
        public new Gui.Master.Pages.WMGenericBase Master
        {
            // Hides the base Master with a typed one. If the page's master is not a WMGenericBase,
            // the cast throws InvalidCastException.
            get { return (Gui.Master.Pages.WMGenericBase)base.Master; }
        }
    }
}
