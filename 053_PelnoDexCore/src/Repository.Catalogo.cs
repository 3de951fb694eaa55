using System.Collections.Generic;
using System.IO;
using System.Linq;
using PelnoDex.Domain.Entities.Sistema;

namespace PelnoDex.Core
{
    public static partial class Repository
    {
        /// <summary>
        /// Menus that reports and widgets hang from besides those the modules unlock.
        /// </summary>
        private static readonly double[] MENUS_RELATORIOS_WIDGETS = { 3, 192, 193, 207, 208, 218, 220, 225, 276, 314, 356, 359, 378, 409 };

        /// <summary>
        /// Register pages that build their search grid in code (entity, columns and order set by the
        /// page itself) instead of by a search configuration: the catalogue marks them specific.
        /// </summary>
        private static readonly HashSet<string> PAGINAS_ESPECIFICAS = new HashSet<string>
        {
            "~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelBombaBico.aspx",
            "~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelBomba.aspx",
            "~/Cadastros/Release/FrmCad_Release.aspx",
            "~/Cadastros/Fornecedor/FrmCad_FornecedorPessoaJuridica.aspx",
            "~/Cadastros/Fornecedor/FrmCad_FornecedorPessoaFisica.aspx",
            "~/Cadastros/Financeiro/FrmCad_FinanceiroPortador.aspx",
            "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx",
            "~/Cadastros/Financeiro/FrmCad_FinanceiroChequeTipoSituacao.aspx",
            "~/Cadastros/Financeiro/FrmCad_FinanceiroBandeiraCartao.aspx",
            "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx",
            "~/Cadastros/Financeiro/FrmCad_FinanceiroFormaPagamento.aspx",
            "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx",
            "~/Cadastros/Financeiro/FrmCad_FinanceiroTaxaCartao.aspx",
            "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCustoPrevisao.aspx",
            "~/Cadastros/Sistema/Relatorio/FrmCad_Relatorio.aspx",
            "~/Cadastros/Atendimento/FrmCad_VendedorComissao.aspx",
            "~/Cadastros/Atendimento/FrmCad_ImpressoraComanda.aspx",
            "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx",
            "~/Cadastros/Pessoa/FrmCad_AgendaContato.aspx",
            "~/Cadastros/Produto/FrmCad_FormacaoPrecoHistorico.aspx",
            "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx",
            "~/Cadastros/Produto/FrmCad_ProdutoEmbalagemEquivalencia.aspx",
            "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoGrupo.aspx",
            "~/Cadastros/Produto/FrmCad_ProdutoEmbalagemTabelaDois.aspx",
            "~/Cadastros/Produto/FrmCad_FormacaoPreco.aspx",
            "~/Cadastros/Produto/FrmCad_Promocao.aspx",
            "~/Cadastros/Produto/FrmCad_ProdutoEmbalagem.aspx",
            "~/Cadastros/CRM/FrmCad_CanalVenda.aspx",
            "~/Cadastros/CRM/FrmCad_AtendimentoSituacao.aspx",
            "~/Cadastros/CRM/Desistencia/FrmCad_AtendimentoDesistenciaMotivo.aspx",
            "~/Cadastros/Empresa/FrmCad_Empresa.aspx",
            "~/Cadastros/OrdemServico/FrmCad_ServicoGrupo.aspx",
            "~/Cadastros/OrdemServico/FrmCad_Servico.aspx",
            "~/Cadastros/OrdemServico/FrmCad_OrdemServicoCampo.aspx",
            "~/Cadastros/Seguranca/FrmCad_Usuario.aspx",
            "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx",
            "~/Cadastros/EFD/FrmCad_RegraTributaria.aspx",
            "~/Cadastros/EFD/FrmCorrecaoNCM.aspx",
            "~/Cadastros/Estoque/FrmCad_TipoEntradaDiversaEstoque.aspx",
            "~/Cadastros/Estoque/FrmEtiqueta.aspx",
            "~/Consultas/Pessoa/FrmConsulta_PessoaEmail.aspx",
            "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalFornecedor.aspx",
            "~/Consultas/Fornecedor/FrmCad_FornecedorConsulta.aspx",
            "~/Cadastros/Mobile/FrmCad_MobileDispositivo.aspx",
        };

        /// <summary>
        /// Operation and detail pages that the site's pages open by their path and no module's list
        /// holds: catalogued after the others, so the ids above stay as they are.
        /// </summary>
        private static readonly string[] PAGINAS_ABERTAS_POR_CAMINHO =
        {
            "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsultaVO.aspx",
            "~/Cadastros/EFD/FrmCad_ReclassificacaoFiscalOperacao.aspx",
            "~/Cadastros/Grade/FrmCad_GradeOperacao.aspx",
            "~/Cadastros/Grade/FrmCad_GradeProdutoOperacao.aspx",
            "~/Cadastros/Pessoa/FrmCad_PessoaFisicaOperacao.aspx",
            "~/Cadastros/Pessoa/FrmCad_PessoaJuridicaOperacao.aspx",
            "~/Operacoes/Atendimento/FrmDetalharDependecia.aspx",
            "~/Operacoes/Calsalio/FrmContratoCalsalioOperacao.aspx",
            // the stock entries' list (no module's list holds it), whose actions open its operation page by its path
            "~/Operacoes/Compra/FrmCompraNaoFiscal.aspx",
            "~/Operacoes/Compra/FrmCompraNaoFiscalExportarEtiqueta.aspx",
            "~/Operacoes/Compra/FrmCompraNaoFiscalOperacao.aspx",
            "~/Operacoes/Dev/FrmBuildOperacao.aspx",
            "~/Operacoes/Dev/FrmPreSolicitacaoMudancaOperacao.aspx",
            "~/Operacoes/Dev/FrmSolicitacaoMudancaOperacao.aspx",
            "~/Operacoes/Dev/FrmSolicitacaoMudancaPrioridade.aspx",
            "~/Operacoes/Dev/FrmTarefaIncluir.aspx",
            "~/Operacoes/Dev/FrmTarefaOperacao.aspx",
            "~/Operacoes/Estoque/FrmAjustarEstoqueOperacao.aspx",
            // the stock inventories' list (no module's list holds it), whose rows open its items page by its path
            "~/Operacoes/Estoque/FrmEstoqueInventario.aspx",
            "~/Operacoes/Estoque/FrmEstoqueInventarioItem.aspx",
            "~/Operacoes/Estoque/FrmEtiquetaInstantanea.aspx",
            "~/Operacoes/Estorno/FrmVendaEstornoDetalharDependecia.aspx",
            "~/Operacoes/Evento/FrmEventoOperacao.aspx",
            "~/Operacoes/Financeiro/ContaBancaria/FrmConciliacaoViaOfx.aspx",
            "~/Operacoes/Financeiro/ContaBancaria/FrmInclusaoContaBancaria.aspx",
            "~/Operacoes/Financeiro/ContaBancaria/FrmTransferenciaContaBancariaParaContaBancaria.aspx",
            "~/Operacoes/Financeiro/ContaBancaria/FrmTransferenciaContaBancariaParaTesouraria.aspx",
            "~/Operacoes/Financeiro/ContasPagar/FrmPagamentoCredito.aspx",
            "~/Operacoes/Financeiro/ContasPagar/FrmPagamentoDinheiro.aspx",
            "~/Operacoes/Financeiro/ContasReceber/FrmRecebimentoCredito.aspx",
            "~/Operacoes/Financeiro/ContasReceber/FrmRecebimentoDinheiro.aspx",
            "~/Operacoes/Financeiro/ContasReceber/FrmRecebimentoParaCartao.aspx",
            "~/Operacoes/Financeiro/ContasReceber/FrmRecebimentoPix.aspx",
            "~/Operacoes/Financeiro/ContasReceber/FrmRecebimentoVale.aspx",
            "~/Operacoes/Financeiro/Registradora/FrmTransferenciaRegistradoraParaTesouraria.aspx",
            "~/Operacoes/Financeiro/Tesouraria/FrmTransferenciaTesourariaParaContaBancaria.aspx",
            "~/Operacoes/Financeiro/Tesouraria/FrmTransferenciaTesourariaParaRegistradora.aspx",
            "~/Operacoes/Financeiro/Tesouraria/FrmTransferenciaTesourariaParaTesouraria.aspx",
            // the vouchers' list (a menu page no module's list holds) and the payment window it opens by its path
            "~/Operacoes/Financeiro/Vale/FrmValeCredito.aspx",
            "~/Operacoes/Financeiro/Vale/FrmValeCreditoPagamentoDinheiro.aspx",
            "~/Operacoes/NotaFiscal/Agua/FrmNotaFiscalAguaOperacao.aspx",
            "~/Operacoes/NotaFiscal/Energia/FrmNotaFiscalEnergiaOperacao.aspx",
            "~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorConferenciaPedido.aspx",
            "~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorImportarSefaz.aspx",
            "~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorOperacao.aspx",
            "~/Operacoes/NotaFiscal/Gas/FrmNotaFiscalGasOperacao.aspx",
            "~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalDetalharDependecia.aspx",
            "~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaCartaCorrecao.aspx",
            "~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaCartaCorrecaoOperacao.aspx",
            "~/Operacoes/NotaFiscal/Servico/FrmNotaFiscalServicoFornecedorOperacao.aspx",
            "~/Operacoes/NotaFiscal/Servico/FrmNotaFiscalServicoPropriaOperacao.aspx",
            "~/Operacoes/NotaFiscal/Telecomunicacao/FrmNotaFiscalTelecomunicacaoOperacao.aspx",
            "~/Operacoes/NotaFiscal/Transporte/FrmNotaFiscalTransporteOperacao.aspx",
        };

        /// <summary>
        /// The pages are the ones the modules grant (see InitPaginasPorModulo), each once, numbered
        /// in the order of their paths; the page's file name is its title. Columns the rows must fill
        /// (the search config and entity hash, the menu's query string) are empty.
        /// </summary>
        static partial void InitPaginas()
        {
            Paginas = new Dictionary<string, PageVO>();
            PaginasById = new Dictionary<double, PageVO>();
            PaginasByEntityMd5 = new Dictionary<string, PageVO>();

            InitPaginasPorModulo();

            double id = 1;
            foreach (string url in PaginasPorModulo.Values.SelectMany(x => x).Distinct().OrderBy(x => x))
            {
                string titulo = Path.GetFileNameWithoutExtension(url);
                Paginas.AddPagina(url, new PageVO { Id = id++, Url = url, Descricao = titulo, TituloAba = titulo, TituloPage = titulo, SearchConfig = "", EntityMd5 = "", IsSpecific = PAGINAS_ESPECIFICAS.Contains(url) });
            }

            IndexarConsultas();

            id = PaginasById.Keys.Max() + 1;
            foreach (string url in PAGINAS_ABERTAS_POR_CAMINHO.Where(x => !Paginas.ContainsKey(x)))
            {
                string titulo = Path.GetFileNameWithoutExtension(url);
                Paginas.AddPagina(url, new PageVO { Id = id++, Url = url, Descricao = titulo, TituloAba = titulo, TituloPage = titulo, SearchConfig = "", EntityMd5 = "" });
            }
        }

        /// <summary>
        /// The menus are the ids the modules unlock (see InitMenusPorModulo) and those the reports
        /// and widgets point at, ordered by id; the id is the menu's level.
        /// </summary>
        static partial void InitMenus()
        {
            Menus = new Dictionary<double, MenuVO>();
            MenusPorNivel = new Dictionary<string, MenuVO>();

            InitMenusPorModulo();

            foreach (double id in MenusPorModulo.Values.SelectMany(x => x).Concat(MENUS_RELATORIOS_WIDGETS).Distinct().OrderBy(x => x))
            {
                string nivel = id.ToString("0000");
                Menus.AddMenu(id, new MenuVO { Id = id, Nivel = nivel, Descricao = nivel, IsMenu = true, IsSistema = true, QueryString = "" });
            }
        }
    }
}
