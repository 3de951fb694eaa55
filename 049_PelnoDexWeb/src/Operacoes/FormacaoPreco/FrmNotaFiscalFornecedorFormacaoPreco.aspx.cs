/*
 * Connects supplier-invoice items to a shared price-formation master page
 * (WMFormacaoPrecoOperacao), which drives the workflow and calls back into this page for the data
 * that depends on the source document. OnInit subscribes the two master grids and assigns the
 * master's callback delegates; the master then passes an operation primary key to these callbacks,
 * which load the invoice header, the items still lacking a price formation, the next such item,
 * and the existing price formations, and which build a FormacaoPrecoBaseVO from an invoice item. A
 * user preference read through IsFormarPrecoNotaFiscalFornecedorUsarUnidadeTributavel selects
 * which of two item views the pending-item queries and the product grid use. The only page-level
 * state is NotaFiscalFornecedor, which LoadOperacaoNested fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.EFD;

using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.GenericPages.PagesUtil.Pages;
using ControlUtils = PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils;
using Grids = PelnoDex.Web.UI.Entity.Controls.Grids;
using Rendering = PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : WPFormacaoPreco
    {
        /// <summary>
        /// Gives the base WPFormacaoPreco page the layout holder declared in the designer file, so
        /// the base class can work with this page's layout without knowing the field.
        /// </summary>
        protected override PelnoDex.Web.UI.Entity.Controls.UcLayoutItemHolder UcLayoutItemHolder
        {
            get { return ucLayoutItemHolder; }
        }

        /// <summary>
        /// Invoice header loaded by LoadOperacaoNested with only the columns listed there; it stays
        /// null on a request until that callback has run.
        /// </summary>
        public NotaFiscalFornecedorVO NotaFiscalFornecedor { get; set; }

        /// <summary>
        /// Calls the base PreInit first, then marks the grid panels of this request context as
        /// locking grids, before OnInit wires any grid events.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel.SetLockingGridView(this.Context);
        }

        /// <summary>
        /// Page and master objects are rebuilt on every request, so the subscriptions and delegate
        /// assignments below run on each request, postbacks included, or the master would have no
        /// handlers to call.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            #region Subscriptions

            // PrepareGrid builds the product grid's columns and configuration, while
            // PrepareGridFilters limits its rows to the current operation; both handlers pick the
            // item view from the same preference, so they stay on one entity type.
            this.Master.GridProdutos.PrepareGrid += gridProdutos_FrmLoad;
            this.Master.GridProdutos.PrepareGridFilters += gridProdutos_PrepareGridFilters;

            // The formations grid has the same pair of handlers, built on
            // OperacaoFormacaoPrecoItemVO instead of an invoice-item view.
            this.Master.GridFormacoesPreco.PrepareGrid += gridFormacoesPreco_FrmLoad;
            this.Master.GridFormacoesPreco.PrepareGridFilters += gridFormacoesPreco_PrepareGridFilters;

            // These are plain assignments, not subscriptions, so each callback on the master is
            // replaced by this page's method rather than added to a chain.
            this.Master.LoadOperacaoNested = LoadOperacaoNested;
            this.Master.GetOperacaoOrigem = GetOperacaoOrigem;
            this.Master.GetItemOrigemList = GetItemOrigemList;
            this.Master.GetFormacaoPrecoBaseNested = GetFormacaoPrecoBaseNested;
            this.Master.GetItemOrigem = GetItemOrigem;
            this.Master.GetFormacaoPrecoItemList = GetFormacaoPrecoItemList;
            this.Master.GetFormacaoPrecoItemOrigemSemFormacaoPrecoList = GetFormacaoPrecoItemOrigemSemFormacaoPrecoList;
            this.Master.GetNextFormacaoPrecoItemOrigemSemFormacaoPreco = GetNextFormacaoPrecoItemOrigemSemFormacaoPreco;
            this.Master.ProcessarCarregamentoPrecoCompletoDadosExtras = ProcessarCarregamentoPrecoCompletoDadosExtras;
            this.Master.PreencherFaturamentoExtras = PreencherFaturamentoExtras;

            #endregion

            // This instance only serves as the root of the lambda expressions given to
            // SetDataColumn, which reads the property path from them; none of its values are read
            // here.
            NotaFiscalFornecedorVO notaFiscalFornecedorEntityInstance = new NotaFiscalFornecedorVO();

            // The supplier field is a lookup bound to Pessoa, with the description box beside it
            // as its default text; trigger clicks and special keys go to the shared lookup
            // handlers, which open the page named by ConsultaUrl.
            this.txtPessoa.SetDataColumn(() => notaFiscalFornecedorEntityInstance.Pessoa);
            this.txtPessoa.DefaultTextControl = this.txtPessoaDescricao;
            this.txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            this.txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // The model field is set up the same way as the supplier field, bound to Modelo and
            // showing its description in txtModeloDescricao.
            this.txtModelo.SetDataColumn(() => notaFiscalFornecedorEntityInstance.Modelo);
            this.txtModelo.DefaultTextControl = this.txtModeloDescricao;
            this.txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
            this.txtModelo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtModelo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Series and number are plain text boxes, bound by column but with no lookup page or
            // trigger handlers.
            this.txtSerie.SetDataColumn(() => notaFiscalFornecedorEntityInstance.Serie);
            this.txtNumero.SetDataColumn(() => notaFiscalFornecedorEntityInstance.Numero);
        }

        /// <summary>
        /// Looks up the stored preference for the logged-in user and company on every call; a true
        /// result makes the four callers use NotaFiscalFornecedorItemSemFormacaoPrecoOriginalVW,
        /// otherwise NotaFiscalFornecedorItemSemFormacaoPrecoVW.
        /// </summary>
        private bool IsFormarPrecoNotaFiscalFornecedorUsarUnidadeTributavel()
        {
            UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);
            return Business.Preferencias.Usuario.Cadastro.PreferenciaUsuarioEstoqueBusiness.IsFormarPrecoNotaFiscalFornecedorUsarUnidadeTributavel(PageUtils.GetEmpresaLogada(this.Page), usuarioLogado);
        }

        /// <summary>
        /// Copies onto formacaoPreco the item's proportional share of the invoice's freight, tax
        /// and other billing amounts, the same three values GetFormacaoPrecoBaseNested sets at its
        /// end; the cast throws InvalidCastException for an origin item that is not a
        /// NotaFiscalFornecedorItemVO.
        /// </summary>
        private void PreencherFaturamentoExtras(IEntityManager em, FormacaoPrecoBaseVO formacaoPreco, IFormacaoPrecoItemOrigem itemOrigemSemFormacao)
        {
            NotaFiscalFornecedorItemVO itemVO = (NotaFiscalFornecedorItemVO)itemOrigemSemFormacao;

            formacaoPreco.FreteFaturamentoEntradaValor = NotaFiscalFornecedorBusiness.GetFreteFaturamentoProporcional(itemVO);
            formacaoPreco.ImpostosFaturamentoEntradaValor = NotaFiscalFornecedorBusiness.GetImpostosFaturamentoProporcional(itemVO);
            formacaoPreco.OutrosFaturamentoEntradaValor = NotaFiscalFornecedorBusiness.GetOutrosFaturamentoProporcional(itemVO);
        }

        /// <summary>
        /// Decrypts the operation key held in the master's hidden field and returns an OperacaoVO
        /// with only its primary key set; nothing else is loaded from the database.
        /// </summary>
        public OperacaoVO GetOperacaoOrigem()
        {
            OperacaoVO entityInstance = new OperacaoVO();
            ManagedEntityUtils.SetPrimaryKey(entityInstance, EncryptUtils.Decrypt(FormaterUtils.FormatString(this.Master.HiddenOperacaoPrimaryKey.StatelessValue)));
            return entityInstance;
        }

        /// <summary>
        /// Unlike GetOperacaoOrigem, this method hands the received key straight to SetPrimaryKey
        /// without decrypting it, so the caller must pass it in the form SetPrimaryKey expects. It
        /// loads the header, shows it in read-only fields and, on the first request only, fills the
        /// billing fields.
        /// </summary>
        public void LoadOperacaoNested(string operacaoPrimaryKey)
        {
            NotaFiscalFornecedorVO entityInstance = new NotaFiscalFornecedorVO();
            entityInstance.Operacao = new OperacaoVO();

            // SetPrimaryKey fills the Operacao key, whose company and id are the values the
            // criteria below compare against.
            ManagedEntityUtils.SetPrimaryKey(entityInstance.Operacao, operacaoPrimaryKey);

            // Only the listed columns and nested paths are fetched. In the criteria, each
            // comparison pairs a column path with the value from the Operacao key set above, so
            // the row found is the invoice of that operation within that company.
            this.NotaFiscalFornecedor = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorVO>(entityInstance,
                        ExpressionList.New<Object>
                        (() => entityInstance.Numero,
                        () => entityInstance.Serie,
                        () => entityInstance.Pessoa.Id,
                        () => entityInstance.Modelo.Id,
                        () => entityInstance.Modelo.Descricao,
                        () => entityInstance.Empresa.Id,
                        () => entityInstance.DataEmissao,
                        () => entityInstance.Xml, () => entityInstance.XmlProcesso,
                        () => entityInstance.Chave,
                        () => entityInstance.Cfop.Id, () => entityInstance.Cfop.Descricao,
                        () => entityInstance.DestinatarioPessoa.Id, () => entityInstance.DestinatarioPessoa.NomeRazao,
                        () => entityInstance.DataLancamento, () => entityInstance.DataSaida, () => entityInstance.HoraSaida,
                        () => entityInstance.Observacao,
                        () => entityInstance.TransportadoraPessoa.Pessoa.Id,
                        () => entityInstance.TransportadoraEspecie,
                        () => entityInstance.TransportadoraMarcaVolumes,
                        () => entityInstance.TransportadoraModalidadeFrete,
                        () => entityInstance.TransportadoraNumeracao,
                        () => entityInstance.TransportadoraPesoLiquido,
                        () => entityInstance.TransportadoraPesoBruto,
                        () => entityInstance.TransportadoraQuantidade,
                        () => entityInstance.BaseCalculoIcmsValor,
                        () => entityInstance.BaseCalculoIcmsStValor,
                        () => entityInstance.IcmsValor,
                        () => entityInstance.IcmsDesoneradoValor,
                        () => entityInstance.IcmsStValor,
                        () => entityInstance.FcpStValor,
                        () => entityInstance.IpiValor,
                        () => entityInstance.PisValor,
                        () => entityInstance.CofinsValor,
                        () => entityInstance.TotalProdutosValor,
                        () => entityInstance.FreteValor,
                        () => entityInstance.DescontoValor,
                        () => entityInstance.SeguroValor,
                        () => entityInstance.OutrasDespesasValor,
                        () => entityInstance.TotalNotaValor,
                        () => entityInstance.NumeroProtocolo, () => entityInstance.NumeroProtocoloCancelamento,
                        () => entityInstance.Estado,
                        () => entityInstance.FreteFaturamentoValor,
                        () => entityInstance.ImpostosFaturamentoValor,
                        () => entityInstance.OutrosFaturamentoValor,
                        () => entityInstance.FreteFaturamentoPercentual,
                        () => entityInstance.ImpostosFaturamentoPercentual,
                        () => entityInstance.OutrosFaturamentoPercentual
                        ),
                        DetachedCriteria.New<NotaFiscalFornecedorVO>
                        (
                            () => entityInstance.Operacao.Empresa.Id == entityInstance.Operacao.Empresa.Id,
                            () => entityInstance.Operacao.Id == entityInstance.Operacao.Id
                        )
                    );

            // Fills each lookup with its entity using that entity's default text expressions, so
            // the description boxes show text and not just the id.
            txtPessoa.SearchEntity(EntityUtils.FillEntity(NotaFiscalFornecedor.Pessoa, NotaFiscalFornecedor.Pessoa.DefaultTextExpressions));
            txtModelo.SearchEntity(EntityUtils.FillEntity(NotaFiscalFornecedor.Modelo, NotaFiscalFornecedor.Modelo.DefaultTextExpressions));

            // Series and number have no lookup, so their text is set directly from the loaded
            // header.
            this.txtSerie.SetTextValue(this.NotaFiscalFornecedor.Serie);
            this.txtNumero.SetTextValue(this.NotaFiscalFornecedor.Numero);

            // All four identifying fields are locked, so the invoice being priced cannot be
            // switched from this page.
            this.txtPessoa.Disabled = true;
            this.txtModelo.Disabled = true;
            this.txtSerie.Disabled = true;
            this.txtNumero.Disabled = true;

            // Writing the billing values and percentages only on the first request leaves whatever
            // the fields hold after a postback in place instead of resetting it to the stored
            // invoice values.
            if (!this.IsPostBack)
            {
                this.txtFreteFaturamentoValor.SetTextValue(this.NotaFiscalFornecedor.FreteFaturamentoValor);
                this.txtImpostosFaturamentoValor.SetTextValue(this.NotaFiscalFornecedor.ImpostosFaturamentoValor);
                this.txtOutrosFaturamentoValor.SetTextValue(this.NotaFiscalFornecedor.OutrosFaturamentoValor);

                this.txtFreteFaturamentoPercentual.SetTextValue(this.NotaFiscalFornecedor.FreteFaturamentoPercentual);
                this.txtImpostosFaturamentoPercentual.SetTextValue(this.NotaFiscalFornecedor.ImpostosFaturamentoPercentual);
                this.txtOutrosFaturamentoPercentual.SetTextValue(this.NotaFiscalFornecedor.OutrosFaturamentoPercentual);
            }
        }

        /// <summary>
        /// Loads one item from the formation view by its primary key. Unlike the pending-item list
        /// and next-item queries, which select only RegraTributaria.Id and
        /// RegraTributariaModuloCalreLia.Id, it selects both rule entities whole, alongside the
        /// invoice billing totals and the packaging, unit and product data.
        /// </summary>
        public IFormacaoPrecoItemOrigem GetItemOrigem(string itemPrimaryKey)
        {
            NotaFiscalFornecedorItemFormacaoPrecoVW itemVO = new NotaFiscalFornecedorItemFormacaoPrecoVW();

            itemVO = EntityUtils.FillEntity(itemVO, itemPrimaryKey, ExpressionList.New<Object>
                 (() => itemVO,
                    () => itemVO.NotaFiscalFornecedor.FreteFaturamentoValor,
                    () => itemVO.NotaFiscalFornecedor.ImpostosFaturamentoValor,
                    () => itemVO.NotaFiscalFornecedor.OutrosFaturamentoValor,
                    () => itemVO.NotaFiscalFornecedor.FreteFaturamentoPercentual,
                    () => itemVO.NotaFiscalFornecedor.ImpostosFaturamentoPercentual,
                    () => itemVO.NotaFiscalFornecedor.OutrosFaturamentoPercentual,
                    () => itemVO.ProdutoEmbalagem.Id,
                    () => itemVO.ProdutoEmbalagem.Descricao,
                    () => itemVO.ProdutoEmbalagem.Ean,
                    () => itemVO.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                    () => itemVO.ProdutoEmbalagem.Produto.Id,
                    () => itemVO.ProdutoEmbalagem.Produto.Descricao,
                    () => itemVO.ProdutoEmbalagem.QtdeEmbalagem,
                    () => itemVO.ProdutoEmbalagem.RegraTributaria,
                    () => itemVO.ProdutoEmbalagem.RegraTributariaModuloCalreLia
                ));

            return itemVO;
        }

        /// <summary>
        /// Lists the operation's items that have no price formation yet, using the view chosen by
        /// the user preference, together with the invoice billing totals, packaging data, rule ids
        /// and the active-promotion flag.
        /// </summary>
        public IList<IFormacaoPrecoItemOrigem> GetFormacaoPrecoItemOrigemSemFormacaoPrecoList(string operacaoOrigemPrimaryKey)
        {
            NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
            notaFiscalFornecedor.Operacao = new OperacaoVO();

            ManagedEntityUtils.SetPrimaryKey(notaFiscalFornecedor.Operacao, operacaoOrigemPrimaryKey);

            NotaFiscalFornecedorItemSemFormacaoPrecoBaseVW notaFiscalFornecedorItemSemFormacaoPreco;

            // The Original view is taken when the preference is set; the product grid's filter and
            // column methods make the same choice, so the list and the grid read the same view.
            if (IsFormarPrecoNotaFiscalFornecedorUsarUnidadeTributavel())
            {
                notaFiscalFornecedorItemSemFormacaoPreco = new NotaFiscalFornecedorItemSemFormacaoPrecoOriginalVW();
            }
            else
            {
                notaFiscalFornecedorItemSemFormacaoPreco = new NotaFiscalFornecedorItemSemFormacaoPrecoVW();
            }

            // Rows are ordered by Id only, while the product grid and
            // GetNextFormacaoPrecoItemOrigemSemFormacaoPreco order by IdOriginal first, so this
            // list can come back in a different order than the grid shows.
            IList<IFormacaoPrecoItemOrigem> items = EntityUtils.GetAll<IFormacaoPrecoItemOrigem>(notaFiscalFornecedorItemSemFormacaoPreco, OrderBy.NewArray(() => notaFiscalFornecedorItemSemFormacaoPreco.Id),
                ExpressionList.New(() => notaFiscalFornecedorItemSemFormacaoPreco,
                    () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.FreteFaturamentoValor,
                    () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.ImpostosFaturamentoValor,
                    () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.OutrosFaturamentoValor,
                    () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.FreteFaturamentoPercentual,
                    () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.ImpostosFaturamentoPercentual,
                    () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.OutrosFaturamentoPercentual,
                    () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.Id,
                    () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.Descricao,
                    () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.Ean,
                    () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                    () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.Produto.Id,
                    () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.Produto.Descricao,
                    () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.RegraTributaria.Id,
                    () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.RegraTributariaModuloCalreLia.Id,
                    () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.QtdeEmbalagem,
                    () => notaFiscalFornecedorItemSemFormacaoPreco.IsPromocaoAtiva
                )
                ,
                DetachedCriteria.New(() => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.Operacao.Id == notaFiscalFornecedor.Operacao.Id,
                                     () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.Operacao.Empresa.Id == notaFiscalFornecedor.Operacao.Empresa.Id
                )
            );

            return items;
        }

        /// <summary>
        /// Returns the first pending item of the operation, or null when the query finds none, in
        /// the same IdOriginal-then-Id order as the product grid, so it matches the grid's top row.
        /// </summary>
        public IFormacaoPrecoItemOrigem GetNextFormacaoPrecoItemOrigemSemFormacaoPreco(string operacaoOrigemPrimaryKey)
        {
            NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
            notaFiscalFornecedor.Operacao = new OperacaoVO();

            ManagedEntityUtils.SetPrimaryKey(notaFiscalFornecedor.Operacao, operacaoOrigemPrimaryKey);


            // The entity manager is owned here and disposed when the using block ends; ToArray
            // reads the rows before that happens, so the returned item no longer depends on the
            // open manager.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                NotaFiscalFornecedorItemSemFormacaoPrecoBaseVW notaFiscalFornecedorItemSemFormacaoPreco;

                // The view choice matches the one made in
                // GetFormacaoPrecoItemOrigemSemFormacaoPrecoList and in the product grid methods.
                if (IsFormarPrecoNotaFiscalFornecedorUsarUnidadeTributavel())
                {
                    notaFiscalFornecedorItemSemFormacaoPreco = new NotaFiscalFornecedorItemSemFormacaoPrecoOriginalVW();
                }
                else
                {
                    notaFiscalFornecedorItemSemFormacaoPreco = new NotaFiscalFornecedorItemSemFormacaoPrecoVW();
                }

                // Example of the order: pending rows with (IdOriginal, Id) of (3, 7), (1, 5) and
                // (1, 4) sort as (1, 4), (1, 5), (3, 7), so the item with Id 4 is returned. Max(1)
                // is followed by FirstOrDefault, which yields that first row, or null when the
                // result is empty.
                return
                    QueryCommand.Of(em, notaFiscalFornecedorItemSemFormacaoPreco).Select(() => notaFiscalFornecedorItemSemFormacaoPreco,
                        () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.FreteFaturamentoValor,
                        () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.ImpostosFaturamentoValor,
                        () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.OutrosFaturamentoValor,
                        () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.FreteFaturamentoPercentual,
                        () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.ImpostosFaturamentoPercentual,
                        () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.OutrosFaturamentoPercentual,
                        () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.Id,
                        () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.Descricao,
                        () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.Ean,
                        () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                        () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.Produto.Id,
                        () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.Produto.Descricao,
                        () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.RegraTributaria.Id,
                        () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.RegraTributariaModuloCalreLia.Id,
                        () => notaFiscalFornecedorItemSemFormacaoPreco.ProdutoEmbalagem.QtdeEmbalagem)
                        .Where(() => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.Operacao.Id == notaFiscalFornecedor.Operacao.Id,
                                                 () => notaFiscalFornecedorItemSemFormacaoPreco.NotaFiscalFornecedor.Operacao.Empresa.Id == notaFiscalFornecedor.Operacao.Empresa.Id)
                        .OrderBy(OrderBy.NewArray(() => notaFiscalFornecedorItemSemFormacaoPreco.IdOriginal, () => notaFiscalFornecedorItemSemFormacaoPreco.Id))
                        .Max(1).ToArray<NotaFiscalFornecedorItemSemFormacaoPrecoBaseVW>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Lists every item of the operation from the formation view, whether or not it already has
        /// a price formation, with the whole rule entities and the billing totals; no order is
        /// requested, so the row order is whatever the query returns.
        /// </summary>
        public IList<IFormacaoPrecoItemOrigem> GetItemOrigemList(string operacaoOrigemPrimaryKey)
        {
            NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
            notaFiscalFornecedor.Operacao = new OperacaoVO();

            ManagedEntityUtils.SetPrimaryKey(notaFiscalFornecedor.Operacao, operacaoOrigemPrimaryKey);

            NotaFiscalFornecedorItemFormacaoPrecoVW notaFiscalFornecedorItemVO = new NotaFiscalFornecedorItemFormacaoPrecoVW();

            IList<IFormacaoPrecoItemOrigem> items = EntityUtils.GetAll<IFormacaoPrecoItemOrigem>(notaFiscalFornecedorItemVO,
                ExpressionList.New(() => notaFiscalFornecedorItemVO,
                    () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.FreteFaturamentoValor,
                    () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.ImpostosFaturamentoValor,
                    () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.OutrosFaturamentoValor,
                    () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.FreteFaturamentoPercentual,
                    () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.ImpostosFaturamentoPercentual,
                    () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.OutrosFaturamentoPercentual,
                    () => notaFiscalFornecedorItemVO.ProdutoEmbalagem.Id,
                    () => notaFiscalFornecedorItemVO.ProdutoEmbalagem.RegraTributaria,
                    () => notaFiscalFornecedorItemVO.ProdutoEmbalagem.RegraTributariaModuloCalreLia,
                    () => notaFiscalFornecedorItemVO.ProdutoEmbalagem.QtdeEmbalagem,
                    () => notaFiscalFornecedorItemVO.ProdutoEmbalagem.Produto.Id
                )
                ,
                DetachedCriteria.New(() => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Operacao.Id == notaFiscalFornecedor.Operacao.Id,
                                     () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Operacao.Empresa.Id == notaFiscalFornecedor.Operacao.Empresa.Id)
            );

            return items;
        }

        /// <summary>
        /// Builds the starting price formation for one invoice item. Entry rates come from the
        /// item, exit rates come from the packaging's tax rule, margin and commission start at
        /// zero, and entry amounts are the item's totals divided by its quantity. The cast throws
        /// InvalidCastException for any other origin type.
        /// </summary>
        public FormacaoPrecoBaseVO GetFormacaoPrecoBaseNested(IFormacaoPrecoItemOrigem itemOrigem)
        {
            NotaFiscalFornecedorItemVO entityNotaFormada = (NotaFiscalFornecedorItemVO)itemOrigem;

            // The calreLia rule takes precedence, and the plain RegraTributaria is used only when
            // the embalagem has no calreLia rule. The null-conditional operators also cover a
            // missing ProdutoEmbalagem, which leaves the rule null.
            RegraTributariaVO regraTributariaEntrada = entityNotaFormada.ProdutoEmbalagem
                            ?.RegraTributariaModuloCalreLia
                            ?? entityNotaFormada.ProdutoEmbalagem
                            ?.RegraTributaria;

            // Without either rule there are no exit rates to copy, so the item is rejected with a
            // message naming the packaging EAN.
            if (regraTributariaEntrada == null)
            {
                throw new Exception(String.Format("Embalagem {0} sem regra tributária.", entityNotaFormada.ProdutoEmbalagem.Ean));
            }

            FormacaoPrecoBaseVO formacaoPreco = new FormacaoPrecoBaseVO();
            formacaoPreco.ProdutoEmbalagem = entityNotaFormada.ProdutoEmbalagem;
            // The gross unit value is the purchase price and also the base for every percentage
            // derived below.
            formacaoPreco.PrecoCompra = entityNotaFormada.ValorUnitarioBruto;

            // Entry percentages are copied as recorded on the invoice item, so no entry rate is
            // recalculated here.
            formacaoPreco.AliquotaReducaoIcmsEntradaPercentual = entityNotaFormada.ReducaoIcmsPercentual;
            formacaoPreco.AliquotaIcmsEntradaPercentual = entityNotaFormada.IcmsPercentual;
            formacaoPreco.AliquotaIcmsStCreditoEntradaPercentual = entityNotaFormada.IcmsStCreditoPercentual;
            formacaoPreco.AliquotaReducaoIcmsStEntradaPercentual = entityNotaFormada.ReducaoIcmsStPercentual;
            formacaoPreco.AliquotaIcmsStEntradaPercentual = entityNotaFormada.IcmsStPercentual;
            formacaoPreco.MvaEntradaPercentual = entityNotaFormada.MvaPercentual;
            formacaoPreco.AliquotaIpiEntradaPercentual = entityNotaFormada.IpiPercentual;
            formacaoPreco.AliquotaPisEntradaPercentual = entityNotaFormada.PisPercentual;
            formacaoPreco.AliquotaCofinsEntradaPercentual = entityNotaFormada.CofinsPercentual;
            
            // Exit rates come from the chosen rule, with calreLia taking precedence as set above.
            formacaoPreco.ImpostoRendaSaidaPercentual = regraTributariaEntrada.AliquotaImpostoRendaSaida;
            formacaoPreco.AliquotaCsllSaidaPercentual = regraTributariaEntrada.AliquotaCsllSaida;
            formacaoPreco.AliquotaCppSaidaPercentual = regraTributariaEntrada.AliquotaCppSaida;
            formacaoPreco.AliquotaIcmsSaidaPercentual = regraTributariaEntrada.AliquotaIcmsSaida;
            formacaoPreco.AliquotaReducaoIcmsSaidaPercentual = regraTributariaEntrada.AliquotaReducaoIcmsSaida;
            formacaoPreco.AliquotaIcmsStSaidaPercentual = regraTributariaEntrada.AliquotaIcmsStSaida;
            formacaoPreco.MvaSaidaPercentual = regraTributariaEntrada.MvaSaida;
            formacaoPreco.AliquotaIpiSaidaPercentual = regraTributariaEntrada.AliquotaIpiSaida;
            formacaoPreco.AliquotaPisSaidaPercentual = regraTributariaEntrada.AliquotaPisSaida;
            formacaoPreco.AliquotaCofinsSaidaPercentual = regraTributariaEntrada.AliquotaCofinsSaida;
            // Operating cost, commission and both profit margins start at zero, for the user to
            // set on the formation.
            formacaoPreco.CustoFuncionalPercentual = decimal.Zero;
            formacaoPreco.ComissaoSaidaPercentual = decimal.Zero;
            formacaoPreco.LucroPercentual = decimal.Zero;
            formacaoPreco.LucroAtacadoPercentual = decimal.Zero;
            // Per-unit freight is rounded to two decimals before its percentage is taken, so the
            // percentage reflects the rounded value. For example, a freight of 10.00 over a
            // quantity of 3 gives 3.3333, stored as 3.33.
            formacaoPreco.FreteValorEntradaValor = MathUtils.RoundD(entityNotaFormada.FreteValor / entityNotaFormada.Quantidade, 2);
            formacaoPreco.FreteValorEntradaPercentual = FinancialsUtils.GetPercentualValue(entityNotaFormada.ValorUnitarioBruto, formacaoPreco.FreteValorEntradaValor);
            formacaoPreco.OutrasDespesasEntradaValor = MathUtils.RoundD(entityNotaFormada.OutrasDespesas / entityNotaFormada.Quantidade, 2);
            formacaoPreco.OutrasDespesasEntradaPercentual = FinancialsUtils.GetPercentualValue(entityNotaFormada.ValorUnitarioBruto, formacaoPreco.OutrasDespesasEntradaValor);

            // Discount follows the same divide, round, then percentage pattern as freight and
            // other expenses.
            formacaoPreco.DescontoValorEntradaValor = MathUtils.RoundD(entityNotaFormada.DescontoValor / entityNotaFormada.Quantidade, 2);
            formacaoPreco.DescontoValorEntradaPercentual = FinancialsUtils.GetPercentualValue(entityNotaFormada.ValorUnitarioBruto, formacaoPreco.DescontoValorEntradaValor);
            // These tax amounts get only a per-unit value, because their percentages were already
            // copied from the item above; desonerated ICMS is the exception and gets a percentage
            // computed against the gross unit value.
            formacaoPreco.AliquotaIcmsEntradaValor = MathUtils.RoundD(entityNotaFormada.IcmsValor / entityNotaFormada.Quantidade, 2);
            formacaoPreco.IcmsDesoneradoEntradaValor = MathUtils.RoundD(entityNotaFormada.IcmsDesoneradoValor / entityNotaFormada.Quantidade, 2);
            formacaoPreco.IcmsDesoneradoEntradaPercentual = FinancialsUtils.GetPercentualValue(entityNotaFormada.ValorUnitarioBruto, formacaoPreco.IcmsDesoneradoEntradaValor);
            formacaoPreco.AliquotaIcmsStCreditoEntradaValor = MathUtils.RoundD(entityNotaFormada.IcmsStCreditoValor / entityNotaFormada.Quantidade, 2);
            formacaoPreco.AliquotaIcmsStEntradaValor = MathUtils.RoundD(entityNotaFormada.IcmsStValor / entityNotaFormada.Quantidade, 2);
            formacaoPreco.PautaEntradaValor = MathUtils.RoundD(entityNotaFormada.PautaValor / entityNotaFormada.Quantidade, 2);
            formacaoPreco.FcpStEntradaValor = MathUtils.RoundD(entityNotaFormada.FcpStValor / entityNotaFormada.Quantidade, 2);
            formacaoPreco.AliquotaIpiEntradaValor = MathUtils.RoundD(entityNotaFormada.IpiValor / entityNotaFormada.Quantidade, 2);
            formacaoPreco.AliquotaPisEntradaValor = MathUtils.RoundD(entityNotaFormada.PisValor / entityNotaFormada.Quantidade, 2);
            formacaoPreco.AliquotaCofinsEntradaValor = MathUtils.RoundD(entityNotaFormada.CofinsValor / entityNotaFormada.Quantidade, 2);

            // The item's proportional share of the invoice's freight, tax and other billing
            // amounts, the same three values that PreencherFaturamentoExtras fills.
            formacaoPreco.FreteFaturamentoEntradaValor = NotaFiscalFornecedorBusiness.GetFreteFaturamentoProporcional(entityNotaFormada);
            formacaoPreco.ImpostosFaturamentoEntradaValor = NotaFiscalFornecedorBusiness.GetImpostosFaturamentoProporcional(entityNotaFormada);
            formacaoPreco.OutrosFaturamentoEntradaValor = NotaFiscalFornecedorBusiness.GetOutrosFaturamentoProporcional(entityNotaFormada);

            return formacaoPreco;
        }

        /// <summary>
        /// Lists the price-formation items already recorded for the operation, matched through the
        /// formation's origin operation on both company and id, adding the packaging description to
        /// the item's own columns.
        /// </summary>
        public IList<FormacaoPrecoBaseVO> GetFormacaoPrecoItemList(string operacaoOrigemPrimaryKey)
        {
            NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
            notaFiscalFornecedor.Operacao = new OperacaoVO();

            ManagedEntityUtils.SetPrimaryKey(notaFiscalFornecedor.Operacao, operacaoOrigemPrimaryKey);

            OperacaoFormacaoPrecoItemVO notaFiscalFornecedorFormacaoPrecoItemVO = new OperacaoFormacaoPrecoItemVO();

            IList<FormacaoPrecoBaseVO> items =
                EntityUtils.GetAll<FormacaoPrecoBaseVO>(notaFiscalFornecedorFormacaoPrecoItemVO, ExpressionList.New(() => notaFiscalFornecedorFormacaoPrecoItemVO,
                                                                                                            () => notaFiscalFornecedorFormacaoPrecoItemVO.ProdutoEmbalagem.Descricao),
                DetachedCriteria.New(() => notaFiscalFornecedorFormacaoPrecoItemVO.OperacaoFormacaoPreco.OperacaoOrigem.Empresa.Id == notaFiscalFornecedor.Operacao.Empresa.Id,
                                        () => notaFiscalFornecedorFormacaoPrecoItemVO.OperacaoFormacaoPreco.OperacaoOrigem.Id == notaFiscalFornecedor.Operacao.Id)
                                    );

            return items;

        }

        /// <summary>
        /// Fills the master's quantity and new due-date fields from the invoice item. A null item
        /// passes through the cast as null and is skipped, while a non-null item of another type
        /// throws at the cast before the check is reached.
        /// </summary>
        public void ProcessarCarregamentoPrecoCompletoDadosExtras(IFormacaoPrecoItemOrigem itemOrigem)
        {
            NotaFiscalFornecedorItemVO entityItemNota = (NotaFiscalFornecedorItemVO)itemOrigem;

            if (entityItemNota != null)
            {
                Master.txtProdutoQtdNota.SetTextValue(entityItemNota.Quantidade);
                Master.txtProdutoDataVencimentoNovo.SetTextValue(entityItemNota.DataVencimento);
            }
        }

        #region Operacao

        /// <summary>
        /// Restricts the product grid to the current operation's items. When the hidden key is
        /// empty no operation filter is added at all, so the grid's rows are left unrestricted by
        /// operation.
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(Master.HiddenOperacaoPrimaryKey.StatelessValue)))
            {
                NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
                notaFiscalFornecedor.Operacao = new OperacaoVO();

                ManagedEntityUtils.SetPrimaryKey(notaFiscalFornecedor.Operacao, EncryptUtils.Decrypt(FormaterUtils.FormatString(Master.HiddenOperacaoPrimaryKey.StatelessValue)));

                NotaFiscalFornecedorItemSemFormacaoPrecoBaseVW entityInstance;

                // The filter paths are built on the same view type that gridProdutos_FrmLoad
                // configures, chosen from the same preference.
                if (IsFormarPrecoNotaFiscalFornecedorUsarUnidadeTributavel())
                {
                    entityInstance = new NotaFiscalFornecedorItemSemFormacaoPrecoOriginalVW();
                }
                else
                {
                    entityInstance = new NotaFiscalFornecedorItemSemFormacaoPrecoVW();
                }

                // Both company and id of the decrypted operation key are applied, matching the
                // criteria used by the list callbacks.
                this.Master.GridProdutos.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Operacao.Empresa.Id, notaFiscalFornecedor.Operacao.Empresa.Id);
                this.Master.GridProdutos.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Operacao.Id, notaFiscalFornecedor.Operacao.Id);
            }
        }

        /// <summary>
        /// Configures the pending-items grid over the preference-chosen view: no automatic load, no
        /// paging and a hidden footer, so the grid shows all filtered rows once it is loaded.
        /// </summary>
        void gridProdutos_FrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {

            NotaFiscalFornecedorItemSemFormacaoPrecoBaseVW entityInstance;

            if (IsFormarPrecoNotaFiscalFornecedorUsarUnidadeTributavel())
            {
                entityInstance = new NotaFiscalFornecedorItemSemFormacaoPrecoOriginalVW();
            }
            else
            {
                entityInstance = new NotaFiscalFornecedorItemSemFormacaoPrecoVW();
            }
            

            // Grid
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            // Same IdOriginal-then-Id order as GetNextFormacaoPrecoItemOrigemSemFormacaoPreco, so
            // the item offered next is the grid's first row.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.IdOriginal, () => entityInstance.Id);
            args.GridPanel.FooterToolBar.Visible = false;


            // Id is kept as a hidden column while IdOriginal is shown under the same "Item"
            // header; both are columns of the search config, and the order above uses both.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id,
                new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Item", Width = 45, Hidden = true, Renderer = new Rendering.IntegerRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IdOriginal,
                new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Item", Width = 45, Renderer = new Rendering.IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CodigoProduto,
                new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Ref.", Width = 60, Renderer = new Rendering.IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ean,
                new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Ean", Width = 110, Renderer = new Rendering.TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id,
                new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Embal.", Width = 80, Renderer = new Rendering.IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao,
                new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Descrição", Width = 200, Renderer = new Rendering.TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "UN", Width = 50, Renderer = new Rendering.IntegerRenderer() });
            // Quantity shows up to four decimals and drops trailing zeros.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade,
                new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Qtd", Width = 60, Renderer = new Rendering.DoubleRenderer("0.####"), Alignment = Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioBruto,
                new Grids.Columns.ColumnMetaData { Fixed = true, Header = "Vlr", Width = 60, Renderer = new Rendering.DoubleRenderer(), Alignment = Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido,
                new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Total", Width = 80, Alignment = Alignment.Right });
            // The condition casts the cell value to Boolean: a true value shows the sales icon and
            // a false value shows nothing.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsPromocaoAtiva,
                new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Promoção?", Width = 80, Renderer = new Rendering.ConditionalRenderer(new Rendering.ImageRenderer() { ImageClass = "css-class-icon-Sales", Renderer = new Rendering.EmptyRenderer() }, new Rendering.EmptyRenderer(), (x) => ((Boolean)x)) });
        }
        #endregion

        #region FormacoesPreco
        /// <summary>
        /// Limits the formations grid to formations whose origin operation matches the decrypted
        /// hidden key on company and id; with an empty key no filter is added.
        /// </summary>
        private void gridFormacoesPreco_PrepareGridFilters()
        {
            OperacaoFormacaoPrecoItemVO entityInstance = new OperacaoFormacaoPrecoItemVO();

            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(Master.HiddenOperacaoPrimaryKey.StatelessValue)))
            {
                NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
                notaFiscalFornecedor.Operacao = new OperacaoVO();

                ManagedEntityUtils.SetPrimaryKey(notaFiscalFornecedor.Operacao, EncryptUtils.Decrypt(FormaterUtils.FormatString(Master.HiddenOperacaoPrimaryKey.StatelessValue)));
                this.Master.GridFormacoesPreco.AddPreFilter(() => entityInstance.OperacaoFormacaoPreco.OperacaoOrigem.Empresa.Id, notaFiscalFornecedor.Operacao.Empresa.Id);
                this.Master.GridFormacoesPreco.AddPreFilter(() => entityInstance.OperacaoFormacaoPreco.OperacaoOrigem.Id, notaFiscalFornecedor.Operacao.Id);
            }
        }

        /// <summary>
        /// Configures the grid of formations already recorded for the operation, ordered by
        /// ItemPrimaryKey, with no automatic load, no paging and a hidden footer.
        /// </summary>
        void gridFormacoesPreco_FrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            #region instantiations
            OperacaoFormacaoPrecoItemVO entityInstance = new OperacaoFormacaoPrecoItemVO();
            #endregion

            // Grid
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.ItemPrimaryKey);
            args.GridPanel.FooterToolBar.Visible = false;

            // The first column passes the whole item to the master's StatusPrecoRenderer, which
            // draws the status cell and cannot be sorted.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new Grids.Columns.ColumnMetaData { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new Rendering.DelegateRenderer<OperacaoFormacaoPrecoItemVO>(Master.StatusPrecoRenderer) }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Produto.Id,
            new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Produto", Width = 80, Renderer = new Rendering.IntegerRenderer() }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id,
                new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Embalagem", Width = 80, Renderer = new Rendering.IntegerRenderer() }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Ean,
                new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Ean", Width = 120, Renderer = new Rendering.IntegerRenderer() }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Descricao,
                new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Descrição", Width = 200, Renderer = new Rendering.IntegerRenderer() }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "UN", Width = 50, Renderer = new Rendering.IntegerRenderer() });

            // Previous sale price, purchase, cost and new sale price sit side by side,
            // right-aligned, for comparing the result of the formation.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoVendaAnterior,
              new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Anterior", Width = 80, Renderer = new Rendering.DoubleRenderer(), Alignment = Alignment.Right });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoCompra,
               new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Compra", Width = 80, Renderer = new Rendering.DoubleRenderer(), Alignment = Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoCusto,
               new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Custo", Width = 80, Renderer = new Rendering.DoubleRenderer(), Alignment = Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoVenda,
               new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Venda", Width = 80, Renderer = new Rendering.DoubleRenderer(), Alignment = Alignment.Right });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataUltimaAlteracao,
                new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Data", Width = 80, Renderer = new Rendering.DateRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.TabelaPreco.Id,
                new Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Tabela", Width = 60, Renderer = new Rendering.IntegerRenderer() });
        }

        #endregion

        /// <summary>
        /// Hides Page.Master with the typed master; the cast throws InvalidCastException if the
        /// page runs under any other master, and OnInit uses this property on every request.
        /// </summary>
        public WMFormacaoPrecoOperacao Master
        {
            get { return (WMFormacaoPrecoOperacao)((Page)this).Master; }
        }
    }
}
