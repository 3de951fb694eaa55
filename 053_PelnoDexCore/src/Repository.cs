/*
 * Holds process-wide lookup tables for modules, pages, menus, reports, parameters, fiscal regimes
 * and companies in static dictionaries, part of them filled by the Init methods the static
 * constructor calls. The Add helpers put an item into a name-keyed dictionary and a matching
 * Id-keyed one together. Init reads Empresas, decrypts and deserializes each company's contract,
 * and builds ModulosPorEmpresa and MenusPorEmpresa from the contract's module names and
 * MenusPorModulo. GetMenus, GetMenusMobile, GetMenuLiberadosPorModulos and HasModulo look a
 * company up in ModulosPorEmpresa, so they throw for any company until Init has run with it in
 * Empresas.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Core.Schema;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Empresa;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Domain.Entities.Sistema.Widget;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Core
{
    public static partial class Repository
    {
        /// <summary>
        /// Each string is the key of its Modulos entry and is compared with contract module names
        /// in Init and with the argument of HasModulo, both through the default string comparer, so
        /// matching is exact and case-sensitive and renaming a value stops stored contracts from
        /// matching it.
        /// </summary>
        public const string MODULO_GERAL = "Geral";
        public const string MODULO_CRM = "CRM";
        public const string MODULO_FINANCEIRO = "Financeiro";
        public const string MODULO_ATENDIMENTO = "Atendimento";
        public const string MODULO_COMPRA = "Compra";
        public const string MODULO_ESTOQUE = "Estoque";
        public const string MODULO_EFD = "EFD";
        public const string MODULO_CONTABIL = "Contabil";
        public const string MODULO_RH = "RH";
        public const string MODULO_PATRIMONIAL = "Patrimonial";
        public const string MODULO_BI = "BI";
        public const string MODULO_MOBILE = "Mobile";
        public const string MODULO_FISCALIZADOR = "Fiscalizador";
        public const string MODULO_CENTRAL_CREDITO = "CentralCredito";
        public const string MODULO_DESENVOLVIMENTO = "Desenvolvimento";
        public const string MODULO_CALSALIO = "Calsalio";
        public const string MODULO_GED = "GED";
        public const string MODULO_RESTAURANTE = "Restaurante";
        public const string MODULO_POSTO_COMBUSTIVEL = "PostoCombustivel";
        public const string MODULO_PRODUTO_KIT = "ProdutoKit";
        public const string MODULO_EVENTOS = "Eventos";
        public const string MODULO_AGENDA = "Agenda";
        public const string MODULO_ENTREGA = "Entrega";
        public const string MODULO_CONFECCOES = "Confeccoes";
        public const string MODULO_BALANCO = "Balanco";
        public const string MODULO_ORDEM_SERVICO = "OrdemServico";
        public const string MODULO_DISTRIBUIDORA = "Distribuidora";
        public const string MODULO_AUTO_PECAS = "AutoPecas";
        public const string MODULO_SPED_ICMS_IPI = "SpedIcmsIpi";
        public const string MODULO_SPED_PIS_COFINS = "SpedPisCofins";
        public const string MODULO_CALRELIA = "CalreLia";
        public const string MODULO_ETIQUETA_INSTANTANEA = "EtiquetaInstantanea";
        public const string MODULO_MOBILE_GOURMET = "MobileGourmet";
        public const string MODULO_TEF = "TEF";
        public const string MODULO_BOLETO = "Boleto";
        public const string MODULO_MDFE = "MDFe";
        public const string MODULO_NFSE = "NFSe";
        public const string MODULO_PDV = "PDV";
        public const string MODULO_PIX_ONLINE = "PixOnline";
        public const string MODULO_BOLETO_ONLINE = "BoletoOnline";
        public const string MODULO_CONCILIACAO_CARTAO = "ConciliacaoCartao";
        public const string MODULO_ZE_DELIVERY = "ZeDelivery";
        public const string MODULO_VIP_COMMERCE = "VipCommerce";

        /// <summary>
        /// Module catalogue keyed by the constants above, rebuilt by InitModulos.
        /// </summary>
        public static Dictionary<string, ModuloVO> Modulos { get; set; }
        /// <summary>
        /// Relatorios and RelatoriosById hold the same RelatorioVO objects, one keyed by resource
        /// name and one by Id; AddRelatorio writes both.
        /// </summary>
        public static Dictionary<string, RelatorioVO> Relatorios { get; set; }
        public static Dictionary<double, RelatorioVO> RelatoriosById { get; set; }

        /// <summary>
        /// Pages are indexed three ways; AddPagina writes the dictionary it is called on,
        /// PaginasById and, when the hash is new, PaginasByEntityMd5.
        /// </summary>
        public static Dictionary<string, PageVO> Paginas { get; set; }
        public static Dictionary<string, PageVO> PaginasByEntityMd5 { get; set; }
        public static Dictionary<double, PageVO> PaginasById { get; set; }
        /// <summary>
        /// Init and the GetMenus methods index this directly, so every Id listed in MenusPorModulo
        /// needs an entry here or they throw KeyNotFoundException.
        /// </summary>
        public static Dictionary<double, MenuVO> Menus { get; set; }
        /// <summary>
        /// Must be assigned before Init runs; Init iterates only the values and keys its results by
        /// each company's PrimaryKey.
        /// </summary>
        public static Dictionary<string, EmpresaVW> Empresas { get; set; }
        public static Dictionary<string, HashSet<string>> PaginasPorModulo { get; set; }
        /// <summary>
        /// Maps a module key to the menu Ids it grants; this is the only source Init and the
        /// GetMenus methods use to turn modules into menus.
        /// </summary>
        public static Dictionary<string, HashSet<double>> MenusPorModulo { get; set; }
        public static Dictionary<string, MenuVO> MenusPorNivel { get; set; }
        /// <summary>
        /// MenusPorEmpresa and ModulosPorEmpresa are keyed by company PrimaryKey and replaced
        /// wholesale on every Init call.
        /// </summary>
        public static Dictionary<string, Dictionary<double, MenuVO>> MenusPorEmpresa { get; set; }
        public static Dictionary<string, HashSet<string>> ModulosPorEmpresa { get; set; }
        public static Dictionary<string, EmpresaParametroVO> EmpresaParametros { get; set; }
        /// <summary>
        /// Written by AddEmpresaParametro whatever dictionary that extension is called on.
        /// </summary>
        public static Dictionary<double, EmpresaParametroVO> EmpresaParametrosById { get; set; }

        public static Dictionary<string, UsuarioParametroVO> UsuarioParametros { get; set; }
        /// <summary>
        /// Written by AddUsuarioParametro whatever dictionary that extension is called on.
        /// </summary>
        public static Dictionary<double, UsuarioParametroVO> UsuarioParametrosById { get; set; }

        public static Dictionary<double, EfdRegimeFiscalVO> RegimesFiscais { get; set; }
        public static Dictionary<string, EfdNcmVO> NCMS { get; set; }

        public static Dictionary<double, WidgetVO> Widgets { get; set; }
        public static Dictionary<string, UsuarioVO> Usuarios { get; set; }

        public static Dictionary<string, UsuarioParametroConfigVO> UsuarioParametroConfigs { get; set; }
        public static Dictionary<string, EmpresaParametroConfigVO> EmpresaParametroConfigs { get; set; }

        /// <summary>
        /// Runs once, before the first use of any static member, calling the builders in the order
        /// listed; if any of them throws, every later access to Repository fails with
        /// TypeInitializationException.
        /// </summary>
        static Repository()
        {
            InitModulos();
            InitPaginas();
            InitMenus();
            InitWidgets();
            InitPaginasPorModulo();
            InitMenusPorModulo();
            InitRelatorios();
            InitRegimesFiscais();
        }

        private static void InitModulos()
        {
            // Ids are positional: each idModulo++ yields the current value and then increments, so
            // Geral gets 1, CRM 2, down to ZeDelivery at 39, and VipCommerce takes plain idModulo,
            // 40. Inserting an entry above VipCommerce renumbers every later module, and one added
            // after it needs idModulo++ on VipCommerce or it repeats 40. The last three use fixed
            // Ids 501, 998 and 999 outside that run. The initializer calls Add, so a repeated key
            // throws.
            int idModulo = 1;
            Modulos = new Dictionary<string, ModuloVO>()
            {
                { MODULO_GERAL, new ModuloVO() { Id = idModulo++, Descricao = MODULO_GERAL } },
                { MODULO_CRM, new ModuloVO() { Id = idModulo++, Descricao = MODULO_CRM } },
                { MODULO_FINANCEIRO, new ModuloVO() { Id = idModulo++, Descricao = MODULO_FINANCEIRO } },
                { MODULO_ATENDIMENTO, new ModuloVO() { Id = idModulo++, Descricao = MODULO_ATENDIMENTO } },
                { MODULO_COMPRA, new ModuloVO() { Id = idModulo++, Descricao = MODULO_COMPRA } },
                { MODULO_ESTOQUE, new ModuloVO() { Id = idModulo++, Descricao = MODULO_ESTOQUE } },
                { MODULO_EFD, new ModuloVO() { Id = idModulo++, Descricao = "Escrituração Fiscal" } },
                { MODULO_CONTABIL, new ModuloVO() { Id = idModulo++, Descricao = MODULO_CONTABIL, IsHidden = true } },
                { MODULO_RH, new ModuloVO() { Id = idModulo++, Descricao = MODULO_RH, IsHidden = true } },
                { MODULO_PATRIMONIAL, new ModuloVO() { Id = idModulo++, Descricao = MODULO_PATRIMONIAL, IsHidden = true } },
                { MODULO_BI, new ModuloVO() { Id = idModulo++, Descricao = MODULO_BI } },
                { MODULO_MOBILE, new ModuloVO() { Id = idModulo++, Descricao = MODULO_MOBILE } },
                { MODULO_GED, new ModuloVO() { Id = idModulo++, Descricao = MODULO_GED } },
                { MODULO_FISCALIZADOR, new ModuloVO() { Id = idModulo++, Descricao = MODULO_FISCALIZADOR } },
                { MODULO_CENTRAL_CREDITO, new ModuloVO() { Id = idModulo++, Descricao = "Central de Crédito" } },
                { MODULO_RESTAURANTE, new ModuloVO() { Id = idModulo++, Descricao = MODULO_RESTAURANTE } },
                { MODULO_POSTO_COMBUSTIVEL, new ModuloVO() { Id = idModulo++, Descricao = "Posto de Combustível" } },
                { MODULO_PRODUTO_KIT, new ModuloVO() { Id = idModulo++, Descricao = "Kit de Produtos" } },
                { MODULO_EVENTOS, new ModuloVO() { Id = idModulo++, Descricao = MODULO_EVENTOS } },
                { MODULO_AGENDA, new ModuloVO() { Id = idModulo++, Descricao = MODULO_AGENDA } },
                { MODULO_ENTREGA, new ModuloVO() { Id = idModulo++, Descricao = MODULO_ENTREGA } },
                { MODULO_CONFECCOES, new ModuloVO() { Id = idModulo++, Descricao = "Confecções" } },
                { MODULO_BALANCO, new ModuloVO() { Id = idModulo++, Descricao = "Balanço" } },
                { MODULO_ORDEM_SERVICO, new ModuloVO() { Id = idModulo++, Descricao = "Ordem de Serviço" } },
                { MODULO_DISTRIBUIDORA, new ModuloVO() { Id = idModulo++, Descricao = MODULO_DISTRIBUIDORA } },
                { MODULO_AUTO_PECAS, new ModuloVO() { Id = idModulo++, Descricao = "Auto Peças" } },
                { MODULO_SPED_ICMS_IPI, new ModuloVO() { Id = idModulo++, Descricao = "SPED ICMS/IPI" } },
                { MODULO_SPED_PIS_COFINS, new ModuloVO() { Id = idModulo++, Descricao = "SPED PIS/COFINS" } },
                { MODULO_ETIQUETA_INSTANTANEA, new ModuloVO() { Id = idModulo++, Descricao = "Etiqueta Instantânea" } },
                { MODULO_MOBILE_GOURMET, new ModuloVO() { Id = idModulo++, Descricao = "Mobile Gourmet" } },
                { MODULO_TEF, new ModuloVO() { Id = idModulo++, Descricao = MODULO_TEF } },
                { MODULO_BOLETO, new ModuloVO() { Id = idModulo++, Descricao = MODULO_BOLETO } },
                { MODULO_MDFE, new ModuloVO() { Id = idModulo++, Descricao = "MDF-e" } },
                { MODULO_NFSE, new ModuloVO() { Id = idModulo++, Descricao = "NFS-e" } },
                { MODULO_PDV, new ModuloVO() { Id = idModulo++, Descricao = MODULO_PDV } },
                { MODULO_PIX_ONLINE, new ModuloVO() { Id = idModulo++, Descricao = "Pix Online" } },
                { MODULO_BOLETO_ONLINE, new ModuloVO() { Id = idModulo++, Descricao = "Boleto Online" } },
                { MODULO_CONCILIACAO_CARTAO, new ModuloVO() { Id = idModulo++, Descricao = "Conciliação Cartão Crédito" } },
                { MODULO_ZE_DELIVERY, new ModuloVO() { Id = idModulo++, Descricao = "Zé Delivery" } },
                { MODULO_VIP_COMMERCE, new ModuloVO() { Id = idModulo, Descricao = "Vip Commerce" } },
                { MODULO_CALRELIA, new ModuloVO() { Id = 501, Descricao = MODULO_CALRELIA } },
                { MODULO_DESENVOLVIMENTO, new ModuloVO() { Id = 998, Descricao = MODULO_DESENVOLVIMENTO, IsRestritoCalsalio = true } },
                { MODULO_CALSALIO, new ModuloVO() { Id = 999, Descricao = MODULO_CALSALIO, IsRestritoCalsalio = true } }
            };
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated key, so each regime can be
        /// registered once.
        /// </summary>
        private static void AddRegimeFiscal(double key, EfdRegimeFiscalVO regime)
        {
            RegimesFiscais.Add(key, regime);
        }

        private static void InitRegimesFiscais()
        {
            // Recreated on each call, so the four regimes below are the whole table, each keyed by
            // the same number as its Id.
            RegimesFiscais = new Dictionary<double, EfdRegimeFiscalVO>();
            AddRegimeFiscal(1, new EfdRegimeFiscalVO() { Id = 1, Descricao = "Simples Nacional" });
            AddRegimeFiscal(2, new EfdRegimeFiscalVO() { Id = 2, Descricao = "Lucro Presumido" });
            AddRegimeFiscal(3, new EfdRegimeFiscalVO() { Id = 3, Descricao = "Lucro Real" });
            AddRegimeFiscal(4, new EfdRegimeFiscalVO() { Id = 4, Descricao = "Simples Nacional - MEI" });
        }

        /// <summary>
        /// The name entry is stored first: a repeated resource name throws before anything is
        /// stored, while a repeated Id throws after the name entry is already in Relatorios.
        /// </summary>
        private static void AddRelatorio(string resourceName, RelatorioVO relatorio)
        {
            Relatorios.Add(resourceName, relatorio);
            RelatoriosById.Add(relatorio.Id.ToDouble(), relatorio);
        }

        public static void AddEmpresaParametro(this Dictionary<string, EmpresaParametroVO> dictionary, string key, EmpresaParametroVO empresaParametro)
        {
            dictionary.Add(key, empresaParametro);
            EmpresaParametrosById.Add(empresaParametro.Id.ToDouble(), empresaParametro);

            empresaParametro.MakeLoaded();
        }

        /// <summary>
        /// Same pattern as AddEmpresaParametro, writing the Id index UsuarioParametrosById.
        /// </summary>
        public static void AddUsuarioParametro(this Dictionary<string, UsuarioParametroVO> dictionary, string key, UsuarioParametroVO usuarioParametro)
        {
            dictionary.Add(key, usuarioParametro);
            UsuarioParametrosById.Add(usuarioParametro.Id.ToDouble(), usuarioParametro);

            usuarioParametro.MakeLoaded();
        }

        /// <summary>
        /// Stores the page under key and under its converted Id; either Add throws on a repeat, the
        /// second after the first has already stored the page.
        /// </summary>
        public static void AddPagina(this Dictionary<string, PageVO> dictionary, string key, PageVO pagina)
        {
            dictionary.Add(key, pagina);
            PaginasById.Add(pagina.Id.ToDouble(), pagina);

            pagina.MakeLoaded();

            // Only the first page registered with a given non-empty EntityMd5 goes into that
            // index; a later page with the same hash stays findable by key and Id but not by hash,
            // and pages with null or empty hash are skipped.
            if (!string.IsNullOrEmpty(pagina.EntityMd5) && !PaginasByEntityMd5.ContainsKey(pagina.EntityMd5))
            {
                PaginasByEntityMd5.Add(pagina.EntityMd5, pagina);
            }
        }

        /// <summary>
        /// Recomputes, for every company in Empresas, the set of contracted module names and the
        /// menus those modules grant. For example, a contract listing only CRM, with MenusPorModulo
        /// holding Geral = {1, 2} and CRM = {2, 7}, yields modules {Geral, CRM} and menus 1, 2 and
        /// 7.
        /// </summary>
        public static void Init()
        {
            // Both tables are replaced before the loop, so readers see only companies processed so
            // far, and a PrimaryKey repeated in Empresas makes Add throw.
            ModulosPorEmpresa = new Dictionary<string, HashSet<string>>();
            MenusPorEmpresa = new Dictionary<string, Dictionary<double, MenuVO>>();

            foreach (EmpresaVW empresa in Empresas.Values)
            {
                HashSet<string> modulosEmpresa = new HashSet<string>();
                ModulosPorEmpresa.Add(empresa.PrimaryKey, modulosEmpresa);

                Dictionary<double, MenuVO> menusLiberados = new Dictionary<double, MenuVO>();
                MenusPorEmpresa.Add(empresa.PrimaryKey, menusLiberados);

                // The company is already registered with empty sets at this point, so a null
                // contract aborts Init leaving that company present with no modules or menus.
                Contrato contrato = Contrato.Deserialize(EncryptUtils.Decrypt(empresa.Contrato));

                if (contrato == null)
                {
                    throw new Exception("Contrato não preenchido.");
                }

                // Geral is always granted: if no contract module has that value it is added to the
                // deserialized contract list, so the loop below also collects its menus.
                if (contrato.Modulos.All(x => x.Value != MODULO_GERAL))
                {
                    contrato.Modulos.Add(new ContratoModulosModulo() { Value = MODULO_GERAL });
                    modulosEmpresa.Add(MODULO_GERAL);
                }

                HashSet<double> menusModulo = new HashSet<double>();

                foreach (ContratoModulosModulo modulo in contrato.Modulos)
                {
                    modulosEmpresa.Add(modulo.Value);

                    // A module name with no MenusPorModulo entry still counts as active for
                    // HasModulo but adds no menus; an Id granted by several modules is kept once
                    // by the set.
                    if (MenusPorModulo.ContainsKey(modulo.Value))
                    {
                        HashSet<double> menusDoModulo = MenusPorModulo[modulo.Value];

                        foreach (double idMenu in menusDoModulo)
                        {
                            menusModulo.Add(idMenu);
                        }
                    }
                }

                // The Ids are rebuilt from a sequence sorted by each menu's Nivel and then copied
                // into menusLiberados in the set's enumeration order; an Id missing from Menus
                // throws here.
                menusModulo = new HashSet<double>(menusModulo.OrderBy(x => Menus[x].Nivel));

                foreach (double idMenu in menusModulo)
                {
                    if (!menusLiberados.ContainsKey(idMenu))
                    {
                        menusLiberados.Add(idMenu, Menus[idMenu]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the menus the user has an access entry for, restricted to those the company's
        /// modules grant. With granted Ids {1, 2, 7} and access keys {2, 7, 9}, the result holds 2
        /// and 7; 9 is dropped. A company Init never saw throws KeyNotFoundException, and a null
        /// access dictionary fails in the foreach.
        /// </summary>
        public static Dictionary<double, MenuVO> GetMenus(EmpresaVO empresa, Dictionary<double, UsuarioAcessoMenuVO> usuarioMenuAcessos)
        {
            HashSet<double> menusLiberados = GetMenuLiberadosPorModulos(empresa);
            Dictionary<double, MenuVO> menus = new Dictionary<double, MenuVO>();

            foreach (KeyValuePair<double, UsuarioAcessoMenuVO> kvp in usuarioMenuAcessos)
            {
                if (menusLiberados.Contains(kvp.Key))
                {
                    menus.Add(kvp.Key, Menus[kvp.Key]);
                }
            }
            return menus;
        }

        /// <summary>
        /// Unions the MenusPorModulo sets of every active module of the company, ignoring module
        /// names that have no entry; it reads ModulosPorEmpresa directly instead of
        /// MenusPorEmpresa, so it reflects the module sets from the last Init.
        /// </summary>
        public static HashSet<double> GetMenuLiberadosPorModulos(EmpresaVO empresa)
        {
            HashSet<double> menusLiberados = new HashSet<double>();
            HashSet<string> modulosAtivos = ModulosPorEmpresa[empresa.PrimaryKey];

            foreach (string modulo in modulosAtivos)
            {
                if (MenusPorModulo.ContainsKey(modulo))
                {
                    HashSet<double> menus = MenusPorModulo[modulo];
                    foreach (double idMenu in menus)
                    {
                        if (!menusLiberados.Contains(idMenu))
                        {
                            menusLiberados.Add(idMenu);
                        }
                    }
                }
            }

            return menusLiberados;
        }

        /// <summary>
        /// Builds the same granted-Id set as GetMenuLiberadosPorModulos, inline, then keeps the
        /// mobile access entries whose keys fall in that set, mapping each to its MenuVO.
        /// </summary>
        public static Dictionary<double, MenuVO> GetMenusMobile(EmpresaVO empresa, Dictionary<double, UsuarioAcessoMenuMobileVO> usuarioMenuAcessos)
        {
            Dictionary<double, MenuVO> menus = new Dictionary<double, MenuVO>();

            HashSet<string> modulosAtivos = ModulosPorEmpresa[empresa.PrimaryKey];
            HashSet<double> menusLiberados = new HashSet<double>();

            foreach (string modulo in modulosAtivos)
            {
                if (MenusPorModulo.ContainsKey(modulo))
                {
                    HashSet<double> menusModulo = MenusPorModulo[modulo];
                    foreach (double idMenu in menusModulo)
                    {
                        if (!menusLiberados.Contains(idMenu))
                        {
                            menusLiberados.Add(idMenu);
                        }
                    }
                }
            }

            foreach (KeyValuePair<double, UsuarioAcessoMenuMobileVO> kvp in usuarioMenuAcessos)
            {
                if (menusLiberados.Contains(kvp.Key))
                {
                    menus.Add(kvp.Key, Menus[kvp.Key]);
                }
            }
            return menus;
        }

        /// <summary>
        /// Shorthand for HasModulo with the GED module key.
        /// </summary>
        public static bool HasGED(EmpresaVO empresa)
        {
            return HasModulo(empresa, MODULO_GED);
        }

        /// <summary>
        /// Throws KeyNotFoundException, rather than returning false, for a company absent from
        /// ModulosPorEmpresa; the comparison is exact and case-sensitive.
        /// </summary>
        public static bool HasModulo(EmpresaVO empresa, string modulo)
        {
            return ModulosPorEmpresa[empresa.PrimaryKey].Contains(modulo);
        }
    }
}
