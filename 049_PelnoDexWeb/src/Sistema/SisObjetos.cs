/*
 * Defines, as compile-time string constants, the app-relative addresses of the web application's
 * pages and of the folders that hold them, so other code can refer to a page by a symbol instead
 * of repeating its literal path. Each value except FRM_CAD_EFD_TABELA_SPED_ICMS_5_2 starts with
 * "~/", which ASP.NET resolves against the application's virtual root. The first folder level
 * groups the pages under Cadastros, Consultas and Operacoes. A value ending in a slash names a
 * folder, and a value ending in ".aspx" names one page. The class holds no state and has no
 * methods, so nothing depends on the order of calls.
 */
namespace PelnoDex.Web.Sistema {
    /// <summary>
    /// Every member is a const field, which C# treats as static, so callers read members through
    /// the type name, as in SisObjetos.FRM_CAD_PRODUTO, and an instance would carry nothing. The
    /// compiler copies a public const's value into each assembly that references it, so a changed
    /// path reaches other assemblies only after they are rebuilt.
    /// </summary>
    public class SisObjetos {
        /// <summary>
        /// Private folder constants like this one can be named only inside this class, so code
        /// elsewhere has to use a public page or folder constant. The trailing slash lets a name be
        /// appended directly. For example, URL_CADASTRO + "Tabelas/" produces the same text as
        /// URL_CADASTRO_TABELAS.
        /// </summary>
        private const string URL_CADASTRO = "~/Cadastros/";
        /// <summary>
        /// Root of the Consultas tree. Some subfolders below it have their own constants, such as
        /// URL_CONSULTA_PESSOA, URL_CONSULTA_EFD and the public URL_CONSULTA_PRODUTO further down.
        /// </summary>
        private const string URL_CONSULTAS = "~/Consultas/";
        /// <summary>
        /// Root of the Operacoes tree. The next three constants are its Calsalio, Dev and
        /// Atendimento subfolders, and the NotaFiscal, Estoque and Financeiro subfolders appear as
        /// public constants near the end.
        /// </summary>
        private const string URL_OPERACOES = "~/Operacoes/";
        private const string URL_OPERACOES_CALSALIO = "~/Operacoes/Calsalio/";
        private const string URL_OPERACOES_DEV = "~/Operacoes/Dev/";
        private const string URL_OPERACOES_ATENDIMENTO = "~/Operacoes/Atendimento/";
        /// <summary>
        /// The shared table pages FRM_CAD_MUNICIPIO through FRM_CAD_PESSOA_FONE_OPERADORA_OPERACAO
        /// sit directly in this folder. Their values repeat the folder text literally instead of
        /// building on this constant, so moving the folder means editing each page constant as
        /// well.
        /// </summary>
        private const string URL_CADASTRO_TABELAS = "~/Cadastros/Tabelas/";
        private const string URL_CADASTRO_CHAT = "~/Cadastros/Chat/";
        /// <summary>
        /// Although it has the URL_ prefix, this value ends in .aspx and names a single page. In
        /// this class the prefix does not tell folders from pages; the trailing slash or the
        /// extension does.
        /// </summary>
        public const string URL_CONSULTA_PADRAO = "~/Consultas/FrmConsultaPadrao.aspx";
        /// <summary>
        /// Appending a file name gives a page constant exactly. For example, URL_CADASTRO_PESSOA +
        /// "FrmCad_PessoaFisica.aspx" equals FRM_CAD_PESSOA_FISICA.
        /// </summary>
        private const string URL_CADASTRO_PESSOA = "~/Cadastros/Pessoa/";
        /// <summary>
        /// Holds the estado civil and grau parentesco pages and their Operacao partners.
        /// </summary>
        private const string URL_CADASTRO_PESSOA_TABELAS = "~/Cadastros/Pessoa/Tabelas/";
        /// <summary>
        /// Its only page here is FRM_CAD_TRANSPORTADORA.
        /// </summary>
        private const string URL_CADASTRO_TRANSPORTADORA = "~/Cadastros/Transportadora/";
        /// <summary>
        /// Its only page here is FRM_CAD_CALSALIO_APLICATIVO_CATEGORIA.
        /// </summary>
        private const string URL_CADASTRO_CALSALIO = "~/Cadastros/Calsalio/";
        private const string URL_CADASTRO_EMPRESA = "~/Cadastros/Empresa/";
        /// <summary>
        /// Holds the usuario page pair, FRM_CAD_USUARIO and FRM_CAD_USUARIO_OPERACAO.
        /// </summary>
        private const string URL_CADASTRO_SEGURANCA = "~/Cadastros/Seguranca/";
        private const string URL_CADASTRO_SUPERVISAO = "~/Cadastros/Supervisao/";
        private const string URL_CADASTRO_CENTRALCREDITO = "~/Cadastros/CentralCredito/";
        /// <summary>
        /// Holds both balanca pages, FRM_CAD_BALANCA and FRM_CAD_BALANCA_DEPARTAMENTO.
        /// </summary>
        private const string URL_CADASTRO_BALANCA = "~/Cadastros/Balanca/";
        private const string URL_CADASTRO_PRODUTO = "~/Cadastros/Produto/";
        private const string URL_CADASTRO_PRODUTO_TABELAS = "~/Cadastros/Produto/Tabelas/";
        /// <summary>
        /// Its only page here is FRM_CAD_PRODUTO_EMBALAGEM_CONSULTA.
        /// </summary>
        private const string URL_CADASTRO_PRODUTO_CONSULTAS = "~/Cadastros/Produto/Consultas/";
        private const string URL_CADASTRO_FORNECEDOR = "~/Cadastros/Fornecedor/";
        private const string URL_CADASTRO_FORNECEDOR_TABELAS = "~/Cadastros/Fornecedor/Tabelas/";
        private const string URL_CADASTRO_CLIENTE = "~/Cadastros/Cliente/";
        private const string URL_CADASTRO_CLIENTE_TABELAS = "~/Cadastros/Cliente/Tabelas/";
        /// <summary>
        /// Holds FRM_CAD_CLIENTE_CONSULTA and FRM_CAD_CLIENTE_CONSULTA_VO, which are two separate
        /// pages side by side.
        /// </summary>
        private const string URL_CADASTRO_CLIENTE_CONSULTAS = "~/Cadastros/Cliente/Consultas/";
        private const string URL_CADASTRO_ATENDIMENTO = "~/Cadastros/Atendimento/";
        /// <summary>
        /// The EFD area is split three ways: pages under this folder, table pages under
        /// URL_CADASTRO_EFD_TABELAS, and lookup pages under URL_CONSULTA_EFD.
        /// </summary>
        private const string URL_CADASTRO_EFD = "~/Cadastros/EFD/";
        /// <summary>
        /// Holds the FRM_CONSULTA_EFD_ pages, including the regime fiscal, CEST and numbered SPED
        /// table lookups.
        /// </summary>
        private const string URL_CONSULTA_EFD = "~/Consultas/EFD/";
        private const string URL_CADASTRO_EFD_TABELAS = "~/Cadastros/EFD/Tabelas/";
        private const string URL_CADASTRO_CRM = "~/Cadastros/CRM/";
        private const string URL_CADASTRO_FINANCEIRO = "~/Cadastros/Financeiro/";
        private const string URL_CADASTRO_FINANCEIRO_CREDENCIADO = "~/Cadastros/Financeiro/Credenciado/";
        private const string URL_CADASTRO_FARMACIA = "~/Cadastros/Farmacia/";
        private const string URL_CADASTRO_POSTOCOMBUSTIVEL = "~/Cadastros/PostoCombustivel/";
        /// <summary>
        /// FRM_CAD_SISTEMA_PAGE sits in this folder, while the relatorio and etiqueta pages sit in
        /// subfolders of it that have no folder constant here.
        /// </summary>
        private const string URL_CADASTRO_SISTEMA = "~/Cadastros/Sistema/";
        private const string URL_CADASTRO_PROJETO = "~/Cadastros/Projeto/";
        private const string URL_CADASTRO_DESENVOLVEDOR = "~/Cadastros/Desenvolvedor/";
        /// <summary>
        /// Holds the two solicitacao mudanca lookups. FRM_CONSULTA_BUILD is not in this folder; its
        /// value points under Operacoes/Dev.
        /// </summary>
        private const string URL_CONSULTA_DEVELOPER = "~/Consultas/Dev/";
        private const string URL_CONSULTA_ATENDIMENTO = "~/Consultas/Atendimento/";
        private const string URL_CONSULTA_CRM = "~/Consultas/CRM/";
        private const string URL_CONSULTA_PESSOA = "~/Consultas/Pessoa/";
        /// <summary>
        /// Public full page path inside URL_CONSULTA_PESSOA's folder. Outside code can reach this
        /// page but not that private folder constant.
        /// </summary>
        public const string URL_CONSULTA_PESSOA_EMAIL = "~/Consultas/Pessoa/FrmConsulta_PessoaEmail.aspx";
        /// <summary>
        /// Holds the three FRM_CAD_ESTOQUE_ pages for saida diversa, entrada diversa and ficha
        /// tecnica.
        /// </summary>
        private const string URL_CADASTRO_ESTOQUE = "~/Cadastros/Estoque/";
        /// <summary>
        /// Public page inside the private URL_OPERACOES_ATENDIMENTO folder.
        /// FRM_CONSULTA_ATENDIMENTO_VENDA is a different page in the Consultas tree.
        /// </summary>
        public const string URL_OPERACOES_ATENDIMENTO_VENDA = "~/Operacoes/Atendimento/FrmVenda.aspx";
        public const string FRM_CAD_CALSALIO_APLICATIVO_CATEGORIA = "~/Cadastros/Calsalio/FrmCad_AplicativoDownloadCategoria.aspx";
        /// <summary>
        /// Many pages come in pairs: a FrmCad_ page and a file with the same name plus an
        /// "Operacao" suffix in the same folder. The constant for the second page adds _OPERACAO,
        /// as on the next line. Keep both values in step if a pair moves.
        /// </summary>
        public const string FRM_CAD_PESSOA_FISICA = "~/Cadastros/Pessoa/FrmCad_PessoaFisica.aspx";
        public const string FRM_CAD_PESSOA_FISICA_OPERACAO = "~/Cadastros/Pessoa/FrmCad_PessoaFisicaOperacao.aspx";
        public const string FRM_CAD_PESSOA_FISICA_ESTADO_CIVIL = "~/Cadastros/Pessoa/Tabelas/FrmCad_PessoaFisicaEstadoCivil.aspx";
        public const string FRM_CAD_PESSOA_FISICA_ESTADO_CIVIL_OPERACAO = "~/Cadastros/Pessoa/Tabelas/FrmCad_PessoaFisicaEstadoCivilOperacao.aspx";
        public const string FRM_CAD_PESSOA_FISICA_GRAU_PARENTESCO = "~/Cadastros/Pessoa/Tabelas/FrmCad_PessoaFisicaGrauParentesco.aspx";
        /// <summary>
        /// Unlike estado civil and grau parentesco, the trabalho funcao and profissao pages sit
        /// directly in Cadastros/Pessoa/, not in its Tabelas subfolder.
        /// </summary>
        public const string FRM_CAD_PESSOA_FISICA_TRABALHO_FUNCAO = "~/Cadastros/Pessoa/FrmCad_PessoaFisicaTrabalhoFuncao.aspx";
        public const string FRM_CAD_PESSOA_FISICA_TRABALHO_PROFISSAO = "~/Cadastros/Pessoa/FrmCad_PessoaFisicaTrabalhoProfissao.aspx";
        public const string FRM_CAD_PESSOA_FISICA_TRABALHO_PROFISSAO_OPERACAO = "~/Cadastros/Pessoa/FrmCad_PessoaFisicaTrabalhoProfissaoOperacao.aspx";
        public const string FRM_CAD_PESSOA_ENDERECO = "~/Cadastros/Pessoa/FrmCad_PessoaEndereco.aspx";
        public const string FRM_CAD_PESSOA_FONE = "~/Cadastros/Pessoa/FrmCad_PessoaFone.aspx";
        /// <summary>
        /// The constant includes PESSOA, but the file name is FrmCad_AgendaContato.aspx without a
        /// Pessoa prefix. Go by the value when searching for the page.
        /// </summary>
        public const string FRM_CAD_PESSOA_AGENDA_CONTATO = "~/Cadastros/Pessoa/FrmCad_AgendaContato.aspx";
        public const string FRM_CAD_PESSOA_FISICA_GRAU_PARENTESCO_OPERACAO = "~/Cadastros/Pessoa/Tabelas/FrmCad_PessoaFisicaGrauParentescoOperacao.aspx";
        public const string FRM_CAD_PESSOA_JURIDICA = "~/Cadastros/Pessoa/FrmCad_PessoaJuridica.aspx";
        /// <summary>
        /// FrmCad_Pessoa.aspx is its own page, separate from the fisica and juridica pages next to
        /// it.
        /// </summary>
        public const string FRM_CAD_PESSOA = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
        public const string FRM_CAD_TRANSPORTADORA = "~/Cadastros/Transportadora/FrmCad_Transportadora.aspx";
        public const string FRM_CAD_EMPRESA = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
        public const string FRM_CAD_USUARIO = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
        public const string FRM_CAD_USUARIO_OPERACAO = "~/Cadastros/Seguranca/FrmCad_UsuarioOperacao.aspx";
        public const string FRM_CAD_CHAT_GRUPO = "~/Cadastros/Chat/FrmCad_ChatGrupo.aspx";
        public const string FRM_CAD_SUPERVISOR_OPERACIONAL = "~/Cadastros/Supervisao/FrmCad_SupervisorOperacional.aspx";
        /// <summary>
        /// Municipio, UF, pais, orgao emissor and bairro sit in the shared Cadastros/Tabelas
        /// folder, not in a Pessoa folder.
        /// </summary>
        public const string FRM_CAD_MUNICIPIO = "~/Cadastros/Tabelas/FrmCad_Municipio.aspx";
        public const string FRM_CAD_UF = "~/Cadastros/Tabelas/FrmCad_UF.aspx";
        public const string FRM_CAD_MUNICIPIO_OPERACAO = "~/Cadastros/Tabelas/FrmCad_MunicipioOperacao.aspx";
        public const string FRM_CAD_PAIS = "~/Cadastros/Tabelas/FrmCad_Pais.aspx";
        public const string FRM_CAD_ORGAO_EMISSOR = "~/Cadastros/Tabelas/FrmCad_OrgaoEmissor.aspx";
        public const string FRM_CAD_PAIS_OPERACAO = "~/Cadastros/Tabelas/FrmCad_PaisOperacao.aspx";
        public const string FRM_CAD_BAIRRO = "~/Cadastros/Tabelas/FrmCad_Bairro.aspx";
        public const string FRM_CAD_BAIRRO_OPERACAO = "~/Cadastros/Tabelas/FrmCad_BairroOperacao.aspx";
        /// <summary>
        /// The endereco and fone type pages sit in Cadastros/Tabelas, not in
        /// Cadastros/Pessoa/Tabelas where the estado civil pages are, even though their constants
        /// begin with FRM_CAD_PESSOA.
        /// </summary>
        public const string FRM_CAD_PESSOA_ENDERECO_TIPO = "~/Cadastros/Tabelas/FrmCad_PessoaEnderecoTipo.aspx";
        public const string FRM_CAD_PESSOA_ENDERECO_TIPO_OPERACAO = "~/Cadastros/Tabelas/FrmCad_PessoaEnderecoTipoOperacao.aspx";
        public const string FRM_CAD_PESSOA_FONE_TIPO = "~/Cadastros/Tabelas/FrmCad_PessoaFoneTipo.aspx";
        public const string FRM_CAD_PESSOA_FONE_TIPO_OPERACAO = "~/Cadastros/Tabelas/FrmCad_PessoaFoneTipoOperacao.aspx";
        public const string FRM_CAD_PESSOA_FONE_OPERADORA = "~/Cadastros/Tabelas/FrmCad_PessoaFoneOperadora.aspx";
        public const string FRM_CAD_PESSOA_FONE_OPERADORA_OPERACAO = "~/Cadastros/Tabelas/FrmCad_PessoaFoneOperadoraOperacao.aspx";
        public const string FRM_CAD_SISTEMA_PAGE = "~/Cadastros/Sistema/FrmCad_Page.aspx";
        /// <summary>
        /// This page sits one level below URL_CADASTRO_SISTEMA in a Relatorio subfolder, so
        /// appending only the file name to that folder constant would give the wrong path.
        /// </summary>
        public const string FRM_CAD_RELATORIO = "~/Cadastros/Sistema/Relatorio/FrmCad_Relatorio.aspx";
        /// <summary>
        /// This value points into a CartaoFidelidade subfolder of Cadastros/CRM, which has no
        /// folder constant of its own. The next line is a page directly in Cadastros/CRM/.
        /// </summary>
        public const string FRM_CADASTRO_CRM_CARTAO_FIDELIDADE = "~/Cadastros/CRM/CartaoFidelidade/FrmCad_CartaoFidelidade.aspx";
        public const string FRM_CADASTRO_CRM_ATENDIMENTO_SITUACAO = "~/Cadastros/CRM/FrmCad_AtendimentoSituacao.aspx";
        /// <summary>
        /// Unlike the CRM root constant above, this folder constant is public. The page on the next
        /// line is inside it.
        /// </summary>
        public const string URL_CADASTRO_CRM_DESISTENCIA = "~/Cadastros/CRM/Desistencia/";
        public const string URL_CADASTRO_CRM_DESISTENCIA_ATENDIMENTO_DESISTENCIA_MOTIVO = "~/Cadastros/CRM/Desistencia/FrmCad_AtendimentoDesistenciaMotivo.aspx";
        /// <summary>
        /// Has the URL_ prefix but ends in .aspx, so it names a page directly in Cadastros/CRM/.
        /// </summary>
        public const string URL_CADASTRO_CRM_CANAL_VENDA = "~/Cadastros/CRM/FrmCad_CanalVenda.aspx";
        public const string FRM_CAD_PRODUTO = "~/Cadastros/Produto/FrmCad_Produto.aspx";
        /// <summary>
        /// FrmCad_ProdutoVW.aspx is a separate page from FrmCad_Produto.aspx on the line above. The
        /// two constants differ only by the VW suffix.
        /// </summary>
        public const string FRM_CAD_PRODUTOVW = "~/Cadastros/Produto/FrmCad_ProdutoVW.aspx";
        public const string FRM_CAD_PRODUTO_TABELA_PRECO = "~/Cadastros/Produto/FrmCad_TabelaPreco.aspx";
        public const string FRM_CAD_PRODUTO_MARCA = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoMarca.aspx";
        public const string FRM_CAD_PRODUTO_GRUPO = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoGrupo.aspx";
        public const string FRM_CAD_PRODUTO_SUB_GRUPO = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoSubGrupo.aspx";
        public const string FRM_CAD_PRODUTO_SECAO = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoSecao.aspx";
        public const string FRM_CAD_PRODUTO_FAMILIA = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoFamilia.aspx";
        public const string FRM_CAD_PRODUTO_LINHA = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoLinha.aspx";
        public const string FRM_CAD_PRODUTO_UNIDADE = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoUnidade.aspx";
        public const string FRM_CAD_PRODUTO_OBSERVACAO = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoObservacao.aspx";
        /// <summary>
        /// The file name is the same as FRM_CONSULTA_PRODUTO_EMBALAGEM's, but this one is under
        /// Cadastros/Produto/Consultas, so the two constants address different pages.
        /// </summary>
        public const string FRM_CAD_PRODUTO_EMBALAGEM_CONSULTA = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
        public const string FRM_CAD_PRODUTO_OPERACAO = "~/Cadastros/Produto/FrmCad_ProdutoOperacao.aspx";
        /// <summary>
        /// Despite TABELA_PADRAO in its name, this value points to FrmCad_ProdutoEmbalagem.aspx
        /// directly in Cadastros/Produto/, not in its Tabelas subfolder.
        /// </summary>
        public const string FRM_CAD_PRODUTO_EMBALAGEM_TABELA_PADRAO = "~/Cadastros/Produto/FrmCad_ProdutoEmbalagem.aspx";
        public const string FRM_CAD_PRODUTO_EMBALAGEM_FORNECEDOR = "~/Cadastros/Produto/FrmCad_ProdutoEmbalagemFornecedor.aspx";
        public const string FRM_CAD_PRODUTO_GRUPO_OPERACAO = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoGrupoOperacao.aspx";
        public const string FRM_CAD_PRODUTO_SUB_GRUPO_OPERACAO = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoSubGrupoOperacao.aspx";
        public const string FRM_CAD_PRODUTO_MARCA_OPERACAO = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoMarcaOperacao.aspx";
        public const string FRM_CAD_PRODUTO_LINHA_OPERACAO = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoLinhaOperacao.aspx";
        public const string FRM_CAD_PRODUTO_SECAO_OPERACAO = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoSecaoOperacao.aspx";
        public const string FRM_CAD_PRODUTO_FAMILIA_OPERACAO = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoFamiliaOperacao.aspx";
        public const string FRM_CAD_PRODUTO_UNIDADE_OPERACAO = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoUnidadeOperacao.aspx";
        /// <summary>
        /// The almoxarifado pair sits in Produto/Tabelas with the other product table pages.
        /// </summary>
        public const string FRM_CAD_PRODUTO_ALMOXARIFADO = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoAlmoxarifado.aspx";
        public const string FRM_CAD_PRODUTO_ALMOXARIFADO_OPERACAO = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoAlmoxarifadoOperacao.aspx";
        /// <summary>
        /// This page sits in an Etiqueta subfolder of Cadastros/Sistema. FRM_ETIQUETA_INSTANTANEA,
        /// near the end, is a separate page under Operacoes/Estoque.
        /// </summary>
        public const string FRM_CAD_ETIQUETA = "~/Cadastros/Sistema/Etiqueta/FrmCad_Etiqueta.aspx";
        /// <summary>
        /// The departamento page sits in the Balanca folder, and its file name has no Balanca
        /// prefix.
        /// </summary>
        public const string FRM_CAD_BALANCA_DEPARTAMENTO = "~/Cadastros/Balanca/FrmCad_Departamento.aspx";
        public const string FRM_CAD_BALANCA = "~/Cadastros/Balanca/FrmCad_Balanca.aspx";
        /// <summary>
        /// The cliente table pages (regiao, rota, conceito, segmento and tipo) live under
        /// Cliente/Tabelas. The matching Operacao pages, further down, are in the same folder.
        /// </summary>
        public const string FRM_CAD_CLIENTE_REGIAO = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRegiao.aspx";
        public const string FRM_CAD_CLIENTE_ROTA = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRota.aspx";
        /// <summary>
        /// The rota sequencia page and the rota sequencia ordem page on the next line are in the
        /// same Tabelas folder as the rota page.
        /// </summary>
        public const string FRM_CAD_CLIENTE_ROTA_SEQUENCIA = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRotaSequencia.aspx";
        public const string FRM_CAD_CLIENTE_ROTA_SEQUENCIA_ORDEM = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRotaSequenciaOrdem.aspx";
        public const string FRM_CAD_CLIENTE_CONCEITO = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteConceito.aspx";
        public const string FRM_CAD_CLIENTE_SEGMENTO = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteSegmento.aspx";
        public const string FRM_CAD_CLIENTE_TIPO = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteTipo.aspx";
        /// <summary>
        /// The cliente pessoa fisica and juridica pages sit directly in Cadastros/Cliente/, not in
        /// its Tabelas subfolder.
        /// </summary>
        public const string FRM_CAD_CLIENTE_PESSOA_FISICA = "~/Cadastros/Cliente/FrmCad_ClientePessoaFisica.aspx";
        public const string FRM_CAD_CLIENTE_PESSOA_JURIDICA = "~/Cadastros/Cliente/FrmCad_ClientePessoaJuridica.aspx";
        public const string FRM_CAD_CLIENTE_PESSOA_FISICA_OPERACAO = "~/Cadastros/Cliente/FrmCad_ClientePessoaFisicaOperacao.aspx";
        public const string FRM_CAD_CLIENTE_PESSOA_JURIDICA_OPERACAO = "~/Cadastros/Cliente/FrmCad_ClientePessoaJuridicaOperacao.aspx";
        public const string FRM_CAD_CLIENTE_REGIAO_OPERACAO = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRegiaoOperacao.aspx";
        public const string FRM_CAD_CLIENTE_ROTA_OPERACAO = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRotaOperacao.aspx";
        public const string FRM_CAD_CLIENTE_CONCEITO_OPERACAO = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteConceitoOperacao.aspx";
        public const string FRM_CAD_CLIENTE_SEGMENTO_OPERACAO = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteSegmentoOperacao.aspx";
        public const string FRM_CAD_CLIENTE_TIPO_OPERACAO = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteTipoOperacao.aspx";
        public const string FRM_CAD_CLIENTE_CONSULTA = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
        public const string FRM_CAD_CLIENTE_CONSULTA_VO = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsultaVO.aspx";
        /// <summary>
        /// Despite the FRM_CAD prefix, this page sits under Consultas/Fornecedor, the folder named
        /// by URL_CONSULTA_FORNECEDOR further down, not under URL_CADASTRO_FORNECEDOR.
        /// </summary>
        public const string FRM_CAD_FORNECEDOR_CONSULTA = "~/Consultas/Fornecedor/FrmCad_FornecedorConsulta.aspx";
        public const string FRM_CAD_FORNECEDOR_PESSOA_FISICA = "~/Cadastros/Fornecedor/FrmCad_FornecedorPessoaFisica.aspx";
        public const string FRM_CAD_FORNECEDOR_PESSOA_FISICA_OPERACAO = "~/Cadastros/Fornecedor/FrmCad_FornecedorPessoaFisicaOperacao.aspx";
        public const string FRM_CAD_FORNECEDOR_PESSOA_JURIDICA_OPERACAO = "~/Cadastros/Fornecedor/FrmCad_FornecedorPessoaJuridicaOperacao.aspx";
        /// <summary>
        /// The fornecedor tipo and segmento pages and their Operacao partners sit in
        /// Fornecedor/Tabelas.
        /// </summary>
        public const string FRM_CAD_FORNECEDOR_TIPO = "~/Cadastros/Fornecedor/Tabelas/FrmCad_FornecedorTipo.aspx";
        public const string FRM_CAD_FORNECEDOR_SEGMENTO = "~/Cadastros/Fornecedor/Tabelas/FrmCad_FornecedorSegmento.aspx";
        public const string FRM_CAD_FORNECEDOR_TIPO_OPERACAO = "~/Cadastros/Fornecedor/Tabelas/FrmCad_FornecedorTipoOperacao.aspx";
        public const string FRM_CAD_FORNECEDOR_SEGMENTO_OPERACAO = "~/Cadastros/Fornecedor/Tabelas/FrmCad_FornecedorSegmentoOperacao.aspx";
        /// <summary>
        /// The vendedor pair and the produto adicional pages live in Cadastros/Atendimento. Other
        /// pages in that folder, such as comanda and entregador, appear further down.
        /// </summary>
        public const string FRM_CAD_ATENDIMENTO_VENDEDOR = "~/Cadastros/Atendimento/FrmCad_Vendedor.aspx";
        public const string FRM_CAD_ATENDIMENTO_VENDEDOR_OPERACAO = "~/Cadastros/Atendimento/FrmCad_VendedorOperacao.aspx";
        public const string FRM_CAD_ATENDIMENTO_PRODUTO_ADICIONAL = "~/Cadastros/Atendimento/FrmCad_ProdutoAdicional.aspx";
        public const string FRM_CAD_ATENDIMENTO_PRODUTO_CATEGORIA_ADICIONAL = "~/Cadastros/Atendimento/FrmCad_ProdutoAdicionalCategoria.aspx";
        public const string FRM_CAD_EFD_REGRA_TRIBUTARIA = "~/Cadastros/EFD/FrmCad_RegraTributaria.aspx";
        public const string FRM_CAD_EFD_CONTA_CONTABIL = "~/Cadastros/EFD/FrmCad_ContaContabil.aspx";
        /// <summary>
        /// Although these files are already inside the EFD/Tabelas folder, their names keep an EFD_
        /// prefix. The constants repeat it, as in FRM_CAD_EFD_NCM.
        /// </summary>
        public const string FRM_CAD_EFD_NCM = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_NCM.aspx";
        public const string FRM_CAD_EFD_NCM_OPERACAO = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_NCMOperacao.aspx";
        /// <summary>
        /// Each CST page has its own constant and file name. The constant's suffix is the same as
        /// the suffix of its file.
        /// </summary>
        public const string FRM_CAD_EFD_CST_ICMS = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx";
        public const string FRM_CAD_EFD_CST_IPI = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_IPI.aspx";
        public const string FRM_CAD_EFD_CST_PIS = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
        public const string FRM_CAD_EFD_CST_ISSQN = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ISSQN.aspx";
        public const string FRM_CAD_EFD_CST_COFINS = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
        public const string FRM_CAD_EFD_CFOP = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
        public const string FRM_CAD_EFD_VERSAO_LAYOUT_ICMSIPI_OPERACAO = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_VersaoLayoutICMSIPIOperacao.aspx";
        public const string FRM_CAD_EFD_VERSAO_LAYOUT_CONSTRIBUICOES_OPERACAO = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_VersaoLayoutContribuicoesOperacao.aspx";
        public const string FRM_CAD_EFD_MENSAGEM = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_MensagemNFe.aspx";
        /// <summary>
        /// All financeiro pages here sit flat in Cadastros/Financeiro/, including the centro custo
        /// group and subgroup pages. URL_CADASTRO_FINANCEIRO_CREDENCIADO names a subfolder of it.
        /// </summary>
        public const string FRM_CAD_FINANCEIRO_CENTROCUSTO = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
        public const string FRM_CAD_FINANCEIRO_CENTROCUSTOGRUPO = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCustoGrupo.aspx";
        public const string FRM_CAD_FINANCEIRO_CENTROCUSTOGRUPO_OPERACAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCustoGrupoOperacao.aspx";
        public const string FRM_CAD_FINANCEIRO_CENTROCUSTOSUBGRUPO = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCustoSubGrupo.aspx";
        public const string FRM_CAD_FINANCEIRO_CENTROCUSTOSUBGRUPO_OPERACAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCustoSubGrupoOperacao.aspx";
        public const string FRM_CAD_FINANCEIRO_CENTROCUSTO_OPERACAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCustoOperacao.aspx";
        public const string FRM_CAD_FINANCEIRO_BANCO = "~/Cadastros/Financeiro/FrmCad_FinanceiroBanco.aspx";
        public const string FRM_CAD_FINANCEIRO_BANCO_OPERACAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroBancoOperacao.aspx";
        /// <summary>
        /// Its file name and constant follow the same pattern as the other financeiro pages, and it
        /// has no Operacao partner in this class.
        /// </summary>
        public const string FRM_CAD_FINANCEIRO_CHEQUE_TIPO_SITUACAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroChequeTipoSituacao.aspx";
        public const string FRM_CAD_FINANCEIRO_CEDENTE = "~/Cadastros/Financeiro/FrmCad_FinanceiroCedente.aspx";
        public const string FRM_CAD_FINANCEIRO_CARTEIRA_COBRANCA_OPERACAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroCarteiraCobrancaOperacao.aspx";
        public const string FRM_CAD_FINANCEIRO_PORTADOR = "~/Cadastros/Financeiro/FrmCad_FinanceiroPortador.aspx";
        public const string FRM_CAD_FINANCEIRO_PORTADOR_OPERACAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroPortadorOperacao.aspx";
        public const string FRM_CAD_FINANCEIRO_TIPODOCUMENTO_OPERACAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroTipoDocumentoOperacao.aspx";
        public const string FRM_CAD_FINANCEIRO_CONTA_BANCARIA = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
        public const string FRM_CAD_FINANCEIRO_CONTA_BANCARIA_OPERACAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancariaOperacao.aspx";
        /// <summary>
        /// The name says CONTA_CAIXA, but the value is FrmCad_FinanceiroTesourariaOperacao.aspx.
        /// Its FrmCad_ partner by file name is FRM_CAD_FINANCEIRO_TESOURARIA, three lines below.
        /// </summary>
        public const string FRM_CAD_FINANCEIRO_CONTA_CAIXA_OPERACAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesourariaOperacao.aspx";
        public const string FRM_CAD_FINANCEIRO_REGISTRADORA = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx";
        public const string FRM_CAD_FINANCEIRO_REGISTRADORA_OPERACAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradoraOperacao.aspx";
        public const string FRM_CAD_FINANCEIRO_TESOURARIA = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
        /// <summary>
        /// Rede cartao, bandeira cartao and taxa cartao each come as a FrmCad_ page plus an
        /// Operacao page in the same folder.
        /// </summary>
        public const string FRM_CAD_FINANCEIRO_REDE_CARTAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroRedeCartao.aspx";
        public const string FRM_CAD_FINANCEIRO_REDE_CARTAO_OPERACAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroRedeCartaoOperacao.aspx";
        public const string FRM_CAD_FINANCEIRO_BANDEIRA_CARTAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroBandeiraCartao.aspx";
        public const string FRM_CAD_FINANCEIRO_BANDEIRA_CARTAO_OPERACAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroBandeiraCartaoOperacao.aspx";
        public const string FRM_CAD_FINANCEIRO_TAXA_CARTAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroTaxaCartao.aspx";
        public const string FRM_CAD_FINANCEIRO_TAXA_CARTAO_OPERACAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroTaxaCartaoOperacao.aspx";
        /// <summary>
        /// The meio pagamento page has no Operacao constant here. The forma pagamento page on the
        /// next line does.
        /// </summary>
        public const string FRM_CAD_FINANCEIRO_MEIO_PAGAMENTO = "~/Cadastros/Financeiro/FrmCad_FinanceiroMeioPagamento.aspx";
        public const string FRM_CAD_FINANCEIRO_FORMA_PAGAMENTO = "~/Cadastros/Financeiro/FrmCad_FinanceiroFormaPagamento.aspx";
        public const string FRM_CAD_FINANCEIRO_FORMA_PAGAMENTO_OPERACAO = "~/Cadastros/Financeiro/FrmCad_FinanceiroFormaPagamentoOperacao.aspx";
        /// <summary>
        /// This consulta page lives under Cadastros/CentralCredito, not under the Consultas tree.
        /// </summary>
        public const string FRM_CAD_CENTRALCREDITO_CREDENCIADO_CONSULTA = "~/Cadastros/CentralCredito/FrmCad_CredenciadoConsulta.aspx";
        /// <summary>
        /// The credenciado pessoa fisica and juridica pages each pair with an Operacao page in the
        /// same folder.
        /// </summary>
        public const string FRM_CAD_CENTRALCREDITO_CREDENCIADO_PESSOA_FISICA = "~/Cadastros/CentralCredito/FrmCad_CredenciadoPessoaFisica.aspx";
        public const string FRM_CAD_CENTRALCREDITO_CREDENCIADO_PESSOA_FISICA_OPERACAO = "~/Cadastros/CentralCredito/FrmCad_CredenciadoPessoaFisicaOperacao.aspx";
        public const string FRM_CAD_CENTRALCREDITO_CREDENCIADO_PESSOA_JURIDICA = "~/Cadastros/CentralCredito/FrmCad_CredenciadoPessoaJuridica.aspx";
        public const string FRM_CAD_CENTRALCREDITO_CREDENCIADO_PESSOA_JURIDICA_OPERACAO = "~/Cadastros/CentralCredito/FrmCad_CredenciadoPessoaJuridicaOperacao.aspx";
        /// <summary>
        /// The medico and servico pages are single pages in the CentralCredito folder with no
        /// Operacao constant.
        /// </summary>
        public const string FRM_CAD_CENTRALCREDITO_MEDICO_PESSOA_FISICA = "~/Cadastros/CentralCredito/FrmCad_MedicoPessoaFisica.aspx";
        public const string FRM_CAD_CENTRALCREDITO_SERVICO = "~/Cadastros/CentralCredito/FrmCad_ServicoCentralCredito.aspx";
        /// <summary>
        /// The farmacia pages (laboratorio, principio ativo and medicamento) sit flat in
        /// Cadastros/Farmacia/.
        /// </summary>
        public const string FRM_CAD_FARMACIA_LABORATORIO = "~/Cadastros/Farmacia/FrmCad_FarmaciaLaboratorio.aspx";
        public const string FRM_CAD_FARMACIA_LABORATORIO_OPERACAO = "~/Cadastros/Farmacia/FrmCad_FarmaciaLaboratorioOperacao.aspx";
        public const string FRM_CAD_FARMACIA_PRINCIPIO_ATIVO = "~/Cadastros/Farmacia/FrmCad_FarmaciaPrincipioAtivo.aspx";
        public const string FRM_CAD_FARMACIA_PRINCIPIO_ATIVO_OPERACAO = "~/Cadastros/Farmacia/FrmCad_FarmaciaPrincipioAtivoOperacao.aspx";
        public const string FRM_CAD_FARMACIA_MEDICAMENTO_OPERACAO = "~/Cadastros/Farmacia/FrmCad_FarmaciaMedicamentoOperacao.aspx";
        /// <summary>
        /// The file names carry the full PostoCombustivel prefix, so the BICO constant points to
        /// FrmCad_PostoCombustivelBombaBico.aspx.
        /// </summary>
        public const string FRM_CAD_POSTO_COMBUSTIVEL_BICO = "~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelBombaBico.aspx";
        public const string FRM_CAD_POSTO_COMBUSTIVEL_BICO_OPERACAO = "~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelBombaBicoOperacao.aspx";
        public const string FRM_CAD_POSTO_COMBUSTIVEL_BOMBA = "~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelBomba.aspx";
        public const string FRM_CAD_POSTO_COMBUSTIVEL_BOMBA_OPERACAO = "~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelBombaOperacao.aspx";
        public const string FRM_CAD_POSTO_COMBUSTIVEL_TANQUE = "~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelTanque.aspx";
        public const string FRM_CAD_POSTO_COMBUSTIVEL_TANQUE_OPERACAO = "~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelTanqueOperacao.aspx";
        /// <summary>
        /// This page sits under Consultas/PostoCombustivel, the folder in URL_CONSULTA_COMBUSTIVEL.
        /// Its file name begins with "FrmConsulta_Frm", so it must be copied exactly.
        /// </summary>
        public const string FRM_CONSULTA_COMBUSTIVEL_BOMBA = "~/Consultas/PostoCombustivel/FrmConsulta_FrmPostoCombustivelBomba.aspx";
        /// <summary>
        /// Despite the FRM_CONSULTA prefix, this page lives in Cadastros/PostoCombustivel.
        /// </summary>
        public const string FRM_CONSULTA_PRODUTO_ANP = "~/Cadastros/PostoCombustivel/FrmConsulta_ProdutoAnp.aspx";
        /// <summary>
        /// The projeto and desenvolvedor pages sit in their own Cadastros folders, given by the
        /// private constants URL_CADASTRO_PROJETO and URL_CADASTRO_DESENVOLVEDOR.
        /// </summary>
        public const string FRM_CAD_PROJETO = "~/Cadastros/Projeto/FrmCad_Projeto.aspx";
        public const string FRM_CAD_DESENVOLVEDOR = "~/Cadastros/Desenvolvedor/FrmCad_Desenvolvedor.aspx";
        /// <summary>
        /// Despite the FRM_CONSULTA prefix, this value points to Operacoes/Dev/FrmBuild.aspx, not
        /// to the Consultas/Dev folder.
        /// </summary>
        public const string FRM_CONSULTA_BUILD = "~/Operacoes/Dev/FrmBuild.aspx";
        public const string FRM_CONSULTA_SOLICITACAO_MUDANCA = "~/Consultas/Dev/FrmConsulta_SolicitacaoMudanca.aspx";
        public const string FRM_CONSULTA_PRE_SOLICITACAO_MUDANCA = "~/Consultas/Dev/FrmConsulta_PreSolicitacaoMudanca.aspx";
        /// <summary>
        /// The venda and servico item lookups sit in Consultas/Atendimento, the folder in the
        /// private URL_CONSULTA_ATENDIMENTO.
        /// </summary>
        public const string FRM_CONSULTA_ATENDIMENTO_VENDA = "~/Consultas/Atendimento/FrmConsulta_Venda.aspx";
        public const string FRM_CONSULTA_ATENDIMENTO_SERVICO_ITEM = "~/Consultas/Atendimento/FrmConsulta_ServicoItem.aspx";
        public const string FRM_CONSULTA_CRM_DESISTENCIA_MOTIVO = "~/Consultas/CRM/FrmConsulta_AtendimentoDesistenciaMotivo.aspx";
        /// <summary>
        /// From here on, most folder constants are public, so outside code can build paths inside
        /// these folders itself.
        /// </summary>
        public const string URL_CONSULTA_NOTA_FISCAL = "~/Consultas/NotaFiscal/";
        public const string URL_CADASTRO_NOTA_FISCAL = "~/Cadastros/NotaFiscal/";
        /// <summary>
        /// Folder for the ordem servico pages. The next three constants are the grupo, servico and
        /// campo pages inside it.
        /// </summary>
        public const string URL_CAD_ORDEM_SERVICO = "~/Cadastros/OrdemServico/";
        public const string URL_CAD_ORDEM_SERVICO_GRUPO = "~/Cadastros/OrdemServico/FrmCad_ServicoGrupo.aspx";
        /// <summary>
        /// FrmCad_Servico.aspx also appears as FRM_CADASTRO_NOTA_FISCAL_SERVICO_PRODUTO, but under
        /// NotaFiscal/Servico/Tabelas, so these are two different pages with the same file name.
        /// </summary>
        public const string URL_CAD_ORDEM_SERVICO_SERVICO = "~/Cadastros/OrdemServico/FrmCad_Servico.aspx";
        public const string URL_CAD_ORDEM_SERVICO_CAMPO = "~/Cadastros/OrdemServico/FrmCad_OrdemServicoCampo.aspx";
        /// <summary>
        /// Each nota fiscal kind (energia, telecomunicacao, agua, gas, servico and transporte) has
        /// a folder constant and a Tabelas subfolder constant, and its table pages sit in that
        /// Tabelas subfolder.
        /// </summary>
        public const string URL_CADASTRO_NOTA_FISCAL_ENERGIA = "~/Cadastros/NotaFiscal/Energia/";
        public const string URL_CADASTRO_NOTA_FISCAL_ENERGIA_TABELA = "~/Cadastros/NotaFiscal/Energia/Tabelas/";
        public const string URL_CADASTRO_NOTA_FISCAL_TELECOMUNICACAO = "~/Cadastros/NotaFiscal/Telecomunicacao/";
        public const string URL_CADASTRO_NOTA_FISCAL_TELECOMUNICACAO_TABELA = "~/Cadastros/NotaFiscal/Telecomunicacao/Tabelas/";
        public const string URL_CADASTRO_NOTA_FISCAL_AGUA = "~/Cadastros/NotaFiscal/Agua/";
        public const string URL_CADASTRO_NOTA_FISCAL_AGUA_TABELA = "~/Cadastros/NotaFiscal/Agua/Tabelas/";
        public const string URL_CADASTRO_NOTA_FISCAL_GAS = "~/Cadastros/NotaFiscal/Gas/";
        public const string URL_CADASTRO_NOTA_FISCAL_GAS_TABELA = "~/Cadastros/NotaFiscal/Gas/Tabelas/";
        /// <summary>
        /// Both nota fiscal lookups sit in Consultas/NotaFiscal, and their file names begin with
        /// "FrmConsulta_Frm".
        /// </summary>
        public const string FRM_CONSULTA_NOTA_FISCAL_MODELO = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
        public const string FRM_CONSULTA_NOTA_FISCAL_FORNECEDOR = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalFornecedor.aspx";
        /// <summary>
        /// Values from here through the gas pages are full page paths inside the Tabelas subfolders
        /// declared just above. For example, URL_CADASTRO_NOTA_FISCAL_ENERGIA_TABELA +
        /// "FrmCad_EnergiaCodigoConsumo.aspx" equals this value.
        /// </summary>
        public const string FRM_CADASTRO_NOTA_FISCAL_ENERGIA_CODIGOCONSUMO = "~/Cadastros/NotaFiscal/Energia/Tabelas/FrmCad_EnergiaCodigoConsumo.aspx";
        public const string FRM_CADASTRO_NOTA_FISCAL_ENERGIA_GRUPOTENSAO = "~/Cadastros/NotaFiscal/Energia/Tabelas/FrmCad_EnergiaGrupoTensao.aspx";
        public const string FRM_CADASTRO_NOTA_FISCAL_ENERGIA_TIPOLIGACAO = "~/Cadastros/NotaFiscal/Energia/Tabelas/FrmCad_EnergiaTipoLigacao.aspx";
        public const string FRM_CADASTRO_NOTA_FISCAL_ENERGIA_PRODUTO = "~/Cadastros/NotaFiscal/Energia/Tabelas/FrmCad_EnergiaProduto.aspx";
        public const string FRM_CADASTRO_NOTA_FISCAL_TELECOMUNICACAO_PRODUTO = "~/Cadastros/NotaFiscal/Telecomunicacao/Tabelas/FrmCad_TelecomunicacaoProduto.aspx";
        public const string FRM_CADASTRO_NOTA_FISCAL_TELECOMUNICACAO_TIPOASSINANTE = "~/Cadastros/NotaFiscal/Telecomunicacao/Tabelas/FrmCad_TelecomunicacaoTipoAssinante.aspx";
        public const string FRM_CADASTRO_NOTA_FISCAL_AGUA_PRODUTO = "~/Cadastros/NotaFiscal/Agua/Tabelas/FrmCad_AguaProduto.aspx";
        public const string FRM_CADASTRO_NOTA_FISCAL_AGUA_CODIGOCONSUMO = "~/Cadastros/NotaFiscal/Agua/Tabelas/FrmCad_AguaCodigoConsumo.aspx";
        public const string FRM_CADASTRO_NOTA_FISCAL_GAS_PRODUTO = "~/Cadastros/NotaFiscal/Gas/Tabelas/FrmCad_GasProduto.aspx";
        public const string FRM_CADASTRO_NOTA_FISCAL_GAS_CODIGOCONSUMO = "~/Cadastros/NotaFiscal/Gas/Tabelas/FrmCad_GasCodigoConsumo.aspx";
        /// <summary>
        /// Public folder for product lookups. The two pages that follow are inside it.
        /// </summary>
        public const string URL_CONSULTA_PRODUTO = "~/Consultas/Produto/";
        public const string FRM_CONSULTA_PRODUTO_CONSULTA = "~/Consultas/Produto/FrmConsulta_ProdutoConsulta.aspx";
        public const string FRM_CONSULTA_PRODUTO_EMBALAGEM = "~/Consultas/Produto/FrmConsulta_ProdutoEmbalagem.aspx";
        public const string URL_CONSULTA_FORNECEDOR = "~/Consultas/Fornecedor/";
        public const string URL_CONSULTA_COMBUSTIVEL = "~/Consultas/PostoCombustivel/";
        /// <summary>
        /// The Financeiro lookup folder has a Registradora subfolder on the next line, which holds
        /// the registradora abertura page.
        /// </summary>
        public const string URL_CONSULTA_FINANCEIRO = "~/Consultas/Financeiro/";
        public const string URL_CONSULTA_FINANCEIRO_REGISTRADORA = "~/Consultas/Financeiro/Registradora/";
        public const string FRM_CONSULTA_FINANCEIRO_REGISTRADORA_ABERTURA = "~/Consultas/Financeiro/Registradora/FrmConsulta_FinanceiroRegistradoraAbertura.aspx";
        /// <summary>
        /// Calsalio lookup folder. FRM_CONSULTA_CONTRATO on the next line is inside it, with the
        /// "FrmConsulta_Frm" file prefix.
        /// </summary>
        public const string URL_CONSULTA_CALSALIO = "~/Consultas/Calsalio/";
        public const string FRM_CONSULTA_CONTRATO = "~/Consultas/Calsalio/FrmConsulta_FrmContratoCalsalio.aspx";
        public const string FRM_CONSULTA_EFD_REGIME_FISCAL = "~/Consultas/EFD/FrmConsulta_EFD_RegimeFiscal.aspx";
        /// <summary>
        /// The seven numbered SPED table constants differ only in their last number. Each repeats
        /// its file name's suffix, so copy the suffix exactly when adding a neighbor.
        /// </summary>
        public const string FRM_CONSULTA_EFD_SPED_TABELA_4_3_10 = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_10.aspx";
        public const string FRM_CONSULTA_EFD_SPED_TABELA_4_3_11 = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_11.aspx";
        public const string FRM_CONSULTA_EFD_SPED_TABELA_4_3_12 = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_12.aspx";
        public const string FRM_CONSULTA_EFD_SPED_TABELA_4_3_13 = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_13.aspx";
        public const string FRM_CONSULTA_EFD_SPED_TABELA_4_3_14 = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_14.aspx";
        public const string FRM_CONSULTA_EFD_SPED_TABELA_4_3_15 = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_15.aspx";
        public const string FRM_CONSULTA_EFD_SPED_TABELA_4_3_16 = "~/Consultas/EFD/FrmConsulta_EFD_SPEDTabela_4_3_16.aspx";
        public const string FRM_CONSULTA_EFD_CEST = "~/Consultas/EFD/FrmConsulta_EFD_CEST.aspx";
        /// <summary>
        /// Folder pair for the servico kind of nota fiscal. Its table page, two lines below, is
        /// FrmCad_Servico.aspx.
        /// </summary>
        public const string URL_CADASTRO_NOTA_FISCAL_SERVICO = "~/Cadastros/NotaFiscal/Servico/";
        public const string URL_CADASTRO_NOTA_FISCAL_SERVICO_TABELA = "~/Cadastros/NotaFiscal/Servico/Tabelas/";
        public const string FRM_CADASTRO_NOTA_FISCAL_SERVICO_PRODUTO = "~/Cadastros/NotaFiscal/Servico/Tabelas/FrmCad_Servico.aspx";
        /// <summary>
        /// Folder pair for the transporte kind of nota fiscal. The four table pages that follow are
        /// inside its Tabelas subfolder.
        /// </summary>
        public const string URL_CADASTRO_NOTA_FISCAL_TRANSPORTE = "~/Cadastros/NotaFiscal/Transporte/";
        public const string URL_CADASTRO_NOTA_FISCAL_TRANSPORTE_TABELA = "~/Cadastros/NotaFiscal/Transporte/Tabelas/";
        public const string FRM_CADASTRO_NOTA_FISCAL_TRANSPORTE_TIPOFRETE = "~/Cadastros/NotaFiscal/Transporte/Tabelas/FrmCad_TransporteTipoFrete.aspx";
        public const string FRM_CADASTRO_NOTA_FISCAL_TRANSPORTE_TIPOCTE = "~/Cadastros/NotaFiscal/Transporte/Tabelas/FrmCad_TransporteTipoCte.aspx";
        public const string FRM_CADASTRO_NOTA_FISCAL_TRANSPORTE_TIPOREDESPACHO = "~/Cadastros/NotaFiscal/Transporte/Tabelas/FrmCad_TransporteTipoRedespacho.aspx";
        public const string FRM_CADASTRO_NOTA_FISCAL_TRANSPORTE_PRODUTO = "~/Cadastros/NotaFiscal/Transporte/Tabelas/FrmCad_TransporteProduto.aspx";
        /// <summary>
        /// Private like the earlier root folders, so outside code reaches this area only through
        /// the public page constant on the next line.
        /// </summary>
        private const string URL_CADASTRO_CONTABILISTA = "~/Cadastros/Contabilista/";
        /// <summary>
        /// Has the URL_ prefix but ends in .aspx, so it names the contabilista pessoa fisica page,
        /// not a folder.
        /// </summary>
        public const string URL_CADASTRO_CONTABILISTA_PESSOA_FISICA = "~/Cadastros/Contabilista/FrmCad_ContabilistaPessoaFisica.aspx";
        public const string FRM_CAD_ESTOQUE_SAIDA_DIVERSA = "~/Cadastros/Estoque/FrmCad_TipoSaidaDiversaEstoque.aspx";
        public const string FRM_CAD_ESTOQUE_ENTRADA_DIVERSA = "~/Cadastros/Estoque/FrmCad_TipoEntradaDiversaEstoque.aspx";
        /// <summary>
        /// The name says FICHA_TECNICA_PRODUTO, but the file is FrmCad_FichaTecnicaProducao.aspx.
        /// Search by the value, not the name.
        /// </summary>
        public const string FRM_CAD_ESTOQUE_FICHA_TECNICA_PRODUTO = "~/Cadastros/Estoque/FrmCad_FichaTecnicaProducao.aspx";
        /// <summary>
        /// Folder for operacao lookups. The next constant, despite the URL_ prefix, is the single
        /// page inside it.
        /// </summary>
        public const string URL_CONSULTA_OPERACAO = "~/Consultas/Operacao/";
        public const string URL_CONSULTA_OPERACAO_OPERACAO = "~/Consultas/Operacao/FrmConsulta_Operacao.aspx";
        /// <summary>
        /// The comanda printer page sits in Cadastros/Atendimento with the vendedor and produto
        /// adicional pages above.
        /// </summary>
        public const string FRM_CAD_IMPRESSORA_COMANDA = "~/Cadastros/Atendimento/FrmCad_ImpressoraComanda.aspx";
        /// <summary>
        /// Evento registration folder. The ingresso tipo page is inside it, while the lote lookup
        /// is under the separate Consultas/Evento folder.
        /// </summary>
        public const string URL_CADASTRO_EVENTO = "~/Cadastros/Evento/";
        public const string FRM_CAD_EVENTO_INGRESSO_TIPO_CADASTRO = "~/Cadastros/Evento/FrmCad_EventoIngressoTipo.aspx";
        public const string URL_CONSULTA_EVENTO = "~/Consultas/Evento/";
        /// <summary>
        /// Despite the FRM_CAD prefix, this page lives under Consultas/Evento.
        /// </summary>
        public const string FRM_CAD_EVENTO_LOTE_CONSULTA = "~/Consultas/Evento/FrmConsulta_EventoLote.aspx";
        /// <summary>
        /// Folder for the grade pages. The grade, coluna and linha pages on the next three lines
        /// are inside it.
        /// </summary>
        public const string URL_CADASTRO_GRADE = "~/Cadastros/Grade/";
        public const string FRM_CAD_GRADE_CADASTRO = "~/Cadastros/Grade/FrmCad_Grade.aspx";
        public const string FRM_CAD_GRADE_COLUNA_CADASTRO = "~/Cadastros/Grade/FrmCad_GradeColuna.aspx";
        public const string FRM_CAD_GRADE_LINHA_CADASTRO = "~/Cadastros/Grade/FrmCad_GradeLinha.aspx";
        /// <summary>
        /// These URL_ constants are pages in Cadastros/Atendimento, next to
        /// FRM_CAD_IMPRESSORA_COMANDA.
        /// </summary>
        public const string URL_CADASTRO_ATENDIMENTO_COMANDA = "~/Cadastros/Atendimento/FrmCad_Comanda.aspx";
        public const string URL_CADASTRO_ATENDIMENTO_ENTREGADOR = "~/Cadastros/Atendimento/FrmCad_Entregador.aspx";
        /// <summary>
        /// Private folder. The public constant on the next line is the veiculo page inside it.
        /// </summary>
        private const string URL_CADASTRO_VEICULO = "~/Cadastros/Veiculo/";
        public const string URL_CADASTRO_VEICULO_VEICULO = "~/Cadastros/Veiculo/FrmCad_Veiculo.aspx";
        /// <summary>
        /// Operacoes/NotaFiscal has a Fornecedor subfolder, and FRM_NOTA_FISCAL_FORNECEDOR is the
        /// page inside it. FRM_CONSULTA_NOTA_FISCAL_FORNECEDOR is a different page in the Consultas
        /// tree.
        /// </summary>
        public const string URL_OPERACOES_NOTA_FISCAL = "~/Operacoes/NotaFiscal/";
        public const string URL_OPERACOES_NOTA_FISCAL_FORNECEDOR = "~/Operacoes/NotaFiscal/Fornecedor/";
        public const string FRM_NOTA_FISCAL_FORNECEDOR = "~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedor.aspx";
        /// <summary>
        /// Public Operacoes/Estoque folder. The instant label page is inside it.
        /// </summary>
        public const string URL_OPERACOES_ESTOQUE = "~/Operacoes/Estoque/";
        public const string FRM_ETIQUETA_INSTANTANEA = "~/Operacoes/Estoque/FrmEtiquetaInstantanea.aspx";
        /// <summary>
        /// Operacoes/Financeiro has ContasReceber and Vale subfolders, and the vale credito
        /// dinheiro payment page is inside Vale.
        /// </summary>
        public const string URL_OPERACOES_FINANCEIRO = "~/Operacoes/Financeiro/";
        public const string URL_OPERACOES_CONTAS_RECEBER = "~/Operacoes/Financeiro/ContasReceber/";
        public const string URL_OPERACOES_VALE = "~/Operacoes/Financeiro/Vale/";
        public const string FRM_VALE_CREDITO_PAGAMENTO_DINHEIRO = "~/Operacoes/Financeiro/Vale/FrmValeCreditoPagamentoDinheiro.aspx";
        public const string FRM_CAD_EFD_TABELA_SPED_ICMS_5_2 = "FrmCad_EFD_TabelaSpedIcms_5_2";
    }
}
