/*
 * Builds two static lookup tables on Repository: a catalog of dashboard widgets keyed by a numeric
 * id, and a map from each module key to the set of application-relative page paths that module
 * covers. InitWidgets replaces Widgets with a fresh dictionary of four entries whose keys equal
 * their Id values. InitPaginasPorModulo first creates one empty set for each key found in Modulos,
 * then hands each named module's set to a filler method that adds literal "~/" page paths to it.
 * Modulos must therefore be populated before InitPaginasPorModulo runs, and every MODULO_ constant
 * it indexes must be one of those keys. The sets are separate objects, so one path can belong to
 * several modules at once.
 */
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Widget;
using System.Collections.Generic;

namespace PelnoDex.Core
{
    public static partial class Repository
    {
        /// <summary>
        /// Rebuilds the widget catalog from scratch; each entry pairs a display description with a
        /// "~/Widget/" page path and a fixed height of 230 for all four.
        /// </summary>
        private static void InitWidgets()
        {
            // Assigning a new dictionary instead of clearing the old one means a repeated call
            // discards earlier entries, while any reference already taken to the previous
            // dictionary keeps seeing its old contents.
            Widgets = new Dictionary<double, WidgetVO>();

            // The int literal key converts implicitly to double, so this entry is stored under 1.0
            // and both Widgets[1] and Widgets[1.0] find it. Dictionary.Add throws
            // ArgumentException on a repeated key, so a new widget needs an unused key, kept equal
            // to its Id as in the existing entries.
            Widgets.Add(1, new WidgetVO()
            {
                Id = 1,
                Descricao = "Contas à Receber Resumo",
                Url = "~/Widget/Widget_ContasReceberResumo.aspx",
                Height = 230,
            });

            // Same shape as the first entry; key and Id are both 2, so a lookup by the widget's Id
            // lands on its own record.
            Widgets.Add(2, new WidgetVO()
            {
                Id = 2,
                Descricao = "Contas à Pagar Resumo",
                Url = "~/Widget/Widget_ContasPagarResumo.aspx",
                Height = 230,
            });

            // Key 3 and Id 3 match; the page lives in the same "~/Widget/" folder as the other
            // entries.
            Widgets.Add(3, new WidgetVO()
            {
                Id = 3,
                Descricao = "Calendario",
                Url = "~/Widget/Widget_Calendario.aspx",
                Height = 230,
            });

            // Key 4 is the highest in use; a fifth widget added with key 4 again would make Add
            // throw before the dictionary is finished.
            Widgets.Add(4, new WidgetVO()
            {
                Id = 4,
                Descricao = "Mapa da Empresa",
                Url = "~/Widget/Widget_FrmMapa.aspx",
                Height = 230,
            });
        }

        /// <summary>
        /// Works in two phases: the loop guarantees a set exists for every module key, and only
        /// then do the fillers run, because each one receives an existing set through the indexer
        /// rather than creating its own.
        /// </summary>
        private static void InitPaginasPorModulo()
        {

            // Replaces any earlier map, so calling this again yields fresh sets instead of adding
            // duplicates to old ones.
            PaginasPorModulo = new Dictionary<string, HashSet<string>>();
            // Each item's Key becomes a module key; any key that none of the filler calls below
            // names keeps an empty set, meaning no page paths belong to it.
            foreach (var modulo in Modulos)
            {
                // Dictionary.Add throws ArgumentException if Modulos yields the same Key twice.
                // The HashSet uses the default string comparer, which is ordinal and
                // case-sensitive, so later lookups must match a stored path exactly:
                // "~/Operacoes/Compra/FrmPedidoCompra.aspx" is found,
                // "~/operacoes/compra/FrmPedidoCompra.aspx" is not.
                PaginasPorModulo.Add(modulo.Key, new HashSet<string>());
            }

            // The indexer throws KeyNotFoundException if MODULO_GERAL is not a key from Modulos.
            // The set is passed by reference, so the filler's Add calls change the very set stored
            // in PaginasPorModulo.
            InitPaginasModuloGeral(PaginasPorModulo[MODULO_GERAL]);
            InitPaginasModuloAtendimento(PaginasPorModulo[MODULO_ATENDIMENTO]);
            InitPaginasModuloCalsalio(PaginasPorModulo[MODULO_CALSALIO]);
            InitPaginasModuloFinanceiro(PaginasPorModulo[MODULO_FINANCEIRO]);
            InitPaginasModuloBoleto(PaginasPorModulo[MODULO_BOLETO]);
            InitPaginasModuloCentralCredito(PaginasPorModulo[MODULO_CENTRAL_CREDITO]);
            InitPaginasModuloEFD(PaginasPorModulo[MODULO_EFD]);
            InitPaginasModuloCompra(PaginasPorModulo[MODULO_COMPRA]);
            InitPaginasModuloMobile(PaginasPorModulo[MODULO_MOBILE]);
            InitPaginasModuloBI(PaginasPorModulo[MODULO_BI]);
            // The filler name and the module constant differ in wording here; the pairing that
            // counts is the key passed in, MODULO_DESENVOLVIMENTO.
            InitPaginasModuloDeveloper(PaginasPorModulo[MODULO_DESENVOLVIMENTO]);
            InitPaginasModuloGED(PaginasPorModulo[MODULO_GED]);
            InitPaginasModuloFiscalizador(PaginasPorModulo[MODULO_FISCALIZADOR]);
            InitPaginasModuloRestaurante(PaginasPorModulo[MODULO_RESTAURANTE]);
            InitPaginasModuloPostoCombustivel(PaginasPorModulo[MODULO_POSTO_COMBUSTIVEL]);
            InitPaginasModuloAgenda(PaginasPorModulo[MODULO_AGENDA]);
            InitPaginasModuloEntrega(PaginasPorModulo[MODULO_ENTREGA]);
            InitPaginasModuloCRM(PaginasPorModulo[MODULO_CRM]);
            InitPaginasModuloOrdemServico(PaginasPorModulo[MODULO_ORDEM_SERVICO]);
            // Distribuidora and Entrega both add the same delivery person and vehicle pages;
            // because each filler writes only into its own set, the order of these calls does not
            // change any set's final contents.
            InitPaginasModuloDistribuidora(PaginasPorModulo[MODULO_DISTRIBUIDORA]);
            InitPaginasModuloAutoPecas(PaginasPorModulo[MODULO_AUTO_PECAS]);
        }

        /// <summary>
        /// Membership is by whole string, not by folder, so only these three paths count for this
        /// module and any other page under "~/Cadastros/OrdemServico/" is absent unless added here.
        /// </summary>
        private static void InitPaginasModuloOrdemServico(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Cadastros/OrdemServico/FrmCad_Servico.aspx");
            paginasModulo.Add("~/Cadastros/OrdemServico/FrmCad_ServicoGrupo.aspx");
            paginasModulo.Add("~/Cadastros/OrdemServico/FrmCad_OrdemServicoCampo.aspx");
        }

        /// <summary>
        /// Pages come in list/operation pairs, such as FrmDistribuicaoCarga with
        /// FrmDistribuicaoCargaOperacao, and both halves must be listed because neither path
        /// implies the other.
        /// </summary>
        private static void InitPaginasModuloDistribuidora(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Operacoes/Atendimento/Distribuidora/FrmDistribuicaoCarga.aspx");
            paginasModulo.Add("~/Operacoes/Atendimento/Distribuidora/FrmDistribuicaoCargaOperacao.aspx");
            // These four Entregador and Veiculo paths are also added by InitPaginasModuloEntrega;
            // each module's set holds its own entry, so the same page belongs to both modules.
            paginasModulo.Add("~/Cadastros/Atendimento/FrmCad_Entregador.aspx");
            paginasModulo.Add("~/Cadastros/Atendimento/FrmCad_EntregadorOperacao.aspx");
            paginasModulo.Add("~/Cadastros/Veiculo/FrmCad_Veiculo.aspx");
            paginasModulo.Add("~/Cadastros/Veiculo/FrmCad_VeiculoOperacao.aspx");
        }

        /// <summary>
        /// Both paths sit in the "~/Cadastros/Produto/" folder, whose other product pages go to the
        /// Geral set, which shows that the folder does not decide the module.
        /// </summary>
        private static void InitPaginasModuloAutoPecas(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Cadastros/Produto/FrmCad_ProdutoEmbalagemEquivalencia.aspx");
            paginasModulo.Add("~/Cadastros/Produto/FrmCad_ProdutoEmbalagemEquivalenciaOperacao.aspx");
        }

        /// <summary>
        /// Adds the delivery list and operation pages plus the same four delivery person and
        /// vehicle paths that the Distribuidora set holds.
        /// </summary>
        private static void InitPaginasModuloEntrega(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Operacoes/Atendimento/Entrega/FrmEntrega.aspx");
            paginasModulo.Add("~/Operacoes/Atendimento/Entrega/FrmEntregaOperacao.aspx");
            paginasModulo.Add("~/Cadastros/Atendimento/FrmCad_Entregador.aspx");
            paginasModulo.Add("~/Cadastros/Atendimento/FrmCad_EntregadorOperacao.aspx");
            paginasModulo.Add("~/Cadastros/Veiculo/FrmCad_Veiculo.aspx");
            paginasModulo.Add("~/Cadastros/Veiculo/FrmCad_VeiculoOperacao.aspx");
        }

        /// <summary>
        /// Groups the agreement and withdrawal-reason registers, then the sales channel and service
        /// status registers, then a single page taken from the "~/Operacoes/CRM/" folder.
        /// </summary>
        private static void InitPaginasModuloCRM(HashSet<string> paginasModulo)
        {
            // FrmCad_Convenio is added on its own, while the other registers in this method are
            // each added together with an "Operacao" companion path.
            paginasModulo.Add("~/Cadastros/CRM/FrmCad_Convenio.aspx");
            paginasModulo.Add("~/Cadastros/CRM/Desistencia/FrmCad_AtendimentoDesistenciaMotivo.aspx");
            paginasModulo.Add("~/Cadastros/CRM/Desistencia/FrmCad_AtendimentoDesistenciaMotivoOperacao.aspx");

            paginasModulo.Add("~/Cadastros/CRM/FrmCad_CanalVenda.aspx");
            paginasModulo.Add("~/Cadastros/CRM/FrmCad_CanalVendaOperacao.aspx");
            paginasModulo.Add("~/Cadastros/CRM/FrmCad_AtendimentoSituacao.aspx");
            paginasModulo.Add("~/Cadastros/CRM/FrmCad_AtendimentoSituacaoOperacao.aspx");

            paginasModulo.Add("~/Operacoes/CRM/FrmProdutoFaltaEstoque.aspx");
        }

        /// <summary>
        /// A one-page module; the set holds exactly one path.
        /// </summary>
        private static void InitPaginasModuloAgenda(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Operacoes/Agenda/FrmAgenda.aspx");
        }

        /// <summary>
        /// Mixes an operation page and a register page, so a module's set spans both the Operacoes
        /// and Cadastros trees.
        /// </summary>
        private static void InitPaginasModuloBI(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Operacoes/BI/FrmCubeViewer.aspx");
            paginasModulo.Add("~/Cadastros/BI/FrmCad_Cubo.aspx");
        }

        /// <summary>
        /// Most paths come from "~/Operacoes/Atendimento/", but the seller commission pair comes
        /// from "~/Cadastros/Atendimento/", which the delivery person pages in other modules also
        /// use.
        /// </summary>
        private static void InitPaginasModuloAtendimento(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Operacoes/Atendimento/FrmAtendimentos.aspx");
            paginasModulo.Add("~/Operacoes/Atendimento/FrmPreVenda.aspx");
            paginasModulo.Add("~/Operacoes/Atendimento/FrmDAV.aspx");
            paginasModulo.Add("~/Operacoes/Atendimento/FrmVenda.aspx");
            paginasModulo.Add("~/Operacoes/Atendimento/FrmCondicional.aspx");
            paginasModulo.Add("~/Operacoes/Atendimento/FrmCondicionalOperacao.aspx");
            paginasModulo.Add("~/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx");
            paginasModulo.Add("~/Operacoes/Atendimento/FrmCondicionalConfirmacao.aspx");
            paginasModulo.Add("~/Operacoes/Atendimento/FrmCondicionalDevolucao.aspx");
            paginasModulo.Add("~/Cadastros/Atendimento/FrmCad_VendedorComissao.aspx");
            paginasModulo.Add("~/Cadastros/Atendimento/FrmCad_VendedorComissaoOperacao.aspx");
        }

        /// <summary>
        /// The purchase order list and its operation page, added as a pair.
        /// </summary>
        private static void InitPaginasModuloCompra(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Operacoes/Compra/FrmPedidoCompra.aspx");
            paginasModulo.Add("~/Operacoes/Compra/FrmPedidoCompraOperacao.aspx");
        }

        /// <summary>
        /// The largest module set, spanning "~/Cadastros/EFD", "~/Cadastros/NotaFiscal",
        /// "~/Operacoes/NotaFiscal", "~/Operacoes/EFD", "~/Consultas" and the estorno pages; the
        /// blank-line groups inside it have no effect on the set.
        /// </summary>
        private static void InitPaginasModuloEFD(HashSet<string> paginasModulo)
        {
            // The CST tables and tax classification registers; each path is its own entry, so
            // adding a new CST table page needs its own Add line.
            paginasModulo.Add("~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx");
            paginasModulo.Add("~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx");
            paginasModulo.Add("~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx");
            paginasModulo.Add("~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_IPI.aspx");
            paginasModulo.Add("~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ISSQN.aspx");
            paginasModulo.Add("~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_IBS_CBS.aspx");
            paginasModulo.Add("~/Cadastros/EFD/Tabelas/FrmCad_EFD_ClassificacaoTributaria.aspx");
            paginasModulo.Add("~/Cadastros/EFD/FrmCad_RegraTributaria.aspx");

            paginasModulo.Add("~/Cadastros/EFD/FrmCad_CertificadoDigital.aspx");
            // Supplier and own-issued invoice pages, together with certificate and invoice-model
            // consultation pages.
            paginasModulo.Add("~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedor.aspx");
            paginasModulo.Add("~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorConsultarDestinatario.aspx");
            paginasModulo.Add("~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx");
            paginasModulo.Add("~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropria.aspx");
            paginasModulo.Add("~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx");

            // NCM registry and correction, followed by the SPED ICMS and Sintegra generation
            // pages.
            paginasModulo.Add("~/Cadastros/EFD/Tabelas/FrmCad_EFD_NCM.aspx");
            paginasModulo.Add("~/Cadastros/EFD/FrmCorrecaoNCM.aspx");
            paginasModulo.Add("~/Operacoes/EFD/FrmSPEDIcms.aspx");
            paginasModulo.Add("~/Operacoes/EFD/FrmSintegraIcms.aspx");

            // Energy invoice support tables followed by the energy invoice page; the water, gas
            // and transport groups below repeat this pattern of tables and then an operation page.
            paginasModulo.Add("~/Cadastros/NotaFiscal/Energia/Tabelas/FrmCad_EnergiaTipoLigacao.aspx");
            paginasModulo.Add("~/Cadastros/NotaFiscal/Energia/Tabelas/FrmCad_EnergiaCodigoConsumo.aspx");
            paginasModulo.Add("~/Cadastros/NotaFiscal/Energia/Tabelas/FrmCad_EnergiaGrupoTensao.aspx");
            paginasModulo.Add("~/Cadastros/NotaFiscal/Energia/Tabelas/FrmCad_EnergiaProduto.aspx");
            paginasModulo.Add("~/Operacoes/NotaFiscal/Energia/FrmNotaFiscalEnergia.aspx");

            // Telecom product and subscriber-type tables, then the telecom invoice page.
            paginasModulo.Add("~/Cadastros/NotaFiscal/Telecomunicacao/Tabelas/FrmCad_TelecomunicacaoProduto.aspx");
            paginasModulo.Add("~/Cadastros/NotaFiscal/Telecomunicacao/Tabelas/FrmCad_TelecomunicacaoTipoAssinante.aspx");
            paginasModulo.Add("~/Operacoes/NotaFiscal/Telecomunicacao/FrmNotaFiscalTelecomunicacao.aspx");

            paginasModulo.Add("~/Cadastros/NotaFiscal/Agua/Tabelas/FrmCad_AguaCodigoConsumo.aspx");
            paginasModulo.Add("~/Cadastros/NotaFiscal/Agua/Tabelas/FrmCad_AguaProduto.aspx");
            paginasModulo.Add("~/Operacoes/NotaFiscal/Agua/FrmNotaFiscalAgua.aspx");

            paginasModulo.Add("~/Cadastros/NotaFiscal/Gas/Tabelas/FrmCad_GasCodigoConsumo.aspx");
            paginasModulo.Add("~/Cadastros/NotaFiscal/Gas/Tabelas/FrmCad_GasProduto.aspx");
            paginasModulo.Add("~/Operacoes/NotaFiscal/Gas/FrmNotaFiscalGas.aspx");

            // Supplier and own-issued service invoice pages, both under
            // "~/Operacoes/NotaFiscal/Servico/".
            paginasModulo.Add("~/Operacoes/NotaFiscal/Servico/FrmNotaFiscalServicoFornecedor.aspx");
            paginasModulo.Add("~/Operacoes/NotaFiscal/Servico/FrmNotaFiscalServicoPropria.aspx");

            // Transport invoice page and its four product and freight-type tables.
            paginasModulo.Add("~/Operacoes/NotaFiscal/Transporte/FrmNotaFiscalTransporte.aspx");
            paginasModulo.Add("~/Cadastros/NotaFiscal/Transporte/Tabelas/FrmCad_TransporteProduto.aspx");
            paginasModulo.Add("~/Cadastros/NotaFiscal/Transporte/Tabelas/FrmCad_TransporteTipoFrete.aspx");
            paginasModulo.Add("~/Cadastros/NotaFiscal/Transporte/Tabelas/FrmCad_TransporteTipoCte.aspx");
            paginasModulo.Add("~/Cadastros/NotaFiscal/Transporte/Tabelas/FrmCad_TransporteTipoRedespacho.aspx");

            // The GNRE guide operation page and a supplier invoice consultation page.
            paginasModulo.Add("~/Operacoes/NotaFiscal/Gnre/FrmGnreGuiaOperacao.aspx");
            paginasModulo.Add("~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalFornecedor.aspx");

            // NF-e message registers and the supplier and own-issued return invoice pages, each
            // with its operation companion.
            paginasModulo.Add("~/Cadastros/EFD/Tabelas/FrmCad_EFD_MensagemNFe.aspx");
            paginasModulo.Add("~/Cadastros/EFD/Tabelas/FrmCad_EFD_MensagemNFeOperacao.aspx");
            paginasModulo.Add("~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorDevolucao.aspx");
            paginasModulo.Add("~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorDevolucaoOperacao.aspx");
            paginasModulo.Add("~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaDevolucao.aspx");
            paginasModulo.Add("~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaDevolucaoOperacao.aspx");

            // These are the "~/Consultas/EFD/" versions of the SPED tables 4_3_10 to 4_3_16; the
            // "~/Operacoes/EFD/" versions with the same table numbers go to the Calsalio set, and
            // since the strings differ, each module keeps only its own family.
            paginasModulo.Add("~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_10.aspx");
            paginasModulo.Add("~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_11.aspx");
            paginasModulo.Add("~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_12.aspx");
            paginasModulo.Add("~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_13.aspx");
            paginasModulo.Add("~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_14.aspx");
            paginasModulo.Add("~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_15.aspx");
            paginasModulo.Add("~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_16.aspx");
            // The sale reversal pages come from "~/Operacoes/Estorno/" yet belong to this module's
            // set.
            paginasModulo.Add("~/Operacoes/Estorno/FrmVendaEstorno.aspx");
            paginasModulo.Add("~/Operacoes/Estorno/FrmVendaEstornoOperacao.aspx");
            // Blind check pages for supplier invoices: operation and supervision variants, each a
            // distinct path.
            paginasModulo.Add("~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorConferenciaCega.aspx");
            paginasModulo.Add("~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorConferenciaCegaOperacao.aspx");
            paginasModulo.Add("~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorConferenciaCegaSupervisao.aspx");
            paginasModulo.Add("~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaDownloadXml.aspx");
            // SPED Contribuições adjustment pages for M110/M510 and CFOP M115/M515, plus the CFOP
            // tax rule page.
            paginasModulo.Add("~/Operacoes/EFD/FrmSPEDContribuicoesCFOPM115M515.aspx");
            paginasModulo.Add("~/Operacoes/EFD/FrmSPEDAjustesM110M510.aspx");
            paginasModulo.Add("~/Operacoes/EFD/FrmSPEDAjustesM110M510Operacao.aspx");
            paginasModulo.Add("~/Operacoes/EFD/FrmRegraTributariaCfop.aspx");

            // Last entry of the module set; a HashSet keeps no insertion order that callers can
            // rely on, so placing a page at the end gives it no priority.
            paginasModulo.Add("~/Operacoes/EFD/FrmPafEnvioFisco.aspx");
        }

        /// <summary>
        /// This filler for MODULO_CALSALIO also registers project, release and developer registers
        /// under the same key.
        /// </summary>
        private static void InitPaginasModuloCalsalio(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Operacoes/Calsalio/FrmSenhaDiaria.aspx");
            paginasModulo.Add("~/Cadastros/Calsalio/FrmCad_AplicativoDownload.aspx");
            paginasModulo.Add("~/Cadastros/Calsalio/FrmCad_AplicativoDownloadCategoria.aspx");
            paginasModulo.Add("~/Operacoes/Calsalio/FrmDownloadArquivos.aspx");
            paginasModulo.Add("~/Operacoes/Calsalio/FrmContratoCalsalio.aspx");
            paginasModulo.Add("~/Operacoes/Calsalio/FrmLiberacaoCalsalio.aspx");
            paginasModulo.Add("~/Consultas/Calsalio/FrmConsulta_FrmContratoCalsalio.aspx");
            paginasModulo.Add("~/Cadastros/Projeto/FrmCad_Projeto.aspx");
            paginasModulo.Add("~/Cadastros/Projeto/FrmCad_ProjetoOperacao.aspx");
            paginasModulo.Add("~/Cadastros/Release/FrmCad_Release.aspx");
            paginasModulo.Add("~/Cadastros/Release/FrmCad_ReleaseOperacao.aspx");
            paginasModulo.Add("~/Cadastros/Desenvolvedor/FrmCad_Desenvolvedor.aspx");
            paginasModulo.Add("~/Cadastros/Desenvolvedor/FrmCad_DesenvolvedorOperacao.aspx");

            // The "~/Operacoes/EFD/" SPED table pages 4_3_10 to 4_3_16 are added here, not in the
            // EFD set, which receives the matching "~/Consultas/EFD/" pages instead.
            paginasModulo.Add("~/Operacoes/EFD/FrmSPEDTabela_4_3_10.aspx");
            paginasModulo.Add("~/Operacoes/EFD/FrmSPEDTabela_4_3_11.aspx");
            paginasModulo.Add("~/Operacoes/EFD/FrmSPEDTabela_4_3_12.aspx");
            paginasModulo.Add("~/Operacoes/EFD/FrmSPEDTabela_4_3_13.aspx");
            paginasModulo.Add("~/Operacoes/EFD/FrmSPEDTabela_4_3_14.aspx");
            paginasModulo.Add("~/Operacoes/EFD/FrmSPEDTabela_4_3_15.aspx");
            paginasModulo.Add("~/Operacoes/EFD/FrmSPEDTabela_4_3_16.aspx");
        }

        /// <summary>
        /// Draws paths from three folders, "~/Cadastros/CentralCredito/",
        /// "~/Cadastros/Financeiro/Credenciado/" and "~/Cadastros/CRM/CartaoFidelidade/", which
        /// again shows that a module is defined by its list, not by its folder.
        /// </summary>
        private static void InitPaginasModuloCentralCredito(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Cadastros/CentralCredito/FrmCad_CredenciadoPessoaFisica.aspx");
            paginasModulo.Add("~/Cadastros/CentralCredito/FrmCad_CredenciadoPessoaJuridica.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/Credenciado/FrmCad_CredenciadoConsulta.aspx");
            paginasModulo.Add("~/Operacoes/CentralCredito/FrmAutorizacaoCredito.aspx");
            paginasModulo.Add("~/Cadastros/CRM/CartaoFidelidade/FrmCad_CartaoFidelidade.aspx");
            paginasModulo.Add("~/Operacoes/CentralCredito/FrmConsultaCredito.aspx");
            paginasModulo.Add("~/Cadastros/CentralCredito/FrmCad_MedicoPessoaFisica.aspx");
        }

        /// <summary>
        /// Every path here begins with "~/Mobile/"; FrmCad_ClienteConsulta.aspx also appears in the
        /// Geral set under "~/Cadastros/Cliente/Consultas/", and because the full strings differ,
        /// the two entries are separate and belong to different modules.
        /// </summary>
        private static void InitPaginasModuloMobile(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Mobile/Sistema/FrmLogin.aspx");
            paginasModulo.Add("~/Mobile/Sistema/FrmPrincipal.aspx");
            paginasModulo.Add("~/Mobile/Consulta/Cliente/FrmCad_ClienteConsulta.aspx");
            paginasModulo.Add("~/Mobile/Sistema/Liberacao/FrmLiberacaoSafe.aspx");
        }

        /// <summary>
        /// The broadest set, covering customer, person, product, price, stock, security, chat,
        /// backup and utility pages; its paths are added in the order written, but that order has
        /// no effect on the set.
        /// </summary>
        private static void InitPaginasModuloGeral(HashSet<string> paginasModulo)
        {

            // The supplier consultation page comes from "~/Consultas/Fornecedor/" while its file
            // name carries the FrmCad_ prefix; the exact string is what is stored and matched.
            paginasModulo.Add("~/Consultas/Fornecedor/FrmCad_FornecedorConsulta.aspx");
            paginasModulo.Add("~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx");
            paginasModulo.Add("~/Cadastros/Cliente/FrmCad_ClientePessoaFisica.aspx");
            paginasModulo.Add("~/Cadastros/Cliente/FrmCad_ClientePessoaJuridica.aspx");
            paginasModulo.Add("~/Cadastros/Cliente/Tabelas/FrmCad_ClienteConceito.aspx");
            paginasModulo.Add("~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRegiao.aspx");
            paginasModulo.Add("~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRota.aspx");
            paginasModulo.Add("~/Cadastros/Cliente/Tabelas/FrmCad_ClienteSegmento.aspx");
            paginasModulo.Add("~/Cadastros/Cliente/Tabelas/FrmCad_ClienteTipo.aspx");
            paginasModulo.Add("~/Cadastros/Empresa/FrmCad_Empresa.aspx");
            paginasModulo.Add("~/Cadastros/Pessoa/FrmCad_ClientePessoaFinanceiro.aspx");
            paginasModulo.Add("~/Cadastros/Pessoa/FrmCad_Pessoa.aspx");
            paginasModulo.Add("~/Cadastros/Pessoa/FrmCad_PessoaFisica.aspx");
            paginasModulo.Add("~/Cadastros/Pessoa/FrmCad_PessoaFisicaTrabalhoFuncao.aspx");
            paginasModulo.Add("~/Cadastros/Pessoa/FrmCad_PessoaFisicaTrabalhoProfissao.aspx");
            paginasModulo.Add("~/Cadastros/Pessoa/FrmCad_PessoaFisicaTrabalhoProfissaoFuncao.aspx");
            paginasModulo.Add("~/Cadastros/Pessoa/FrmCad_PessoaJuridica.aspx");
            paginasModulo.Add("~/Cadastros/Pessoa/Tabelas/FrmCad_PessoaFisicaEstadoCivil.aspx");
            paginasModulo.Add("~/Cadastros/Pessoa/Tabelas/FrmCad_PessoaFisicaGrauParentesco.aspx");
            paginasModulo.Add("~/Cadastros/Pessoa/FrmCad_PessoaEndereco.aspx");
            paginasModulo.Add("~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx");
            paginasModulo.Add("~/Cadastros/Produto/FrmCad_Produto.aspx");
            paginasModulo.Add("~/Cadastros/Produto/FrmCad_ProdutoEmbalagem.aspx");
            paginasModulo.Add("~/Cadastros/Produto/Tabelas/FrmCad_ProdutoFamilia.aspx");
            paginasModulo.Add("~/Cadastros/Produto/Tabelas/FrmCad_ProdutoGrupo.aspx");
            paginasModulo.Add("~/Cadastros/Produto/Tabelas/FrmCad_ProdutoLinha.aspx");
            paginasModulo.Add("~/Cadastros/Produto/Tabelas/FrmCad_ProdutoMarca.aspx");
            paginasModulo.Add("~/Cadastros/Produto/Tabelas/FrmCad_ProdutoSecao.aspx");
            paginasModulo.Add("~/Cadastros/Produto/Tabelas/FrmCad_ProdutoSubGrupo.aspx");
            paginasModulo.Add("~/Cadastros/Produto/Tabelas/FrmCad_ProdutoUnidade.aspx");
            // User registration and, further down, password change are both added here, so they
            // belong to this module along with the other security pages.
            paginasModulo.Add("~/Cadastros/Seguranca/FrmCad_Usuario.aspx");
            paginasModulo.Add("~/Cadastros/Sistema/Relatorio/FrmCad_Relatorio.aspx");
            paginasModulo.Add("~/Cadastros/Sistema/Etiqueta/FrmCad_Etiqueta.aspx");
            paginasModulo.Add("~/Cadastros/Supervisao/FrmCad_SupervisorOperacional.aspx");
            paginasModulo.Add("~/Cadastros/Tabelas/FrmCad_Bairro.aspx");
            paginasModulo.Add("~/Cadastros/Tabelas/FrmCad_Municipio.aspx");
            paginasModulo.Add("~/Cadastros/Tabelas/FrmCad_OrgaoEmissor.aspx");
            paginasModulo.Add("~/Cadastros/Tabelas/FrmCad_Pais.aspx");
            paginasModulo.Add("~/Cadastros/Tabelas/FrmCad_PessoaEnderecoTipo.aspx");
            paginasModulo.Add("~/Cadastros/Tabelas/FrmCad_PessoaFoneOperadora.aspx");
            paginasModulo.Add("~/Cadastros/Tabelas/FrmCad_PessoaFoneTipo.aspx");
            paginasModulo.Add("~/Cadastros/Tabelas/FrmCad_UF.aspx");
            paginasModulo.Add("~/Operacoes/Supervisao/FrmSupervisaoLiberacao.aspx");
            // Preferences and, further down, the central preferences page sit under "~/Sistema/",
            // alongside the calculator pages.
            paginasModulo.Add("~/Sistema/FrmPreferencias.aspx");
            paginasModulo.Add("~/Operacoes/Seguranca/FrmCad_UsuarioAlterarSenha.aspx");
            paginasModulo.Add("~/Cadastros/Produto/FrmCad_TabelaPreco.aspx");
            paginasModulo.Add("~/Cadastros/Produto/FrmCad_FormacaoPreco.aspx");
            paginasModulo.Add("~/Cadastros/Produto/FrmCad_FormacaoPrecoSimples.aspx");
            paginasModulo.Add("~/Operacoes/Notificacao/FrmNotificacao.aspx");
            paginasModulo.Add("~/Operacoes/Upload/FrmUpload.aspx");
            paginasModulo.Add("~/Consultas/Produto/FrmConsulta_ProdutoConsulta.aspx");
            // "~/Operacoes/Upload/FrmUploadRetorno.aspx" and
            // "~/Operacoes/Servicos/Backup/FrmUploadRetorno.aspx" share a file name but differ as
            // strings, so the set holds both.
            paginasModulo.Add("~/Operacoes/Upload/FrmUploadRetorno.aspx");
            paginasModulo.Add("~/Operacoes/ImportarAcesso/FrmImportarAcesso.aspx");
            paginasModulo.Add("~/Cadastros/Chat/FrmCad_ChatGrupoOperacao.aspx");
            paginasModulo.Add("~/Cadastros/Chat/FrmCad_ChatGrupo.aspx");
            paginasModulo.Add("~/Operacoes/Chat/FrmChatMain.aspx");
            // FrmEtiqueta under "~/Cadastros/Estoque/" differs from FrmCad_Etiqueta under
            // "~/Cadastros/Sistema/Etiqueta/"; both are added as separate entries.
            paginasModulo.Add("~/Cadastros/Estoque/FrmEtiqueta.aspx");
            paginasModulo.Add("~/Operacoes/NotaFiscal/Fornecedor/FrmExportarEtiqueta.aspx");
            paginasModulo.Add("~/Operacoes/Estoque/FrmAjustarEstoque.aspx");

            paginasModulo.Add("~/Cadastros/PDV/FrmEnviarCargaOperacao.aspx");
            paginasModulo.Add("~/Cadastros/Sistema/Impressao/FrmCad_Impressao.aspx");

            // Pages for miscellaneous stock exit and entry types, the stock exit pages,
            // promotions, and the operation and conversion pages; only the exit side has both list
            // and operation pages here.
            paginasModulo.Add("~/Cadastros/Estoque/FrmCad_TipoSaidaDiversaEstoque.aspx");
            paginasModulo.Add("~/Cadastros/Estoque/FrmCad_TipoEntradaDiversaEstoque.aspx");
            paginasModulo.Add("~/Operacoes/Estoque/FrmSaidaDiversaEstoque.aspx");
            paginasModulo.Add("~/Operacoes/Estoque/FrmSaidaDiversaEstoqueOperacao.aspx");
            paginasModulo.Add("~/Cadastros/Produto/FrmCad_Promocao.aspx");
            paginasModulo.Add("~/Cadastros/Produto/FrmCad_PromocaoOperacao.aspx");
            paginasModulo.Add("~/Consultas/Operacao/FrmConsulta_Operacao.aspx");
            paginasModulo.Add("~/Operacoes/Conversao/FrmConversao.aspx");

            // The three item-removal pages are listed together: list, detail and operation.
            paginasModulo.Add("~/Operacoes/RetirarItem/FrmRetirarItem.aspx");
            paginasModulo.Add("~/Operacoes/RetirarItem/FrmRetirarItemDetalhe.aspx");
            paginasModulo.Add("~/Operacoes/RetirarItem/FrmRetirarItemOperacao.aspx");

            paginasModulo.Add("~/Operacoes/Upload/FrmCorrigirChecksum.aspx");

            paginasModulo.Add("~/Operacoes/Estoque/FrmEstoqueBalanco.aspx");
            paginasModulo.Add("~/Operacoes/Estoque/FrmEstoqueBalancoItem.aspx");

            // Backup and upload service pages, plus the automatic promotion closing page and the
            // service central page, all under "~/Operacoes/Servicos/".
            paginasModulo.Add("~/Operacoes/Servicos/Backup/FrmBackupServico.aspx");
            paginasModulo.Add("~/Operacoes/Servicos/Backup/FrmBackupDetalhar.aspx");
            paginasModulo.Add("~/Operacoes/Servicos/Backup/FrmBackupLog.aspx");
            paginasModulo.Add("~/Operacoes/Servicos/Backup/FrmUploadServico.aspx");
            paginasModulo.Add("~/Operacoes/Servicos/Backup/FrmUploadRetorno.aspx");
            paginasModulo.Add("~/Operacoes/Servicos/Backup/FrmUploadDetalhar.aspx");
            paginasModulo.Add("~/Operacoes/Servicos/Promocao/FrmEncerrarPromocaoServicoAutomatico.aspx");
            paginasModulo.Add("~/Operacoes/Servicos/FrmCentralServico.aspx");

            paginasModulo.Add("~/Cadastros/Produto/FrmReajustePreco.aspx");

            paginasModulo.Add("~/Cadastros/EFD/FrmCentralRegraTributaria.aspx");

            paginasModulo.Add("~/Sistema/Calculadora/FrmCalculadoraJuros.aspx");
            paginasModulo.Add("~/Sistema/Calculadora/FrmCalculadoraDias.aspx");
            paginasModulo.Add("~/Operacoes/Estoque/FrmKardex.aspx");
            paginasModulo.Add("~/Cadastros/Produto/FrmCad_FormacaoPrecoHistorico.aspx");

            // The second path repeats "Operacao" in its name; it is still a separate string, so
            // both entries are kept.
            paginasModulo.Add("~/Operacoes/Estoque/FrmFichaTecnicaProducaoOperacao.aspx");
            paginasModulo.Add("~/Operacoes/Estoque/FrmFichaTecnicaProducaoOperacaoOperacao.aspx");
            
            paginasModulo.Add("~/Utilidades/FrmEnvioEmail.aspx");
            
            paginasModulo.Add("~/Sistema/FrmCentralPreferencias.aspx");
            paginasModulo.Add("~/Consultas/Pessoa/FrmConsulta_PessoaEmail.aspx");

            // The last page added to the Geral set; calling HashSet.Add with a path already
            // present returns false and leaves the set unchanged instead of throwing.
            paginasModulo.Add("~/Utilidades/FrmWhatsAppApi.aspx");

        }
    }
}
