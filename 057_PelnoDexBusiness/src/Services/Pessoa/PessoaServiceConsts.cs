namespace PelnoDex.Business.Services.Pessoa
{
    /// <summary>
    /// Classe estatica para as consultas (contantes) referente aos webservices de pessoa (Cnpj, Cpf).
    /// </summary>
    public static class PessoaServiceConsts
    {
        /// <summary>
        /// JSON como tipo de conteúdo
        /// </summary>
        public const string CONTENT_TYPE = "application/json";

        /// <summary>
        /// Nome da Propriedade de Token que deve existir no header da requisição. ex: "Token" : "string de token"
        /// </summary>
        public const string TOKEN_NAME = "Token";
        /// <summary>
        /// Caracter de Split para separar os parametros do token de validação senha diária segurança. 
        /// ex: CnpjReferencia + '|' + DataOperacao = "Token" : "string de token" substring 0  | separador | substring depois do separador
        /// </summary>
        public const char TOKEN_SPLIT = '|';
        /// <summary>
        /// Mensagem de Erro de Token inválido.
        /// </summary>
        public const string ERRO_TOKEN = "Token inválido";
        /// <summary>
        /// Mensagem de erro de token não informado na requisição.
        /// </summary>
        public const string ERRO_TOKEN_NAO_INFORMADO = "Token não informado na requisição.";

        // *** PESSOA SERVICE !!! ***
        public const string ERRO_VALIDACAO_SENHA_DIARIA = "Autenticação inválida ou não informada na requisição.";
        /// <summary>
        /// Format with the token as {0} and where it was looked up as {1}.
        /// </summary>
        public const string ERRO_VALIDACAO_CLIENTE = "Token '{0}' inválido ou não encontrado em {1}.";
        /// <summary>
        /// Format with the request name as {0}.
        /// </summary>
        public const string ERRO_REQUISICAO_INVALIDA = "Requisição '{0}' inválida.";
        public const string ERRO_PESSOA_NULA = "Pessoa não encotrada.";
        public const string ERRO_SERVICO_INATIVO = "Serviço Inativo.";
        public const string ERRO_RETORNO_SEM_DADOS = "Serviço não retornou dados.";

        // *** ARQUIVO DE CONFIGURAÇÃO ***

        public const string PESSOA_SERVICE_CONFIG_JSON = "pessoaServiceConfig.json";        

        /// <summary>
        /// Same text as ERRO_RETORNO_SEM_DADOS without the final period; the two are not
        /// interchangeable when compared as strings.
        /// </summary>
        public const string SERVICO_SEM_DADOS = "Serviço não retornou dados";

        // arquivo de Logs:
        public const string CAMINHO_ARQUIVO_LOG = "~/Logs";
        /// <summary>
        /// Joined to CAMINHO_ARQUIVO_LOG; the leading slash is what separates folder from file
        /// name.
        /// </summary>
        public const string ARQUIVO_LOG = "/LogPessoaServico.log";

        /// <summary>
        /// Erro de json pessoaServiceConfig.json ausente ou banco de dados repositório não configurado.
        /// </summary>
        public const string ERRO_INT_JSON_DB = "pessoaServiceConfig.json ausente ou banco de dados repositório não configurado.";
        /// <summary>
        /// Erro de Configuração DbInfo.
        /// </summary>
        public const string ERRO_INT_DB_CONNECTION = "Erro ao configurar banco de dados repositório de pessoas (DbConnectionInfo).";
        /// <summary>
        /// Erro de Json pessoaServiceConfig.json sem token de acesso a API HD.
        /// </summary>
        public const string ERRO_INT_JSON_TOKEN_HD = "pessoaServiceConfig.json ausente ou Token externo [TokenHD] não configurado.";

        /// <summary>
        /// Erro de retorno de api externa HD não retornou dados.
        /// </summary>
        public const string ERRO_INT_CONSULTA_HD_SEM_RETORNO = "Consulta externa em HubDesenvolvedor não retornou dados.";

        /// <summary>
        /// Senha diária inválida.
        /// </summary>
        public const string ERRO_INT_SENHA_DIARIA = "Validação de acesso - Senha diária inválida - ";

        /// <summary>
        /// Cliente não cadastrado.
        /// </summary>
        public const string ERRO_INT_CLIENTE_NAO_CADASTRADO = "Validação de acesso - Cliente não cadastrado - ";

        /// <summary>
        /// Erro ao salvar pessoa.
        /// </summary>
        public const string ERRO_INT_SALVAR_PESSOA = "Erro ao salvar pessoa ";
    }
}
