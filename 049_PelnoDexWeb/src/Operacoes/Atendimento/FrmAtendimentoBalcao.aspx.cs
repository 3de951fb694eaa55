/*
 * Holds the page-level state of a counter-service screen: string keys for release, break-even and
 * origin cases, per-request entity fields, static lists of property expressions shared by all
 * requests, fifteen generic service-order controls, three dynamic SQL batches and the typed fields
 * for the tab panel and its windows. Each SQL batch turns one grade and one base package into a
 * pivoted matrix with one row per distinct active row description and one column per active grade
 * column. The batches differ only in what a cell holds: a package id, a stock quantity or a
 * tooltip text. Their column names all carry the grade column id, so their results for the same
 * grade can be matched cell by cell.
 */
using Ext.Net;
using PelnoDex.Core;
using PelnoDex.Domain;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.OrdemServico;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Liberacao.Model;
using PelnoDex.Web.Operacoes.Atendimento.Faturamento;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        #region constantes

        /// <summary>
        /// Public const strings are copied into any assembly that reads them at compile time, so
        /// changing a value here also requires rebuilding those callers. The eight CONFIRMAR_ keys
        /// all differ from one another, and each exists in a service and a product variant, so one
        /// key names both the adjustment kind and the item kind.
        /// </summary>
        public const string CONFIRMAR_SERVICO_LIBERACAO = "servico";
        public const string CONFIRMAR_PRODUTO_LIBERACAO = "produto";
        public const string CONFIRMAR_DESCONTO_LIBERACAO_SERVICO = "desconto-servico";
        public const string CONFIRMAR_DESCONTO_LIBERACAO_PRODUTO = "desconto-produto";
        public const string CONFIRMAR_ACRESCIMO_LIBERACAO_SERVICO = "acrescimo-servico";
        public const string CONFIRMAR_ACRESCIMO_LIBERACAO_PRODUTO = "acrescimo-produto";
        public const string CONFIRMAR_OUTRAS_DESPESAS_LIBERACAO_SERVICO = "outra-despesas-servico";
        public const string CONFIRMAR_OUTRAS_DESPESAS_LIBERACAO_PRODUTO = "outra-despesas-produto";
        /// <summary>
        /// These two keys are set apart from the item-level CONFIRMAR_ keys: their names carry no
        /// service or product suffix.
        /// </summary>
        public const string CONDICIONAL_LIBERACAO = "condicional";
        public const string PREVENDA_LIBERACAO = "prevenda";
        /// <summary>
        /// The key value does not spell the same as the constant name, so any comparison must use
        /// the constant and not a retyped literal.
        /// </summary>
        public const string CALCULAR_PONTO_EQUILIBRIO = "pontoEsquilibrio";
        public const string EXIBIR_PONTO_EQUILIBRIO_ITEM = "pontoEsquilibrioItem";
        /// <summary>
        /// Unlike the public keys, these two are private, so only code inside this class can use
        /// their values.
        /// </summary>
        private const string ANULADO = "anulado";
        private const string ZERO = "zero";
        /// <summary>
        /// The pair of origin keys lets one handler tell whether it was reached from a grid or from
        /// a window by comparing against these values.
        /// </summary>
        public const string ORIGEM_GRID = "origemGrid";
        public const string ORIGEM_WINDOW = "origemWindow";
        /// <summary>
        /// Both values are plain words with no separators, so they stay distinct from the
        /// hyphenated confirmation keys above.
        /// </summary>
        public const string ORDEM_SERVICO_ABERTURA = "ordemServicoAbertura";
        public const string ATENDIMENTO = "atendimento";

        private const int heightPadrao = 285;
        #endregion

        #region Members

        /// <summary>
        /// ASP.NET creates a new page object for each request, so these instance fields start empty
        /// on every postback. Unlike the static expression lists, nothing here is shared between
        /// users.
        /// </summary>
        private AtendimentoVO Atendimento;
        /// <summary>
        /// Typed as ServicoVO and ProdutoConsultaVW, this field and the next are separate from
        /// Atendimento. Setting one of them leaves the other two unchanged.
        /// </summary>
        private ServicoVO servicoConsulta;
        private ProdutoConsultaVW produtoConsulta;

        #endregion

        //Controls Menu
        PMenuItem menuIncluirItem;
        /// <summary>
        /// Each menu item is a separate private instance field, so it is null until assigned during
        /// the request that uses it.
        /// </summary>
        PMenuItem menuIncluirServicoItem;
        PMenuItem menuEditarServicoItem;
        PMenuItem menuExcluirServicoItem;
        PMenuItem menuDetalharServicoItem;
        PMenuItem menuJustificarServicoItem;
        PMenuItem menuRateioComissaoServicoItem;
        /// <summary>
        /// The sale-item menu entries mirror the service-item entries one for one, except for the
        /// commission-split entry, which exists only on the service side.
        /// </summary>
        PMenuItem menuIncluirVendaItem;
        PMenuItem menuEditarVendaItem;
        PMenuItem menuExcluirVendaItem;
        PMenuItem menuDetalharVendaItem;
        PMenuItem menuJustificarVendaItem;

        #region Hidden Fields

        /// <summary>
        /// These lists are static, so they are shared by every user and request in the application
        /// domain; fill them only once and treat them as read-only afterwards, since concurrent
        /// writes are not synchronised.
        /// </summary>
        /// <summary>
        /// Expression lists pick the entity properties that get mirrored into hidden fields for
        /// each part of the screen.
        /// </summary>
        private static ICollection<Expression<Func<object>>> atendimentoItemQuantidadeExpressionList;
        /// <summary>
        /// As static reference fields, each list is null until it is first assigned, so a read
        /// before the one-time fill sees null rather than an empty collection.
        /// </summary>
        private static ICollection<Expression<Func<object>>> atendimentoItemEstadoExpressionList;
        private static ICollection<Expression<Func<object>>> atendimentoItemCheioExpressionList;
        private static ICollection<Expression<Func<object>>> pontoEquilibrioRegraTributariaExpressionList;
        /// <summary>
        /// When a lambda returning a value-type property is stored as
        /// Expression&lt;Func&lt;object&gt;&gt;, its body is wrapped in a Convert node for the
        /// boxing. Code that reads the member name must unwrap that node first.
        /// </summary>
        private static ICollection<Expression<Func<object>>> clienteIdExpressionList;
        private static ICollection<Expression<Func<object>>> clienteEnderecoExpressionList;
        private static ICollection<Expression<Func<object>>> clienteNomeExpressionList;
        private static ICollection<Expression<Func<object>>> pessoaAutorizadaNomeExpressionList;
        private static ICollection<Expression<Func<object>>> pessoaIdExpressionList;
        private static ICollection<Expression<Func<object>>> pessoaEnderecoExpressionList;
        private static ICollection<Expression<Func<object>>> vendedorNomeExpressionList;
        private static ICollection<Expression<Func<object>>> supervisorDescontoMaximoGeralExpressionList;
        private static ICollection<Expression<Func<object>>> condicionalEstadoExpressionList;

        #endregion

        #region Controles Orçamento de Serviço

        /// <summary>
        /// These fields are typed only as Control, so they can hold any kind of control. Reading a
        /// typed value from one requires a cast to its concrete type, and a wrong cast fails at run
        /// time.
        /// </summary>
        private Control OsCampo1;
        private Control OsCampo2;
        private Control OsCampo3;
        private Control OsCampo4;
        private Control OsCampo5;
        private Control OsCampo6;
        private Control OsCampo7;
        private Control OsCampo8;
        private Control OsCampo9;
        private Control OsCampo10;
        private Control OsCampo11;

        /// <summary>
        /// The fifteen OsCampo fields are numbered in sequence, with blank lines splitting them
        /// into groups of eleven, two and two.
        /// </summary>
        private Control OsCampo12;
        private Control OsCampo13;

        private Control OsCampo14;
        private Control OsCampo15;

        #endregion

        #region queryGrade

        private const string SqlQueryGrade = @"
                DECLARE @Grade INT = @cGrade;
				DECLARE @ProdutoEmbalagemBaseId INT = @cProdutoEmbalagemBaseId;
                DECLARE @Columns NVARCHAR(MAX);

                SET @Columns = STUFF((
                  SELECT ',' 
                    + QUOTENAME(GC.Descricao + '|' + CAST(GC.cGradeColuna AS VARCHAR))
                  FROM TbCad_GradeColuna GC
                  WHERE GC.cGrade = @Grade
						AND GC.IsInativo = 0
                  ORDER BY GC.cGradeColuna
                  FOR XML PATH('')
                ), 1, 1, '');

                DECLARE @Query AS NVARCHAR(MAX);

                SET @Query = 'SELECT * FROM (
				SELECT * FROM (
	                SELECT
                        GC.Descricao + ''|'' + CAST(GC.cGradeColuna AS VARCHAR) AS Coluna,
		                GL.Descricao AS Linha,
		                P.cProdutoEmbalagem AS Embalagem
	                FROM TbCad_GradeColuna AS GC
	                INNER JOIN TbCad_Grade G ON G.cGrade = GC.cGrade
	                INNER JOIN TbCad_GradeLinha AS GL ON GL.cGrade = G.cGrade	
	                LEFT JOIN TbCad_ProdutoEmbalagem P ON P.cGradeColuna = GC.cGradeColuna AND P.cGradeLinha = GL.cGradeLinha AND P.cProdutoEmbalagemGradeBase = ' + CAST(@ProdutoEmbalagemBaseId AS VARCHAR) + '
	                WHERE
						GL.IsInativo = 0
						AND GC.IsInativo = 0
						AND G.IsInativo = 0
		                AND G.cGrade = ' + CAST(@Grade AS VARCHAR) + '
                ) AS Q
                PIVOT (
                    MAX(Embalagem)
                    FOR Coluna IN (' + @Columns + ') 
                ) AS PVT) AS QF
				ORDER BY QF.Linha';

                EXECUTE(@Query);";

        private const string SqlQueryGradeEstoque = @"
                DECLARE @Grade INT = @cGrade;
				DECLARE @ProdutoEmbalagemBaseId INT = @cProdutoEmbalagemBaseId;
                DECLARE @Empresa VARCHAR(5) = @cEmpresa;
                DECLARE @Columns NVARCHAR(MAX);

                SET @Columns = STUFF((
                    SELECT ',' 
                        + QUOTENAME(CAST(GC.cGradeColuna AS VARCHAR) + '_Renderer')
                    FROM TbCad_GradeColuna GC
                    WHERE GC.cGrade = @Grade
						AND GC.IsInativo = 0
                    ORDER BY GC.cGradeColuna
                    FOR XML PATH('')
                ), 1, 1, '');

                DECLARE @Query AS NVARCHAR(MAX);

                SET @Query = 'SELECT * FROM (
                SELECT * FROM (
	                SELECT
                        CAST(GC.cGradeColuna AS VARCHAR) + ''_Renderer'' AS Coluna,
		                GL.Descricao AS Linha,
						CASE
							WHEN P.cProdutoEmbalagem IS NOT NULL THEN COALESCE(E.EstoqueAtual, 0)
							ELSE NULL
						END AS Estoque
	                FROM TbCad_GradeColuna AS GC
	                INNER JOIN TbCad_Grade G ON G.cGrade = GC.cGrade
	                INNER JOIN TbCad_GradeLinha AS GL ON GL.cGrade = G.cGrade	
	                LEFT JOIN TbCad_ProdutoEmbalagem P ON P.cGradeColuna = GC.cGradeColuna AND P.cGradeLinha = GL.cGradeLinha AND P.cProdutoEmbalagemGradeBase = ' + CAST(@ProdutoEmbalagemBaseId AS VARCHAR) + '
	                LEFT JOIN TbCad_ProdutoEstoque E ON E.cProdutoEmbalagem = P.cProdutoEmbalagem AND E.cEmpresa = ' + CAST(CAST(@Empresa AS INT) AS VARCHAR) + '
	                WHERE
		                GL.IsInativo = 0
		                AND GC.IsInativo = 0
		                AND G.IsInativo = 0
		                AND G.cGrade = ' + CAST(@Grade AS VARCHAR) + '
                ) AS Q
                PIVOT (
                    MAX(Estoque)
                    FOR Coluna IN (' + @Columns + ') 
                ) AS PVT) AS QF
                ORDER BY QF.Linha';

                EXECUTE(@Query);";

        /// <summary>
        /// Tooltip variant of the grade matrix. Columns are named "&lt;id&gt;_Tooltip", and each
        /// cell is "&lt;package id&gt; - &lt;package description&gt;", so package 12 described X
        /// gives "12 - X". Concatenating with a NULL package yields NULL, so a cell with no package
        /// has no tooltip.
        /// </summary>
        private const string SqlQueryGradeTooltip = @"
                DECLARE @Grade INT = @cGrade;
				DECLARE @ProdutoEmbalagemBaseId INT = @cProdutoEmbalagemBaseId;
                DECLARE @Columns NVARCHAR(MAX);

                SET @Columns = STUFF((
                    SELECT ',' 
                        + QUOTENAME(CAST(GC.cGradeColuna AS VARCHAR) + '_Tooltip')
                    FROM TbCad_GradeColuna GC
                    WHERE GC.cGrade = @Grade
						AND GC.IsInativo = 0
                    ORDER BY GC.cGradeColuna
                    FOR XML PATH('')
                ), 1, 1, '');

                DECLARE @Query AS NVARCHAR(MAX);

                SET @Query = 'SELECT * FROM (
                SELECT * FROM (
	                SELECT
		                CAST(GC.cGradeColuna AS VARCHAR) + ''_Tooltip'' AS Coluna,
		                GL.Descricao AS Linha,
		                CAST(P.cProdutoEmbalagem AS VARCHAR) + '' - '' + P.Descricao  AS Tooltip
	                FROM TbCad_GradeColuna AS GC
	                INNER JOIN TbCad_Grade G ON G.cGrade = GC.cGrade
	                INNER JOIN TbCad_GradeLinha AS GL ON GL.cGrade = G.cGrade	
	                LEFT JOIN TbCad_ProdutoEmbalagem P ON P.cGradeColuna = GC.cGradeColuna AND P.cGradeLinha = GL.cGradeLinha AND P.cProdutoEmbalagemGradeBase = ' + CAST(@ProdutoEmbalagemBaseId AS VARCHAR) + '
	                WHERE
		                GL.IsInativo = 0
		                AND GC.IsInativo = 0
		                AND G.IsInativo = 0
		                AND G.cGrade = ' + CAST(@Grade AS VARCHAR) + '
                ) AS Q
                PIVOT (
                    MAX(Tooltip)
                    FOR Coluna IN (' + @Columns + ') 
                ) AS PVT) AS QF
                ORDER BY QF.Linha';

                EXECUTE(@Query);";

        #endregion

        //Janela de escolha de grade
        protected PelnoDex.Web.UI.Entity.Controls.PWindow windowGrade;
        /// <summary>
        /// Fields of this kind are filled by ASP.NET from the markup control whose ID matches the
        /// field name, so renaming a field breaks that link without a compile error.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel25;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblGradeEmbalagem;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel panelGrade;
        /// <summary>
        /// The grid is declared with its own GridGrade type rather than the UcConsulta type used by
        /// the item grids below.
        /// </summary>
        protected PelnoDex.Web.Gui.Controls.Cadastro.Grade.GridGrade gridGrade;

        //Janela de identificação do cliente
        protected PelnoDex.Web.UI.Entity.Controls.PWindow windowCliente;
        /// <summary>
        /// The identification window keeps its own CPF/CNPJ field, separate from the txtCpfCnpj
        /// field on the main panel, so the two can hold different values.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel5;
        protected Ext.Net.Toolbar Toolbar2;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnIdentificarCliente;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarCliente;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel24;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteDescricaoIdentificacao;
        protected PelnoDex.Web.UI.Entity.Controls.PTriggerField txtCpfCnpjIdentificacao;
        /// <summary>
        /// The address fields pair a search field with a description text box for the district and
        /// the municipality, each wrapped in a CompositeField. The postal code uses a trigger
        /// field.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PTriggerField txtCep;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtEndereco;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumero;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtComplemento;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtDistrito;
        protected Ext.Net.CompositeField cpfBairro;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtBairro;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtBairroDescricao;
        protected Ext.Net.CompositeField cpfMunicipio;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtMunicipio;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtMunicipioNome;

        //Janela de finalização do atendimento
        protected PelnoDex.Web.UI.Entity.Controls.PWindow windowFinalizacao;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlFinalizacao;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnPreVenda;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnPedidoVenda;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnDAV;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCondicional;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnImprimir;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnImprimirAbertura;

        //Janela de serviço
        protected PelnoDex.Web.UI.Entity.Controls.PWindow windowServico;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected Ext.Net.Toolbar Toolbar1;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarServico;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarServico;
        /// <summary>
        /// This checkbox sits next to the confirm and cancel buttons in the service window's
        /// toolbar.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkManterJanela;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel11;
        /// <summary>
        /// The hidden field stores the key of the service being edited, kept apart from the visible
        /// search field.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenServicoPrimaryKey;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtServicoConsulta;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoConsultaDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoDescricao;
        protected Ext.Net.CompositeField cpfVendedorServico;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtVendedorServico;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtVendedorServicoDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoQuantidade;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox PCheckBox1;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel14;
        /// <summary>
        /// The service window has a base-commission value field; the product window has no matching
        /// field.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoPrecoTabela;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoValorBaseComissao;

        /// <summary>
        /// The permitted-discount percentage sits in front of the discount pairs. Each pair holds
        /// an item value and a total value, such as txtServicoDescontoPercentual and
        /// txtServicoDescontoPercentualTotal.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoDescontoPercentualPermitido;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel17;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoDescontoPercentual;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoDescontoPercentualTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel18;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoDescontoValor;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoDescontoValorTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel19;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoAcrescimoPercentual;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoAcrescimoPercentualTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel20;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoAcrescimoValor;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoAcrescimoValorTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel21;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoOutrasDespesasPercentual;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoOutrasDespesasPercentualTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel22;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoOutrasDespesasValor;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoOutrasDespesasValorTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel23;
        /// <summary>
        /// These two price fields close the service window, one for the price and one for the net
        /// price after the adjustment pairs above.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoPreco;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoPrecoLiquido;

        //Janela de edição do produto
        protected PelnoDex.Web.UI.Entity.Controls.PWindow windowProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel12;
        protected Ext.Net.Toolbar WindowToolbar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkLeitorProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel13;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenUtilizaPrecoAtacado;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoQtdMinimaAtacado;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoValorVenda;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoValorAtacado;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoPrimaryKey;
        protected Ext.Net.CompositeField CompositeField4;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoConsulta;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoConsultaDescricao;
        /// <summary>
        /// Two small buttons with their own tooltips sit next to the product search field, one for
        /// the grade matrix and one for equivalents.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PSmallButton btnProdutoGrade;
        protected Ext.Net.ToolTip tooltipProdutoGrade;
        protected PelnoDex.Web.UI.Entity.Controls.PSmallButton btnProdutoEquivalencia;
        protected Ext.Net.ToolTip tooltipProdutoEquivalencia;
        /// <summary>
        /// The product window also has a service search field of its own, separate from the service
        /// window's txtServicoConsulta.
        /// </summary>
        protected Ext.Net.CompositeField cpfServicoItem;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtServicoItem;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoItemDescricao;
        protected Ext.Net.CompositeField cpfVendedorItem;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtVendedorItem;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtVendedorItemDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoQuantidade;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkEntrega;
        /// <summary>
        /// This break-even button belongs to the product window only; btnCalcularPontoEquilibrio is
        /// the page-level one.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PSmallFormButton btnExibirPontoEquilibrioItem;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel10;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoPrecoTabela;
       
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoDescontoPercentualPermitido;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoDescontoPercentual;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoDescontoPercentualTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel6;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoDescontoValor;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoDescontoValorTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel7;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoAcrescimoPercentual;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoAcrescimoPercentualTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel8;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoAcrescimoValor;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoAcrescimoValorTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel15;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoOutrasDespesasPercentual;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoOutrasDespesasPercentualTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel16;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoOutrasDespesasValor;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoOutrasDespesasValorTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel9;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoPreco;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoPrecoLiquido;

        /// <summary>
        /// The commission-split user control is declared beside the product window fields but is
        /// typed as a service control.
        /// </summary>
        protected PelnoDex.Web.Gui.UserControls.Operacoes.Servico.UcServicoItemComissaoRateio ucServicoItemComissaoRateio;

        //Janela genêrica para confirmação do desconto/acréscimo/outras despesas no produto/serviço
        protected Ext.Net.Viewport Viewport1;
        /// <summary>
        /// One panel with a confirm and an exit button serves every discount, surcharge and
        /// other-expense confirmation, instead of one window per case.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlGenerico;
        protected Ext.Net.Toolbar toolBarButtons;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnSair;

        //Botões Liberacao e finalizar atendimento
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnLiberar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConcluir;

        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCalcularPontoEquilibrio;

        //Dados do Atendimento
        protected PelnoDex.Web.UI.Entity.Controls.PHidden HiddenAtendimento;
        // Armazenar os dados para checar se o produto pode ser vendido:    
        protected PelnoDex.Web.UI.Entity.Controls.PHidden HiddenProdutoOperacao;

        /// <summary>
        /// These four hidden fields hold the release filters and keys, the chosen finalization type
        /// and the negotiated-price lock flag.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoPreFilters;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoKeys;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenTipoFinalizacao;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenBloquearPrecoNegociado;

        protected Ext.Net.BorderLayout layoutPrincipal1;
        /// <summary>
        /// The tab panel holds the start panel, the product, item and service grids, the discount
        /// panel and the billing panel.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PTabPanel tabAtendimento;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlInicio;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        /// <summary>
        /// The equivalence-origin hidden field sits in the start panel, apart from the product
        /// window where the equivalence button lives.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden HiddenOrigemEquivalencia;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected Ext.Net.CompositeField CompositeField5;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCliente;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PFormButton btnClienteFillForm;
        protected PelnoDex.Web.UI.Entity.Controls.PTriggerField txtCpfCnpj;
        protected PelnoDex.Web.UI.Entity.Controls.PFormButton btnIdentificacaoCliente;
        protected PelnoDex.Web.UI.Entity.Controls.PFieldSet fieldSetOrdemServico;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        protected Ext.Net.CompositeField CompositeField1;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtVendedor;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtVendedorDescricao;
        protected Ext.Net.CompositeField cpfTabelaPreco;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTabelaPreco;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtTabelaPrecoDescricao;
        protected Ext.Net.CompositeField CompositeField2;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCanalVenda;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCanalVendaDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtComprador;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtFone;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkRetirarItem;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkEntregaDefault;
        protected PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacoes;
        protected PelnoDex.Web.UI.Entity.Controls.PFormButton btnSalvarAtendimento;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlProdutos;
        /// <summary>
        /// Each UcConsulta grid is paired with a PHidden for its pre-filters (products, service
        /// items and sale items), so each grid's filter values are kept apart.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden gridProdutosHiddenPreFilters;
        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta gridProdutos;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlItens;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden gridAtendimentoItensHiddenPreFilters;
        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta gridAtendimentoItens;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlServicos;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden gridServicoItensHiddenPreFilters;
        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta gridServicoItens;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel panelDesconto;
        /// <summary>
        /// Discounts and surcharges, billing and the footer information are each a separate user
        /// control from the Faturamento namespace, each placed in its own panel or container.
        /// </summary>
        protected PelnoDex.Web.Operacoes.Atendimento.Faturamento.UcAtendimentoDescontoAcrescimoOutrasDespesas ucAtendimentoDescontoAcrescimoOutrasDespesas;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlFaturamento;
        protected PelnoDex.Web.Operacoes.Atendimento.Faturamento.UcAtendimentoFaturamento ucAtendimentoFaturamento;
        protected PelnoDex.Web.UI.Entity.Controls.PUserControlContainer panelUcAtendimentoInformacoesFooter;
        /// <summary>
        /// The footer control sits in a PUserControlContainer rather than a PPanel like the other
        /// two Faturamento controls.
        /// </summary>
        protected PelnoDex.Web.Operacoes.Atendimento.Faturamento.UcAtendimentoInformacoesFooter ucAtendimentoInformacoesFooter;
    }
}
