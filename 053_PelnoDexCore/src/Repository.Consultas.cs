using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Agua;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Energia;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Gas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Telecomunicacao;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Transporte;
using PelnoDex.Domain.Entities.Sistema;

namespace PelnoDex.Core
{
    public static partial class Repository
    {
        /// <summary>
        /// Pages that search fields and list pages open besides the pages the modules grant, and the
        /// registers the site names by their path (Sistema/SisObjetos) or that open their own edit
        /// form, in areas no module's list holds (Balanca, Farmacia, the mobile devices); they are
        /// numbered after them.
        /// </summary>
        private static readonly string[] PAGINAS_CONSULTA =
        {
            "~/Operacoes/Financeiro/Tesouraria/FrmInclusaoTesouraria.aspx",
            "~/Cadastros/Atendimento/FrmCad_Vendedor.aspx",
            "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_CFOP.aspx",
            "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx",
            "~/Cadastros/Financeiro/FrmCad_FinanceiroPortador.aspx",
            "~/Consultas/Dev/FrmConsulta_PreSolicitacaoMudanca.aspx",
            "~/Consultas/Financeiro/Registradora/FrmConsulta_FinanceiroRegistradoraAbertura.aspx",
            "~/Operacoes/Impressoes/Atendimento/FrmVendaImpressoes.aspx",
            "~/Operacoes/Financeiro/ContasPagar/FrmPagamentoDinheiro.aspx",
            "~/Operacoes/Financeiro/ContasReceber/FrmRecebimentoDinheiro.aspx",
            "~/Operacoes/Impressoes/ContasReceber/FrmRecebimentoImpressoes.aspx",
            "~/Operacoes/Impressoes/Distribuidora/FrmDistribuicaoCargaImpressoes.aspx",
            "~/Cadastros/CentralCredito/FrmCad_ServicoCentralCredito.aspx",
            "~/Cadastros/Balanca/FrmCad_Departamento.aspx",
            "~/Cadastros/Balanca/FrmCad_Balanca.aspx",
            "~/Cadastros/Farmacia/FrmCad_FarmaciaLaboratorio.aspx",
            "~/Cadastros/Farmacia/FrmCad_FarmaciaPrincipioAtivo.aspx",
            "~/Cadastros/Farmacia/FrmCad_FarmaciaMedicamento.aspx",
            "~/Cadastros/Mobile/FrmCad_MobileDispositivo.aspx",
            "~/Cadastros/Atendimento/FrmCad_ImpressoraComanda.aspx",
            "~/Consultas/EFD/FrmConsulta_EFD_RegimeFiscal.aspx",
        };

        /// <summary>
        /// Search pages whose name is not their entity's.
        /// </summary>
        private static readonly Dictionary<string, Type> ENTIDADES_CONSULTA = new Dictionary<string, Type>
        {
            { "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_CFOP.aspx", typeof(EfdCfopVO) },
            { "~/Consultas/EFD/FrmConsulta_EFD_RegimeFiscal.aspx", typeof(EfdRegimeFiscalVO) },
            { "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx", typeof(EfdCstCofinsVO) },
            { "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx", typeof(EfdCstIcmsVO) },
            { "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_IPI.aspx", typeof(EfdCstIpiVO) },
            { "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ISSQN.aspx", typeof(EfdCstIssqnVO) },
            { "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx", typeof(EfdCstPisVO) },
            { "~/Cadastros/EFD/Tabelas/FrmCad_EFD_NCM.aspx", typeof(EfdNcmVO) },
            { "~/Cadastros/EFD/Tabelas/FrmCad_EFD_MensagemNFe.aspx", typeof(PelnoDex.Domain.Entities.Cadastro.EFD.MensagemNFeVO) },
            { "~/Cadastros/NotaFiscal/Agua/Tabelas/FrmCad_AguaCodigoConsumo.aspx", typeof(CodigoConsumoAguaVO) },
            { "~/Cadastros/NotaFiscal/Energia/Tabelas/FrmCad_EnergiaCodigoConsumo.aspx", typeof(CodigoConsumoEnergiaVO) },
            { "~/Cadastros/NotaFiscal/Energia/Tabelas/FrmCad_EnergiaGrupoTensao.aspx", typeof(GrupoTensaoEnergiaVO) },
            { "~/Cadastros/NotaFiscal/Energia/Tabelas/FrmCad_EnergiaTipoLigacao.aspx", typeof(TipoLigacaoEnergiaVO) },
            { "~/Cadastros/NotaFiscal/Gas/Tabelas/FrmCad_GasCodigoConsumo.aspx", typeof(CodigoConsumoGasVO) },
            { "~/Cadastros/NotaFiscal/Telecomunicacao/Tabelas/FrmCad_TelecomunicacaoTipoAssinante.aspx", typeof(TipoAssinanteTelecomunicacaoVO) },
            { "~/Cadastros/NotaFiscal/Transporte/Tabelas/FrmCad_TransporteTipoCte.aspx", typeof(TipoCteTransporteVO) },
            { "~/Cadastros/NotaFiscal/Transporte/Tabelas/FrmCad_TransporteTipoFrete.aspx", typeof(TipoFreteTransporteVO) },
            { "~/Cadastros/NotaFiscal/Transporte/Tabelas/FrmCad_TransporteTipoRedespacho.aspx", typeof(TipoRedespachoTransporteVO) },
        };

        /// <summary>
        /// Register pages that list their entity's table, not the view beside it: their edit form
        /// saves the entity the list names.
        /// </summary>
        private static readonly string[] PAGINAS_TABELA =
        {
            "~/Cadastros/Atendimento/FrmCad_Comanda.aspx",
            "~/Cadastros/CentralCredito/FrmCad_ServicoCentralCredito.aspx",
        };

        /// <summary>
        /// Register pages that add their own filter on the description (after the configuration's).
        /// </summary>
        private static readonly string[] PAGINAS_FILTRO_PROPRIO =
        {
            "~/Cadastros/Estoque/FrmCad_TipoSaidaDiversaEstoque.aspx",
            "~/Cadastros/Pessoa/FrmCad_PessoaEndereco.aspx",
        };

        /// <summary>
        /// A search field for an entity opens the entity's search page, found by the MD5 of the
        /// entity's full name: the register or search page named after it (FrmCad_ or FrmConsulta_
        /// and the entity's name without VO/VW, with or without the Financeiro area before it, a
        /// client or supplier search page with Consulta after it). The first page in path order
        /// keeps the entity.
        /// </summary>
        private static void IndexarConsultas()
        {
            double id = PaginasById.Keys.Max() + 1;
            foreach (string url in PAGINAS_CONSULTA.Where(x => !Paginas.ContainsKey(x)))
            {
                string titulo = Path.GetFileNameWithoutExtension(url);
                Paginas.AddPagina(url, new PageVO { Id = id++, Url = url, Descricao = titulo, TituloAba = titulo, TituloPage = titulo, SearchConfig = "", EntityMd5 = "", IsSpecific = PAGINAS_ESPECIFICAS.Contains(url) });
            }

            var entidades = typeof(PelnoDexEntity).Assembly.GetTypes()
                .Where(x => x.IsClass && (x.Name.EndsWith("VO") || x.Name.EndsWith("VW")))
                .ToLookup(x => x.Name.Substring(0, x.Name.Length - 2));

            foreach (PageVO pagina in Paginas.Values.OrderBy(x => x.Url))
            {
                string nome = Path.GetFileNameWithoutExtension(pagina.Url);
                if (nome.StartsWith("FrmCad_"))
                    nome = nome.Substring("FrmCad_".Length);
                else if (nome.StartsWith("FrmConsulta_"))
                    nome = nome.Substring("FrmConsulta_".Length);
                else
                    continue;
                if (nome.StartsWith("Frm"))
                    nome = nome.Substring("Frm".Length);
                if (nome.EndsWith("Consulta"))
                    nome = nome.Substring(0, nome.Length - "Consulta".Length);

                var tipos = entidades[nome].Concat(nome.StartsWith("Financeiro") ? entidades[nome.Substring("Financeiro".Length)] : Enumerable.Empty<Type>());
                if (ENTIDADES_CONSULTA.ContainsKey(pagina.Url))
                    tipos = tipos.Append(ENTIDADES_CONSULTA[pagina.Url]);
                if (nome == Path.GetFileNameWithoutExtension(pagina.Url).Substring("FrmCad_".Length) && !pagina.IsSpecific && tipos.Any())
                    pagina.SearchConfig = ConfiguracaoConsulta(pagina, tipos.OrderBy(x => x.Name.EndsWith("VW") && !PAGINAS_TABELA.Contains(pagina.Url) ? 0 : 1).First());
                foreach (Type tipo in tipos)
                {
                    string md5 = EncryptUtils.EncryptMd5(tipo.FullName);
                    if (!PaginasByEntityMd5.ContainsKey(md5))
                        PaginasByEntityMd5.Add(md5, pagina);
                }
            }
        }

        /// <summary>
        /// The search configuration of a register page named after its entity (its view, when it has
        /// one), encrypted as the grid reads it: the entity, the page's title, its edit form (FrmCad_XOperacao beside it, when the
        /// site has it) and the entity's key and description (its name, when it has no description) as columns, ordered by the key; the
        /// description is its filter (unless the page adds its own), which the "search all" box also fills.
        /// </summary>
        private static string ConfiguracaoConsulta(PageVO pagina, Type tipo)
        {
            string operacao = pagina.Url.Substring(0, pagina.Url.Length - ".aspx".Length) + "Operacao.aspx";
            string texto = tipo.GetProperty("Descricao") == null && tipo.GetProperty("Nome") != null ? "Nome" : "Descricao";
            var colunas = tipo.GetProperties()
                .Where(x => x.IsDefined(typeof(IncrementalKeyAttribute), true) || x.IsDefined(typeof(CompositeKeyPartAttribute), true) || x.Name == texto && x.IsDefined(typeof(ColumnAttribute), true))
                .Select(x => tipo.Name + "__" + x.Name).ToList();
            var filtros = new XElement("Filters", colunas.Where(x => x.EndsWith("__" + texto) && !PAGINAS_FILTRO_PROPRIO.Contains(pagina.Url)).Select(x => new XElement("Filter", new XElement("AccessPath", x), new XElement("Operation", "Like"))));
            var xml = new XElement("SearchConfig",
                new XElement("EntityFullName", tipo.FullName),
                new XElement("Title", pagina.TituloPage),
                File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, operacao.Substring(2))) ? new XElement("OperationUrl", operacao) : null,
                new XElement("AutoExpandColumnAccessPath", colunas.LastOrDefault()),
                new XElement("OrderConfig", new XElement("DefaultOrder", colunas.FirstOrDefault())),
                new XElement("FieldConfig", new XElement("Fields", colunas.Select(x => new XElement("Field", new XElement("AccessPath", x), new XElement("Width", 100))))),
                new XElement("FilterConfig", new XElement("FilterSetCollection", new XElement("FilterSet", filtros)), new XElement("FilterSetAll", filtros)));
            return xml.ToString().Encrypt();
        }
    }
}
