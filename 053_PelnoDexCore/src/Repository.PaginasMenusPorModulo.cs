/*
 * Builds two lookup tables that tie licensed modules to what they unlock: one set of page paths
 * per module, and one set of numeric menu IDs per module key in the shared MenusPorModulo
 * dictionary. InitMenusPorModulo first creates an empty set for every key in Modulos, then passes
 * each module's set to its own filler method, which adds that module's menu IDs through
 * AddUniqueMenu. The page methods follow the same pattern: they add fixed paths to the
 * HashSet<string> they are given. The sets are separate per module, so one page or menu can belong
 * to several modules. Modulos must already be populated before the menu table is built.
 */
using Veltatec.Base;
using PelnoDex.Domain.Entities.Sistema;
using System.Collections.Generic;

namespace PelnoDex.Core
{
    public static partial class Repository
    {
        /// <summary>
        /// Fills the page set for the financial module. Membership comes from this list, not from
        /// the folder, so supplier, accountant, customer, carrier and receipt-printing pages also
        /// belong here. Each entry is a full application-relative path starting with "~/". Matching
        /// is by exact string, so two pages with the same file name in different folders need
        /// separate entries.
        /// </summary>
        private static void InitPaginasModuloFinanceiro(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroBanco.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroBandeiraCartao.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroTaxaCartao.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroCarteira.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroCedente.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCustoGrupo.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCustoSubGrupo.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroDocumentoSituacao.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroFormaPagamento.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroMeioPagamento.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroRedeCartao.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroPortador.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroTipoDocumento.aspx");
            // Supplier and accountant registration pages are granted by this module even though
            // they live outside the Cadastros/Financeiro folder.
            paginasModulo.Add("~/Cadastros/Fornecedor/FrmCad_FornecedorPessoaFisica.aspx");
            paginasModulo.Add("~/Cadastros/Fornecedor/FrmCad_FornecedorPessoaJuridica.aspx");
            paginasModulo.Add("~/Cadastros/Fornecedor/FrmCad_ContabilistaPessoaFisica.aspx");
            paginasModulo.Add("~/Cadastros/Fornecedor/FrmCad_ContabilistaPessoaJuridica.aspx");
            paginasModulo.Add("~/Cadastros/Fornecedor/Tabelas/FrmCad_FornecedorSegmento.aspx");
            paginasModulo.Add("~/Cadastros/Fornecedor/Tabelas/FrmCad_FornecedorTipo.aspx");
            // Customer operations for blocking, custom interest and limits sit under
            // Operacoes/Cliente but are part of this module's set.
            paginasModulo.Add("~/Operacoes/Cliente/FrmClienteBloqueioLiberacao.aspx");
            paginasModulo.Add("~/Operacoes/Cliente/FrmClienteJurosPersonalizado.aspx");
            paginasModulo.Add("~/Operacoes/Cliente/FrmClienteLimite.aspx");
            // The receivables pages for cards, cheques and bills each get their own entry. The
            // payables pages further down reuse the same file names, such as FrmCartoes.aspx, but
            // under ContasPagar, so they are distinct strings in the set.
            paginasModulo.Add("~/Operacoes/Financeiro/ContasReceber/Cartao/FrmCartoes.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/ContasReceber/Cheque/FrmCheques.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/ContasReceber/Duplicata/FrmDuplicatas.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/Registradora/FrmAberturaRegistradora.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/Registradora/FrmEncerramentoRegistradora.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/Registradora/FrmInclusaoRegistradora.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/Registradora/FrmMovimentacao.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/Registradora/FrmInclusaoRegistradora.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/Registradora/FrmDetalharMovimentacao.aspx");
            // FrmMovimentacao.aspx and FrmDetalharMovimentacao.aspx recur under Registradora,
            // Tesouraria, ContaBancaria, Credito and CreditoFornecedor. Each folder's copy must be
            // listed, because the set holds whole paths rather than file names.
            paginasModulo.Add("~/Operacoes/Financeiro/Tesouraria/FrmMovimentacao.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/Tesouraria/FrmDetalharMovimentacao.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/ContaBancaria/FrmMovimentacao.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/ContaBancaria/FrmDetalharMovimentacao.aspx");
            // This payables bill page belongs to the financial module. The receivables bill page
            // of the same name is added only by InitPaginasModuloBoleto, so holding this module
            // alone does not grant that page.
            paginasModulo.Add("~/Operacoes/Financeiro/ContasPagar/Boleto/FrmBoletos.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/ContasPagar/Cartao/FrmCartoes.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/ContasPagar/Cheque/FrmCheques.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/ContasPagar/Duplicata/FrmDuplicatas.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/ContasReceber/FrmContasReceberRecebimento.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/ContasPagar/FrmContasPagarPagamento.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/Credito/FrmMovimentacao.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/Credito/FrmInclusaoCredito.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/Credito/FrmDetalharMovimentacao.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/CreditoFornecedor/FrmMovimentacao.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/CreditoFornecedor/FrmInclusaoCredito.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/CreditoFornecedor/FrmDetalharMovimentacao.aspx");
            // The carrier registration page and the receipt printing page a few lines below are
            // also granted by this module, despite their folders.
            paginasModulo.Add("~/Cadastros/Transportadora/FrmCad_Transportadora.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/ContasReceber/FrmDetalhesVenda.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCustoPrevisao.aspx");
            paginasModulo.Add("~/Operacoes/Impressoes/ReciboImpressao/FrmReciboImpressao.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/ContasReceber/Cheque/FrmChequeSituacao.aspx");
            paginasModulo.Add("~/Cadastros/Financeiro/FrmCad_FinanceiroChequeTipoSituacao.aspx");
            paginasModulo.Add("~/Operacoes/Financeiro/ContasReceber/Generico/FrmContasReceberDependencias.aspx");
        }

        /// <summary>
        /// Fills the page set for the bill module with just the receivables bill page. It adds
        /// nothing that the financial list covers, so a module that needs both page groups must
        /// hold both modules.
        /// </summary>
        private static void InitPaginasModuloBoleto(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Operacoes/Financeiro/ContasReceber/Boleto/FrmBoletos.aspx");
        }

        /// <summary>
        /// Fills the developer module's page set with the two change-request pages under
        /// Operacoes/Dev.
        /// </summary>
        private static void InitPaginasModuloDeveloper(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Operacoes/Dev/FrmSolicitacaoMudanca.aspx");
            paginasModulo.Add("~/Operacoes/Dev/FrmSolicitacaoMudancaIncluir.aspx");
        }

        /// <summary>
        /// Fills the GED module's page set with a single product registration page from the
        /// Cadastros/Produto folder. The path decides membership here, not the module's name.
        /// </summary>
        private static void InitPaginasModuloGED(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Cadastros/Produto/FrmCad_ProdutoEmbalagemTabelaDois.aspx");
        }

        /// <summary>
        /// This module unlocks the email and RALBETO pages, the scheduled services pages and the
        /// contact agenda pages.
        /// </summary>
        private static void InitPaginasModuloFiscalizador(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Operacoes/Email/FrmEmail.aspx");
            paginasModulo.Add("~/Operacoes/Ralbeto/FrmRalbeto.aspx");
            paginasModulo.Add("~/Operacoes/Servicos/Email/FrmEnvioEmailAutomatico.aspx");
            paginasModulo.Add("~/Operacoes/Servicos/Aniversario/FrmAniversarioServicoAutomatico.aspx");
            // The due-today receivables service page is granted here, not by the financial module:
            // the financial list above contains no Servicos paths.
            paginasModulo.Add("~/Operacoes/Servicos/ContasReceber/FrmContasReceberVenceHojeServicoAutomatico.aspx");
            paginasModulo.Add("~/Operacoes/Servicos/Ralbeto/FrmEnvioRalbetoAutomatico.aspx");
            paginasModulo.Add("~/Cadastros/Pessoa/FrmCad_AgendaContato.aspx");
            paginasModulo.Add("~/Cadastros/Pessoa/FrmCad_AgendaContatoOperacao.aspx");
        }

        /// <summary>
        /// Fills the restaurant module's page set with the order-slip registration page, the table
        /// service page and the automatic order-slip printing service page.
        /// </summary>
        private static void InitPaginasModuloRestaurante(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Cadastros/Atendimento/FrmCad_Comanda.aspx");
            paginasModulo.Add("~/Operacoes/Atendimento/Mesa/FrmAtendimentoMesa.aspx");
            // The automatic printing page sits under Operacoes/Servicos, next to the other
            // scheduled service pages, but only this module grants it.
            paginasModulo.Add("~/Operacoes/Servicos/Comanda/FrmImpressaoComandaAutomatico.aspx");
        }

        /// <summary>
        /// Fills the fuel station module's page set with the tank, pump, pump operation and nozzle
        /// registration pages, the ANP product lookup, and the LMC and fuelling operation pages.
        /// Each page that has a separate Operacao page gets its own entry for that second page as
        /// well.
        /// </summary>
        private static void InitPaginasModuloPostoCombustivel(HashSet<string> paginasModulo)
        {
            paginasModulo.Add("~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelTanque.aspx");
            paginasModulo.Add("~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelBomba.aspx");
            paginasModulo.Add("~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelBombaOperacao.aspx");
            paginasModulo.Add("~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelBombaBico.aspx");
            paginasModulo.Add("~/Cadastros/PostoCombustivel/FrmConsulta_ProdutoAnp.aspx");
            paginasModulo.Add("~/Operacoes/PostoCombustivel/FrmPostoCombustivelLmc.aspx");
            paginasModulo.Add("~/Operacoes/PostoCombustivel/FrmPostoCombustivelLmcOperacao.aspx");
            paginasModulo.Add("~/Operacoes/PostoCombustivel/FrmPostoCombustivelAbastecimento.aspx");
            paginasModulo.Add("~/Operacoes/PostoCombustivel/FrmPostoCombustivelAbastecimentoOperacao.aspx");
        }

        /// <summary>
        /// Rebuilds MenusPorModulo from scratch on every call: it assigns a new dictionary, so sets
        /// filled by an earlier call are dropped rather than merged. It first gives every key in
        /// Modulos an empty set, then fills the known modules one by one. A Modulos key with no
        /// filler call below keeps an empty set, and its module unlocks no menus. Every MODULO_
        /// constant used below must be a key of Modulos; otherwise the indexer throws
        /// KeyNotFoundException part-way through, leaving only the earlier modules filled.
        /// </summary>
        private static void InitMenusPorModulo()
        {
            // Menu IDs are stored as double. Integer literals convert to it exactly, because every
            // whole number up to 2^53 is represented exactly, so Contains comparisons on these IDs
            // stay exact.
            MenusPorModulo = new Dictionary<string, HashSet<double>>();

            // Dictionary.Add throws if a key repeats, so this loop relies on Modulos yielding each
            // key once. Creating every set here, before any filler runs, is what lets the indexer
            // lookups below succeed.
            foreach (KeyValuePair<string, ModuloVO> modulo in Modulos)
            {
                MenusPorModulo.Add(modulo.Key, new HashSet<double>());
            }
            // Each filler receives the set that belongs to its module and writes into it directly.
            // The order of these calls does not matter, because no filler reads another module's
            // set and the same ID may appear in several sets.
            InitMenusModuloGeral(MenusPorModulo[MODULO_GERAL]);
            InitMenusModuloAtendimento(MenusPorModulo[MODULO_ATENDIMENTO]);
            InitMenusModuloFinanceiro(MenusPorModulo[MODULO_FINANCEIRO]);
            InitMenusModuloBoleto(MenusPorModulo[MODULO_BOLETO]);
            InitMenusModuloCentralCredito(MenusPorModulo[MODULO_CENTRAL_CREDITO]);
            InitMenusModuloCalsalio(MenusPorModulo[MODULO_CALSALIO]);
            InitMenusModuloEFD(MenusPorModulo[MODULO_EFD]);
            InitMenusModuloCompra(MenusPorModulo[MODULO_COMPRA]);
            InitMenusModuloEstoque(MenusPorModulo[MODULO_ESTOQUE]);
            InitMenusModuloMobile(MenusPorModulo[MODULO_MOBILE]);
            InitMenusModuloBI(MenusPorModulo[MODULO_BI]);
            InitMenusModuloDeveloper(MenusPorModulo[MODULO_DESENVOLVIMENTO]);
            InitMenusModuloGED(MenusPorModulo[MODULO_GED]);
            InitMenusModuloFiscalizador(MenusPorModulo[MODULO_FISCALIZADOR]);
            InitMenusModuloRestaurante(MenusPorModulo[MODULO_RESTAURANTE]);
            InitMenusModuloPostoCombustivel(MenusPorModulo[MODULO_POSTO_COMBUSTIVEL]);
            InitMenusModuloEventos(MenusPorModulo[MODULO_EVENTOS]);
            InitMenusModuloAgenda(MenusPorModulo[MODULO_AGENDA]);
            InitMenusModuloEntrega(MenusPorModulo[MODULO_ENTREGA]);
            InitMenusModuloCRM(MenusPorModulo[MODULO_CRM]);
            InitMenusModuloConfeccoes(MenusPorModulo[MODULO_CONFECCOES]);
            InitMenusModuloBalanco(MenusPorModulo[MODULO_BALANCO]);
            InitMenusModuloOrdemServico(MenusPorModulo[MODULO_ORDEM_SERVICO]);
            InitMenusModuloDistribuidora(MenusPorModulo[MODULO_DISTRIBUIDORA]);
            InitMenusModuloAutoPecas(MenusPorModulo[MODULO_AUTO_PECAS]);
            InitMenusModuloSpedIcmsIpi(MenusPorModulo[MODULO_SPED_ICMS_IPI]);
            InitMenusModuloSpedPisCofins(MenusPorModulo[MODULO_SPED_PIS_COFINS]);
            InitMenusModuloEtiquetaInstantanea(MenusPorModulo[MODULO_ETIQUETA_INSTANTANEA]);
            InitMenusModuloCalreLia(MenusPorModulo[MODULO_CALRELIA]);

        }

        /// <summary>
        /// Extension method on HashSet&lt;double&gt;, called as set.AddUniqueMenu(id). It adds the
        /// key only when it is absent, so a repeated ID leaves the set unchanged and raises no
        /// error. Calling AddUniqueMenu(6) twice still leaves a single 6. It returns nothing, so
        /// callers cannot tell whether the key was new. A null set throws NullReferenceException at
        /// the Contains call.
        /// </summary>
        public static void AddUniqueMenu(this HashSet<double> hash, double key)
        {
            if (!hash.Contains(key))
            {
                hash.Add(key);
            }
        }

        /// <summary>
        /// Menu 6 is also added by the Geral and Balanco fillers. A user with any one of those
        /// three modules therefore gets menu 6, and dropping it here does not remove it from the
        /// others.
        /// </summary>
        private static void InitMenusModuloEstoque(HashSet<double> menusPorModulo)
        {
            menusPorModulo.AddUniqueMenu(6);
            menusPorModulo.AddUniqueMenu(392);
        }

        /// <summary>
        /// The service order module's menus are 310 and the consecutive block 454 to 457.
        /// </summary>
        private static void InitMenusModuloOrdemServico(HashSet<double> menusPorModulo)
        {
            menusPorModulo.AddUniqueMenu(310);
            menusPorModulo.AddUniqueMenu(454);
            menusPorModulo.AddUniqueMenu(455);
            menusPorModulo.AddUniqueMenu(456);
            menusPorModulo.AddUniqueMenu(457);
        }

        /// <summary>
        /// IDs 425, 427, 428 and 429 are shared with the delivery module, so either module unlocks
        /// them. The ID 426 between them is granted only by the general module.
        /// </summary>
        private static void InitMenusModuloDistribuidora(HashSet<double> menusPorModulo)
        {
            menusPorModulo.AddUniqueMenu(458);
            menusPorModulo.AddUniqueMenu(459);
            menusPorModulo.AddUniqueMenu(425);
            menusPorModulo.AddUniqueMenu(427);
            menusPorModulo.AddUniqueMenu(428);
            menusPorModulo.AddUniqueMenu(429);
        }

        /// <summary>
        /// The auto parts module unlocks a single menu, 460.
        /// </summary>
        private static void InitMenusModuloAutoPecas(HashSet<double> menusPorModulo)
        {
            menusPorModulo.AddUniqueMenu(460);
        }

        /// <summary>
        /// Shares menu 6 with the Estoque and Geral fillers, and adds 410 as the one ID that only
        /// this module grants.
        /// </summary>
        private static void InitMenusModuloBalanco(HashSet<double> menusPorModulo)
        {
            menusPorModulo.AddUniqueMenu(6);
            menusPorModulo.AddUniqueMenu(410);
        }

        /// <summary>
        /// The Confeccoes module unlocks a single menu, 451.
        /// </summary>
        private static void InitMenusModuloConfeccoes(HashSet<double> menusPorModulo)
        {
            menusPorModulo.AddUniqueMenu(451);
        }

        /// <summary>
        /// Uses the same four IDs that the Distribuidora filler adds. Changing one list leaves the
        /// other as it is, so a menu that both modules should keep must be edited in both places.
        /// </summary>
        private static void InitMenusModuloEntrega(HashSet<double> menusPorModulo)
        {
            menusPorModulo.AddUniqueMenu(425);
            menusPorModulo.AddUniqueMenu(427);
            menusPorModulo.AddUniqueMenu(428);
            menusPorModulo.AddUniqueMenu(429);
        }

        /// <summary>
        /// The CRM module's six IDs appear in no other filler shown here, so only this module
        /// unlocks them.
        /// </summary>
        private static void InitMenusModuloCRM(HashSet<double> menusPorModulo)
        {
            menusPorModulo.AddUniqueMenu(241);
            menusPorModulo.AddUniqueMenu(263);
            menusPorModulo.AddUniqueMenu(441);
            menusPorModulo.AddUniqueMenu(445);
            menusPorModulo.AddUniqueMenu(447);
            menusPorModulo.AddUniqueMenu(463);
        }

        /// <summary>
        /// The Agenda module unlocks a single menu, 418.
        /// </summary>
        private static void InitMenusModuloAgenda(HashSet<double> menusPorModulo)
        {
            menusPorModulo.AddUniqueMenu(418);
        }

        /// <summary>
        /// The events module unlocks the consecutive block 414 to 417.
        /// </summary>
        private static void InitMenusModuloEventos(HashSet<double> menusPorModulo)
        {
            menusPorModulo.AddUniqueMenu(414);
            menusPorModulo.AddUniqueMenu(415);
            menusPorModulo.AddUniqueMenu(416);
            menusPorModulo.AddUniqueMenu(417);
        }

        /// <summary>
        /// The BI module unlocks menu 11 together with 280 and 283.
        /// </summary>
        private static void InitMenusModuloBI(HashSet<double> menusPorModulo)
        {
            menusPorModulo.AddUniqueMenu(11);
            menusPorModulo.AddUniqueMenu(280);
            menusPorModulo.AddUniqueMenu(283);
        }

        /// <summary>
        /// The purchasing module unlocks menus 262 and 364.
        /// </summary>
        private static void InitMenusModuloCompra(HashSet<double> menusPorModulo)
        {
            menusPorModulo.AddUniqueMenu(262);
            menusPorModulo.AddUniqueMenu(364);
        }

        /// <summary>
        /// The service module's IDs are listed in ascending order. None of them appears in the
        /// Geral list, so a menu here is hidden from users who only have the general module.
        /// </summary>
        private static void InitMenusModuloAtendimento(HashSet<double> menusPorModulo)
        {
            menusPorModulo.AddUniqueMenu(4);
            menusPorModulo.AddUniqueMenu(71);
            menusPorModulo.AddUniqueMenu(74);
            menusPorModulo.AddUniqueMenu(265);
            menusPorModulo.AddUniqueMenu(267);
            menusPorModulo.AddUniqueMenu(268);
            menusPorModulo.AddUniqueMenu(269);
            menusPorModulo.AddUniqueMenu(270);
            menusPorModulo.AddUniqueMenu(355);
            menusPorModulo.AddUniqueMenu(361);
            menusPorModulo.AddUniqueMenu(368);
            menusPorModulo.AddUniqueMenu(399);
            menusPorModulo.AddUniqueMenu(402);
            menusPorModulo.AddUniqueMenu(403);
            menusPorModulo.AddUniqueMenu(407);
            menusPorModulo.AddUniqueMenu(413);
            menusPorModulo.AddUniqueMenu(419);
            menusPorModulo.AddUniqueMenu(466);
        }

        /// <summary>
        /// The EFD module's set. Of these IDs, only 308 also appears in the Geral list; the rest
        /// are unlocked by this module alone among the fillers shown.
        /// </summary>
        private static void InitMenusModuloEFD(HashSet<double> menusPorModulo)
        {
            menusPorModulo.AddUniqueMenu(133);
            menusPorModulo.AddUniqueMenu(134);
            menusPorModulo.AddUniqueMenu(135);
            menusPorModulo.AddUniqueMenu(136);
            menusPorModulo.AddUniqueMenu(139);
            menusPorModulo.AddUniqueMenu(140);
            menusPorModulo.AddUniqueMenu(248);
            menusPorModulo.AddUniqueMenu(249);
            menusPorModulo.AddUniqueMenu(257);
            menusPorModulo.AddUniqueMenu(260);
            menusPorModulo.AddUniqueMenu(264);
            menusPorModulo.AddUniqueMenu(284);
            menusPorModulo.AddUniqueMenu(285);
            menusPorModulo.AddUniqueMenu(286);
            menusPorModulo.AddUniqueMenu(287);
            menusPorModulo.AddUniqueMenu(288);
            menusPorModulo.AddUniqueMenu(291);
            menusPorModulo.AddUniqueMenu(292);
            menusPorModulo.AddUniqueMenu(293);
            menusPorModulo.AddUniqueMenu(299);
            menusPorModulo.AddUniqueMenu(300);
            menusPorModulo.AddUniqueMenu(301);
            menusPorModulo.AddUniqueMenu(302);
            menusPorModulo.AddUniqueMenu(303);
            menusPorModulo.AddUniqueMenu(304);
            menusPorModulo.AddUniqueMenu(305);
            menusPorModulo.AddUniqueMenu(306);
            menusPorModulo.AddUniqueMenu(308);
            menusPorModulo.AddUniqueMenu(309);
            menusPorModulo.AddUniqueMenu(311);
            menusPorModulo.AddUniqueMenu(312);
            menusPorModulo.AddUniqueMenu(313);
            menusPorModulo.AddUniqueMenu(318);
            menusPorModulo.AddUniqueMenu(319);
            menusPorModulo.AddUniqueMenu(320);
            menusPorModulo.AddUniqueMenu(321);
            menusPorModulo.AddUniqueMenu(322);
            menusPorModulo.AddUniqueMenu(323);
            menusPorModulo.AddUniqueMenu(324);
            menusPorModulo.AddUniqueMenu(334);
            menusPorModulo.AddUniqueMenu(336);
            menusPorModulo.AddUniqueMenu(341);
            menusPorModulo.AddUniqueMenu(342);
            menusPorModulo.AddUniqueMenu(343);
            menusPorModulo.AddUniqueMenu(344);
            menusPorModulo.AddUniqueMenu(345);
            menusPorModulo.AddUniqueMenu(354);
            menusPorModulo.AddUniqueMenu(380);
            menusPorModulo.AddUniqueMenu(381);
            menusPorModulo.AddUniqueMenu(382);
            menusPorModulo.AddUniqueMenu(401);
            menusPorModulo.AddUniqueMenu(404);
            menusPorModulo.AddUniqueMenu(434);
            menusPorModulo.AddUniqueMenu(436);
            menusPorModulo.AddUniqueMenu(468);
            menusPorModulo.AddUniqueMenu(469);
        }

        /// <summary>
        /// Menu 2 is also added by the general module. The 232 to 247 range and 394 come only from
        /// this module.
        /// </summary>
        private static void InitMenusModuloCentralCredito(HashSet<double> menusPorModulo)
        {
            menusPorModulo.AddUniqueMenu(2);
            menusPorModulo.AddUniqueMenu(232);
            menusPorModulo.AddUniqueMenu(233);
            menusPorModulo.AddUniqueMenu(234);
            menusPorModulo.AddUniqueMenu(235);
            menusPorModulo.AddUniqueMenu(236);
            menusPorModulo.AddUniqueMenu(237);
            menusPorModulo.AddUniqueMenu(238);
            menusPorModulo.AddUniqueMenu(240);
            menusPorModulo.AddUniqueMenu(242);
            menusPorModulo.AddUniqueMenu(247);
            menusPorModulo.AddUniqueMenu(394);
        }

        /// <summary>
        /// The mobile menu IDs run from 10001 to 10005, well apart from every other ID shown, all
        /// of which stay below 470. A new mobile entry can extend this range without colliding with
        /// them.
        /// </summary>
        private static void InitMenusModuloMobile(HashSet<double> menusPorModulo)
        {
            menusPorModulo.AddUniqueMenu(10001);
            menusPorModulo.AddUniqueMenu(10002);
            menusPorModulo.AddUniqueMenu(10003);
            menusPorModulo.AddUniqueMenu(10004);
            menusPorModulo.AddUniqueMenu(10005);
        }

        /// <summary>
        /// The general module's set, which is the largest list here. It overlaps other modules at
        /// 2, 6 and 308. Insertion order has no effect on a HashSet, so out-of-sequence pairs such
        /// as 113 before 112, or 282 before 250, behave the same as sorted ones; only membership
        /// counts.
        /// </summary>
        private static void InitMenusModuloGeral(HashSet<double> menusPorModulo)
        {
            menusPorModulo.AddUniqueMenu(1);
            menusPorModulo.AddUniqueMenu(2);
            menusPorModulo.AddUniqueMenu(5);
            menusPorModulo.AddUniqueMenu(6);
            menusPorModulo.AddUniqueMenu(7);
            menusPorModulo.AddUniqueMenu(8);
            menusPorModulo.AddUniqueMenu(9);
            menusPorModulo.AddUniqueMenu(10);
            menusPorModulo.AddUniqueMenu(12);
            menusPorModulo.AddUniqueMenu(13);
            menusPorModulo.AddUniqueMenu(14);
            menusPorModulo.AddUniqueMenu(15);
            menusPorModulo.AddUniqueMenu(16);
            menusPorModulo.AddUniqueMenu(18);
            menusPorModulo.AddUniqueMenu(19);
            menusPorModulo.AddUniqueMenu(20);
            menusPorModulo.AddUniqueMenu(21);
            menusPorModulo.AddUniqueMenu(22);
            menusPorModulo.AddUniqueMenu(23);
            menusPorModulo.AddUniqueMenu(24);
            menusPorModulo.AddUniqueMenu(25);
            menusPorModulo.AddUniqueMenu(26);
            menusPorModulo.AddUniqueMenu(28);
            menusPorModulo.AddUniqueMenu(30);
            menusPorModulo.AddUniqueMenu(33);
            menusPorModulo.AddUniqueMenu(39);
            menusPorModulo.AddUniqueMenu(48);
            menusPorModulo.AddUniqueMenu(51);
            menusPorModulo.AddUniqueMenu(55);
            menusPorModulo.AddUniqueMenu(58);
            menusPorModulo.AddUniqueMenu(62);
            menusPorModulo.AddUniqueMenu(65);
            menusPorModulo.AddUniqueMenu(73);
            menusPorModulo.AddUniqueMenu(105);
            menusPorModulo.AddUniqueMenu(110);
            menusPorModulo.AddUniqueMenu(111);
            // The order of 113 and 112 here is irrelevant, because only whether each ID is present
            // in the set affects which menus the module unlocks.
            menusPorModulo.AddUniqueMenu(113);
            menusPorModulo.AddUniqueMenu(112);
            menusPorModulo.AddUniqueMenu(117);
            menusPorModulo.AddUniqueMenu(118);
            menusPorModulo.AddUniqueMenu(119);
            menusPorModulo.AddUniqueMenu(120);
            menusPorModulo.AddUniqueMenu(121);
            menusPorModulo.AddUniqueMenu(126);
            menusPorModulo.AddUniqueMenu(131);
            menusPorModulo.AddUniqueMenu(132);
            menusPorModulo.AddUniqueMenu(148);
            menusPorModulo.AddUniqueMenu(154);
            menusPorModulo.AddUniqueMenu(163);
            menusPorModulo.AddUniqueMenu(164);
            menusPorModulo.AddUniqueMenu(167);
            menusPorModulo.AddUniqueMenu(168);
            menusPorModulo.AddUniqueMenu(169);
            menusPorModulo.AddUniqueMenu(170);
            menusPorModulo.AddUniqueMenu(171);
            menusPorModulo.AddUniqueMenu(172);
            menusPorModulo.AddUniqueMenu(173);
            menusPorModulo.AddUniqueMenu(205);
            menusPorModulo.AddUniqueMenu(212);
            menusPorModulo.AddUniqueMenu(228);
            menusPorModulo.AddUniqueMenu(230);
            menusPorModulo.AddUniqueMenu(231);
            menusPorModulo.AddUniqueMenu(253);
            menusPorModulo.AddUniqueMenu(254);
            menusPorModulo.AddUniqueMenu(255);
            menusPorModulo.AddUniqueMenu(258);
            menusPorModulo.AddUniqueMenu(261);
            menusPorModulo.AddUniqueMenu(282);
            // The IDs 250 to 252 come after 282 but still belong to this set. Keep that in mind
            // when scanning for gaps before choosing a new ID.
            menusPorModulo.AddUniqueMenu(250);
            menusPorModulo.AddUniqueMenu(251);
            menusPorModulo.AddUniqueMenu(252);
            menusPorModulo.AddUniqueMenu(289);
            menusPorModulo.AddUniqueMenu(290);
            menusPorModulo.AddUniqueMenu(294);
            menusPorModulo.AddUniqueMenu(295);
            menusPorModulo.AddUniqueMenu(296);
            menusPorModulo.AddUniqueMenu(297);
            menusPorModulo.AddUniqueMenu(298);
            menusPorModulo.AddUniqueMenu(307);
            menusPorModulo.AddUniqueMenu(308);
            menusPorModulo.AddUniqueMenu(325);
            menusPorModulo.AddUniqueMenu(330);
            menusPorModulo.AddUniqueMenu(331);
            menusPorModulo.AddUniqueMenu(332);
            menusPorModulo.AddUniqueMenu(333);
            menusPorModulo.AddUniqueMenu(339);
            menusPorModulo.AddUniqueMenu(340);
            menusPorModulo.AddUniqueMenu(362);
            menusPorModulo.AddUniqueMenu(363);
            menusPorModulo.AddUniqueMenu(366);
            menusPorModulo.AddUniqueMenu(367);
            menusPorModulo.AddUniqueMenu(374);
            menusPorModulo.AddUniqueMenu(375);
            menusPorModulo.AddUniqueMenu(376);
            menusPorModulo.AddUniqueMenu(377);
            menusPorModulo.AddUniqueMenu(383);
            menusPorModulo.AddUniqueMenu(393);
            menusPorModulo.AddUniqueMenu(395);
            menusPorModulo.AddUniqueMenu(396);
            menusPorModulo.AddUniqueMenu(421);
            menusPorModulo.AddUniqueMenu(426);
            menusPorModulo.AddUniqueMenu(430);
            menusPorModulo.AddUniqueMenu(431);
            menusPorModulo.AddUniqueMenu(432);
            menusPorModulo.AddUniqueMenu(433);
            menusPorModulo.AddUniqueMenu(435);
            menusPorModulo.AddUniqueMenu(437);
            menusPorModulo.AddUniqueMenu(438);
            menusPorModulo.AddUniqueMenu(439);
            menusPorModulo.AddUniqueMenu(444);
            menusPorModulo.AddUniqueMenu(450);
            menusPorModulo.AddUniqueMenu(452);
            menusPorModulo.AddUniqueMenu(461);
            menusPorModulo.AddUniqueMenu(462);
            menusPorModulo.AddUniqueMenu(467);
        }
    }
}
