/*
 * Holds the server-side members of a page class derived from WPGenerica: typed fields for its
 * Ext.Net controls, per-request state properties, two flags read live from checkboxes, and a SQL
 * Server batch that lays out a grade's packagings as a matrix of lines by columns. ASP.NET's page
 * lifecycle drives the class. The PreInit override runs the base page's setup first and then calls
 * UcGridPanel.SetLockingGridView with the request context, ahead of any control initialization.
 * The control fields are filled from the page markup before later lifecycle stages use them. The
 * SQL text is a constant whose parameters @cGrade and @cProdutoEmbalagemBaseId must be supplied by
 * whoever executes it.
 */
using Ext.Net;
using log4net;
using PelnoDex.Business;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Web.Http.Results;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorOperacao : WPGenerica
    {
        #region Propriedades

        /// <summary>
        /// Computed from the checkbox's current Checked state on every read rather than stored, so
        /// it reflects posted form data only once that data has been loaded into the control. It is
        /// public, unlike the state properties below, so code outside the page class can read it.
        /// </summary>
        public bool SubstituirReferenciasVincular
            => chkIsSubstituirReferenciasVincular.Checked;
        /// <summary>
        /// Same live read as the property above, but from the separate checkbox
        /// chkIsSubstituirReferenciasCadastrar, so the two flags can differ within one request.
        /// </summary>
        public bool SubstituirReferenciasCadastrar
            => chkIsSubstituirReferenciasCadastrar.Checked;
        /// <summary>
        /// A plain auto-property, like the three below. ASP.NET builds a new page instance for each
        /// request, so these values last only for the current request and must be set again on
        /// every postback that needs them.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo { get; set; }
        /// <summary>
        /// Protected rather than private, so derived page types can reach it; in Web Forms this
        /// includes the class compiled from the page markup, which derives from this one.
        /// </summary>
        protected TributacaoArgs TributacaoArgs { get; set; }

        protected NotaFiscalFornecedorVO NotaFiscalFornecedor { get; set; }

        protected string TabId { get; set; }

        #endregion Propriedades

        private const string SqlQueryGrade =
            @"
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

        #region Controles

        /// <summary>
        /// ASP.NET assigns each of these fields the markup control whose ID equals the field name.
        /// A field with no matching ID stays null, so renaming only the field or only the control's
        /// ID breaks every member that uses it.
        /// </summary>
        protected Viewport Viewport1;
        protected PPanel PPanel19;
        protected Toolbar Toolbar3;
        protected PButton btnConfirmar;
        protected PButton btnCancelar;
        protected PPanel PPanel1;
        protected TabPanel tabPanel;
        protected PPanel PPanel2;
        protected ColumnLayout ColumnLayout1;
        protected PPanel PPanel3;
        protected CompositeField CompositeField1;
        /// <summary>
        /// PEntitySearchField fields in this list sit next to a PTextBox with the same name plus
        /// Descricao, and share a CompositeField with it.
        /// </summary>
        protected PEntitySearchField txtPessoa;
        protected PTextBox txtPessoaDescricao;
        protected CompositeField CompositeField2;
        protected PEntitySearchField txtModelo;
        protected PTextBox txtModeloDescricao;
        protected PTextBox txtSerie;
        protected PTextBox txtNumero;
        protected PTextArea txtObservacao;
        protected PCheckBox chkNaoContabilizaEstoque;
        protected PHidden hiddenNotaPrimaryKey;
        protected PHidden hiddenEmpresa;
        protected PHidden hiddenPessoa;
        protected PHidden hiddenModelo;
        protected PHidden hiddenSerie;
        protected PHidden hiddenNumero;
        protected PPanel PPanel4;
        protected PTextBox txtChave;
        protected CompositeField CompositeField3;
        protected PEntitySearchField txtCfop;
        protected PTextBox txtCfopDescricao;
        protected PPanel PPanel5;
        protected PDateBox txtDataEmissao;
        protected PDateBox txtDataLancamento;
        protected PDateBox txtDataSaida;
        protected PTimeBox txtHoraSaida;
        protected PPanel PPanel6;
        protected PButton btnIniciarNota;
        protected PPanel pnlProdutos;
        protected PHidden gridProdutosHiddenPreFilters;
        protected BorderLayout BorderLayout1;
        protected PPanel PPanel16;
        protected Toolbar toolBarPesquisa;
        protected PButton btnAcoes;
        protected Ext.Net.Menu menuAcoes;
        protected PMenuItem menuIncluirProduto;
        protected PMenuItem menuEditarProduto;
        protected PMenuItem menuAlterarEmbalagem;
        protected PMenuItem menuExcluirProduto;
        protected PMenuItem menuDetalharProduto;
        protected PMenuItem menuAtalhoIncluirNovoProduto;
        protected PButton btnProdutoEditarCadastro;
        protected PButton btnProdutoDistribuirCombustivel;
        protected PButton btnProdutoGrade;
        protected PButton btnCalreLiaSaneamento;
        /// <summary>
        /// One of the three UcGridPanel fields on this page, along with gridProdutosNaoCadastrados
        /// and gridProdutosDistribuicaoCombustivel. The static SetLockingGridView call in OnPreInit
        /// runs before any of them reaches its Init stage.
        /// </summary>
        protected UcGridPanel gridProdutos;
        protected PPanel pnlProdutosPendentes;
        protected PHidden gridProdutosNaoCadastradosHiddenPreFilters;
        protected BorderLayout BorderLayout2;
        protected PPanel PPanel17;
        protected Toolbar toolBar2;
        protected PButton btnAcoesNaoCadastrado;
        protected Ext.Net.Menu menuAcoesNaoCadastrado;
        protected PMenuItem menuVincularEmbalagem;
        protected PMenuItem menuCadastrarEmbalagemProdutoExistente;
        protected PMenuItem menuCadastrarVariosProdutosNovos;
        protected PMenuItem menuDividirProdutoNaoCadastrado;
        protected PMenuItem menuImprimirProdutosNaoCadastrados;
        /// <summary>
        /// Declared after its own toolbar and action menu, in the same way gridProdutos follows
        /// menuAcoes.
        /// </summary>
        protected UcGridPanel gridProdutosNaoCadastrados;
        protected PPanel pnlTransportadora;
        protected CompositeField CompositeField5;
        protected PEntitySearchField txtTransportadora;
        protected PTextBox txtTransportadoraDescricao;
        protected PComboBox cmbModalidadeFrete;
        protected PTextBox txtTransportadoraQuantidade;
        protected PTextBox txtTransportadoraNumeracao;
        protected PTextBox txtTransportadoraEspecie;
        protected PTextBox txtTransportadoraMarca;
        protected PTextBox txtTransportadoraPesoBruto;
        protected PTextBox txtTransportadoraPesoLiquido;
        protected PFieldSet fsValoresFaturamento;
        protected CompositeField CompositeField35;
        protected PTextBox txtFreteFaturamentoPercentual;
        protected PTextBox txtFreteFaturamentoValor;
        protected CompositeField CompositeField15;
        protected PTextBox txtImpostosFaturamentoPercentual;
        protected PTextBox txtImpostosFaturamentoValor;
        protected CompositeField CompositeField16;
        protected PTextBox txtOutrosFaturamentoPercentual;
        protected PTextBox txtOutrosFaturamentoValor;
        protected PPanel panelInferior;
        protected ColumnLayout ColumnLayout2;
        protected PPanel PPanel8;
        protected PTextBox txtBaseCalculoIcms;
        protected PTextBox txtValorIcms;
        protected PTextBox txtValorPis;
        protected PTextBox txtValorCofins;
        protected PPanel PPanel9;
        protected PTextBox txtValorProdutos;
        protected PTextBox txtValorDesconto;
        protected PTextBox txtValorFrete;
        protected PTextBox txtValorSeguro;
        protected PPanel PPanel10;
        protected PTextBox txtValorOutrasDespesas;
        protected PTextBox txtValorIpi;
        protected PTextBox txtBaseCalculoIcmsSt;
        protected PTextBox txtValorIcmsSt;
        protected PPanel PPanel23;
        protected PTextBox txtValorIcmsDesonerado;
        protected PTextBox txtValorFcpSt;
        protected PPanel pnlTotal;
        protected PLabel lblTotal;
        protected PWindow windowDistribuicaoCombustivelGrid;
        protected PPanel PPanel11;
        protected PHidden hiddenProdutoItemDistribuicao;
        protected PHidden gridProdutoDistribuicaoHiddenPreFilters;
        protected BorderLayout BorderLayoutDistribuicao;
        protected PPanel PPanelDistribuicao;
        protected Toolbar toolBarDistribuicao;
        protected PButton PButtonDistribuicao;
        protected Ext.Net.Menu menuDistribuicao;
        protected PMenuItem btnDistribuicaoIncluir;
        protected PMenuItem btnDistribuicaoEditar;
        protected PMenuItem btnDistribuicaoExcluir;
        protected PButton btnFecharDistribuicao;
        protected UcGridPanel gridProdutosDistribuicaoCombustivel;
        protected PWindow windowDistribuirCombustivel;
        protected PPanel PPanel21;
        protected PHidden hiddenDistribuirCombustivelPrimaryKey;
        protected CompositeField CompositeField12;
        protected PEntitySearchField txtDestribuicaoTanque;
        protected PTextBox txtDestribuicaoTanqueDescricao;
        protected PTextBox txtDestribuicaoTanqueQuantidade;
        protected Toolbar toolBarDistribuir;
        protected PButton btnConfirmarDistribuirCombustivel;
        protected PButton btnCancelarDistribuirCombustivel;
        protected PWindow windowCalculoQuantidadeFator;
        protected PPanel PPanel7;
        protected PTextBox txtProdutoQuantidadeNota;
        protected PTextBox txtProdutoQtdEmbalagem;
        protected PTextBox txtProdutoPrecoBrutoNota;
        protected PCheckBox chkDividirQuantidade;
        protected PFormButton btnQuantidadeFator;
        protected PWindow windowVincularEmbalagem;
        protected PPanel PPanel18;
        protected PHidden hiddenProdutoNaoCadastradoPrimaryKey;
        protected CompositeField CompositeField20;
        protected PEntitySearchField txtProdutoEmbalagemNaoCadastrado;
        protected PTextBox txtProdutoEmbalagemNaoCadastradoDescricao;
        /// <summary>
        /// Source of the public SubstituirReferenciasVincular flag; the property reads this
        /// control's Checked value directly, so a null field here would make the property throw.
        /// </summary>
        protected PCheckBox chkIsSubstituirReferenciasVincular;
        protected PFormButton btnConfirmarVincularEmbalagem;
        protected PWindow windowCadastrarEmbalagemProdutoExistente;
        protected PPanel PPanel22;
        protected CompositeField CompositeField14;
        protected PEntitySearchField txtProdutoEmbalagemExistente;
        protected PTextBox txtProdutoEmbalagemExistenteDescricao;
        protected CompositeField CompositeField13;
        protected PEntitySearchField txtRegraTributariaProdutoExistente;
        protected PTextBox txtRegraTributariaProdutoExistenteDescricao;
        protected PTextBox txtQtdEmbalagemProdutoExistente;
        /// <summary>
        /// Source of the public SubstituirReferenciasCadastrar flag, read directly on each access
        /// just like chkIsSubstituirReferenciasVincular above.
        /// </summary>
        protected PCheckBox chkIsSubstituirReferenciasCadastrar;
        protected PFormButton btnConfirmarCadastrarNovaEmbalagem;
        protected PWindow windowVariosProduto;
        protected PPanel PPanel24;
        protected PTextBox txtDescricaoVarios;
        protected CompositeField CompositeField17;
        protected PEntitySearchField txtRegraTributariaVarios;
        protected PTextBox txtRegraTributariaVariosDescricao;
        protected CompositeField cpfMarca;
        protected PEntitySearchField txtMarcaVarios;
        protected PTextBox txtMarcaVariosDescricao;
        protected CompositeField cpfGrupo;
        protected PEntitySearchField txtGrupoVarios;
        protected PTextBox txtGrupoVariosDescricao;
        protected CompositeField cpfSubgrupo;
        protected PEntitySearchField txtSubGrupoVarios;
        protected PTextBox txtSubGrupoVariosDescricao;
        protected CompositeField cpfSsecao;
        protected PEntitySearchField txtSecaoVarios;
        protected PTextBox txtSecaoVariosDescricao;
        protected CompositeField cpfFamilia;
        protected PEntitySearchField txtFamiliaVarios;
        protected PTextBox txtFamiliaVariosDescricao;
        protected CompositeField cpfLinha;
        protected PEntitySearchField txtLinhaVarios;
        protected PTextBox txtLinhaVariosDescricao;
        protected PTextBox txtModeloVarios;
        protected PTextBox txtCorVarios;
        protected PCheckBox chkUtilizarEstaEmbalagemComoBaseVarios;
        protected CompositeField compositeProdutoEmbalagemGradeBaseVarios;
        protected PEntitySearchField txtProdutoEmbalagemGradeBaseVarios;
        protected PTextBox txtProdutoEmbalagemGradeBaseDescricao;
        protected CompositeField compositeGradeVarios;
        protected PEntitySearchField txtGradeVarios;
        protected PTextBox txtGradeVariosDescricao;
        protected CompositeField compositeGradeColunaVarios;
        protected PEntitySearchField txtGradeColunaVarios;
        protected PTextBox txtGradeColunaVariosDescricao;
        protected CompositeField compositeGradeLinhaVarios;
        protected PEntitySearchField txtGradeLinhaVarios;
        protected PTextBox txtGradeLinhaVariosDescricao;
        protected PCheckBox chkAbrirCadastroProdutoVarios;
        protected PFormButton btnConfirmarVariosProdutosNovos;
        protected PWindow windowDividirProdutoNaoCadastrado;
        protected PPanel PPanel26;
        protected PTextBox txtQuantidadeDividirProdutoNaoCadastrado;
        protected PFormButton btnConfirmarDividirProdutoNaoCadastrado;
        protected PWindow windowAlterarEmbalagem;
        protected PPanel PPanel20;
        protected CompositeField CompositeField11;
        protected PEntitySearchField txtProdutoEmbalagemAlterar;
        protected PTextBox txtProdutoEmbalagemAlterarDescricao;
        protected PFormButton btnConfirmarAlterarEmbalagem;
        protected PWindow windowProduto;
        protected PPanel PPanel12;
        protected Toolbar WindowToolbar;
        protected PButton btnConfirmarProduto;
        protected PButton btnCancelarProduto;
        protected PButton btnVoltarProduto;
        protected PCheckBox chkNaoRealizarCalculos;
        protected ColumnLayout ColumnLayout3;
        protected PPanel PPanel13;
        protected PHidden hiddenProdutoPrimaryKey;
        protected CompositeField CompositeField4;
        protected PEntitySearchField txtProdutoEmbalagem;
        protected PTextBox txtProdutoEmbalagemDescricao;
        protected PComboBox cmbEmbalagens;
        protected CompositeField CompositeField6;
        protected PEntitySearchField txtProdutoCfop;
        protected PTextBox txtProdutoCfopDescricao;
        protected PDateBox txtProdutoDataVencimento;
        protected DisplayField displayFieldProdutoDataVencimento;
        protected DisplayField DisplayField2;
        protected PTriggerField txtProdutoQuantidade;
        protected PTextBox txtProdutoPrecoUnitarioBruto;
        protected PTextBox txtProdutoDescontoPercentual;
        protected PTextBox txtProdutoDescontoValor;
        protected PTextBox txtProdutoPrecoUnitarioLiquido;
        protected PTextBox txtProdutoPrecoTotalLiquido;
        protected PTextBox txtProdutoFretePercentual;
        protected PTextBox txtProdutoFreteValor;
        protected PTextBox txtProdutoOutrasDespesasPercentual;
        protected PTextBox txtProdutoOutrasDespesasValor;
        protected PPanel PPanel14;
        protected CompositeField CompositeField7;
        protected PEntitySearchField txtProdutoCstIcms;
        protected PTextBox txtProdutoCstIcmsDescricao;
        protected PTextBox txtProdutoIcmsPercentual;
        protected PTextBox txtProdutoReducaoIcmsPercentual;
        protected PTextBox txtProdutoBaseCalculoIcms;
        protected PTextBox txtProdutoIcmsValor;
        protected PTextBox txtProdutoIcmsDesoneradoValor;
        protected PComboBox cmbModalidadeSt;
        protected PTextBox txtProdutoMvaPercentual;
        protected PTextBox txtProdutoPautaValor;
        protected PTextBox txtProdutoIcmsStPercentual;
        protected PTextBox txtProdutoReducaoIcmsStPercentual;
        protected PTextBox txtProdutoIcmsStCreditoPercentual;
        protected PTextBox txtProdutoBaseCalculoIcmsSt;
        protected PTextBox txtProdutoIcmsStValor;
        protected PTextBox txtProdutoFcpStValor;
        protected PPanel PPanel15;
        protected CompositeField CompositeField8;
        protected PEntitySearchField txtProdutoCstIpi;
        protected PTextBox txtProdutoCstIpiDescricao;
        protected PTextBox txtProdutoIpiPercentual;
        protected PTextBox txtProdutoBaseCalculoIpi;
        protected PTextBox txtProdutoIpiValor;
        protected DisplayField DisplayField3;
        protected DisplayField DisplayField1;
        protected DisplayField DisplayField4;
        protected CompositeField CompositeField9;
        protected PEntitySearchField txtProdutoCstPis;
        protected PTextBox txtProdutoCstPisDescricao;
        protected PTextBox txtProdutoPisPercentual;
        protected PTextBox txtProdutoBaseCalculoPis;
        protected PTextBox txtProdutoPisValor;
        protected CompositeField CompositeField10;
        protected PEntitySearchField txtProdutoCstCofins;
        protected PTextBox txtProdutoCstCofinsDescricao;
        protected PTextBox txtProdutoCofinsPercentual;
        protected PTextBox txtProdutoBaseCalculoCofins;
        protected PTextBox txtProdutoCofinsValor;
        protected PWindow windowGrade;
        protected Toolbar Toolbar1;
        protected PButton btnConfirmarGrade;
        protected PButton btnCancelarGrade;
        protected PPanel PPanel25;
        protected PLabel lblGradeEmbalagem;
        protected PLabel lblGradeQuantidade;
        protected PPanel panelGrade;
        /// <summary>
        /// Written with its full namespace because none of the using directives at the top import
        /// PelnoDex.Web.Gui.Controls.Cadastro.Grade.
        /// </summary>
        protected PelnoDex.Web.Gui.Controls.Cadastro.Grade.GridGrade gridGrade;
        protected PWindow windowCalreLiaSaneamento;
        protected Ext.Net.Panel panelCalreLiaSaneamento;
        /// <summary>
        /// Also fully qualified, since PelnoDex.Web.Gui.UserControls.CalreLia is not among the
        /// imported namespaces.
        /// </summary>
        protected PelnoDex.Web.Gui.UserControls.CalreLia.UcProdutoSaneamentoPorDescricaoCalreLia ucProdutoSaneamentoPorDescricaoCalreLia;

        #endregion Controles

        /// <summary>
        /// PreInit is the earliest page stage and runs before any control's Init. Code placed here
        /// runs before the grids and other controls on the page initialize, which later events
        /// could not guarantee.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            // Runs first, so the base page's own PreInit handling finishes before the grid setup
            // below.
            base.OnPreInit(e);
            // Called on the type with the current HttpContext rather than on a particular grid, so
            // it acts at page level before any UcGridPanel instance initializes. Moving it to Init
            // or Load would place it after the grids' own initialization.
            UcGridPanel.SetLockingGridView(Context);
        }
    }
}
