using Veltatec.Api.Shared.Extensions;
using Veltatec.Base.Utils;
using Newtonsoft.Json;

namespace Veltatec.Api.Boleto.Client.Arguments
{
    /// <summary>
    /// Classe para request de criar carteira.
    /// </summary>
    public class CriaCarteiraArgs : BaseArgs
    {
        /// <summary>
        /// These backing fields hold values already normalized by their setters, so the getters
        /// return the stored form.
        /// </summary>
        private string _bancoId;
        private string _posto;
        private string _cedente;
        private string _variacao;
        private string _clientKey;
        private string _devKey;
        private string _clientSecret;

        /// <summary>
        /// Código de identificação do gestor da API (gerado na criação do cedente).
        /// </summary>
        [JsonProperty(PropertyName = "ideClient")]
        public string IdeClient { get; set; }

        /// <summary>
        /// Código de identificação do banco.
        /// 756 - Sicoob, 341 - Itaú, 237 - Bradesco, 033 - Santander, 001 - BB, 021 - Banestes, 136 - Unicred
        /// </summary>
        [JsonProperty(PropertyName = "bankCode")]
        public string BancoId { get => _bancoId; set => _bancoId = StringUtils.PadLeftZero(value, 3); }

        /// <summary>
        /// Descrição da carteira.
        /// </summary>
        [JsonProperty(PropertyName = "descricao")]
        public string Descricao { get; set; }

        /// <summary>
        /// Código da agência.
        /// </summary>
        [JsonProperty(PropertyName = "agencia")]
        public string Agencia { get; set; }

        /// <summary>
        /// Posto do cedente.
        /// </summary>
        [JsonProperty(PropertyName = "posto")]
        public string Posto { get => _posto; set => _posto = value.Format(); }

        /// <summary>
        /// Código da conta do cedente.
        /// </summary>
        [JsonProperty(PropertyName = "conta")]
        public string Conta { get; set; }

        /// <summary>
        /// Dígito verificador da conta do cedente.
        /// </summary>
        [JsonProperty(PropertyName = "contaDv")]
        public string ContaDv { get; set; }

        /// <summary>
        /// Código do cedente (gerado pelo banco, geralmente após os montagem e aprovação dos documentos necessários).
        /// </summary>
        [JsonProperty(PropertyName = "cedente")]
        public string Cedente { get => _cedente; set => _cedente = value.Format(); }

        /// <summary>
        /// Código da carteira vigente.
        /// </summary>
        [JsonProperty(PropertyName = "carteira")]
        public string Carteira { get; set; }

        /// <summary>
        /// Código da variação das carteiras permitidas pelo banco.
        /// Na geração do boleto para o banco Caixa Econômica Federal e carteira igual a 18, a variação da carteira passa a ser mandatória.
        /// </summary>
        [JsonProperty(PropertyName = "variacao")]
        public string Variacao { get => _variacao; set => _variacao = value.Format(); }

        /// <summary>
        /// Onde 0 = Desativa o redirecionamento para protesto.
        /// A partir de 1 ativa o redirecionamento para protesto quando vencido a qtde configurada em dias.
        /// Varia de banco a banco.
        /// </summary>
        [JsonProperty(PropertyName = "diaProtesto")]
        public int DiaProtesto { get; set; }

        /// <summary>
        /// Percentual de multa por atraso após a data de vencimento do boleto(formatar com 2 casas decimais).
        /// </summary>
        [JsonProperty(PropertyName = "multa")]
        public decimal Multa { get; set; }

        /// <summary>
        /// Percentual de juros por atraso após a data de vencimento do boleto(formatar com 2 casas decimais).
        /// </summary>
        [JsonProperty(PropertyName = "juros")]
        public decimal Juros { get; set; }

        /// <summary>
        /// 0 - Desativa o uso da API de PIX do banco em questão.
        /// 1 - Ativa o uso da API de PIX do banco em questão.
        /// </summary>
        [JsonProperty(PropertyName = "usarPix")]
        public short UsarPix { get; set; }

        /// <summary>
        /// Id do client da API PIX (Fornecido pelo Banco)
        /// </summary>
        [JsonProperty(PropertyName = "clientId")]
        public string ClientId { get; set; }

        /// <summary>
        /// Client Key da API PIX (Fornecido pelo Banco)
        /// </summary>
        [JsonProperty(PropertyName = "clientKey")]
        public string ClientKey { get => _clientKey; set => _clientKey = value.Format(); }

        /// <summary>
        /// Dev Key da API PIX (Fornecido pelo Banco)
        /// </summary>
        [JsonProperty(PropertyName = "devKey")]
        public string DevKey { get => _devKey; set => _devKey = value.Format(); }

        /// <summary>
        /// Client Secret da API PIX (Fornecido pelo Banco)
        /// </summary>
        [JsonProperty(PropertyName = "clientSecret")]
        public string ClientSecretId { get => _clientSecret; set => _clientSecret = value.Format(); }

        /// <summary>
        /// Certificado em base64, Chave Privada .key, o conteúdo deve ser codificado em base64 e enviado nesse campo. Essa informação o banco deve fornecer.
        /// </summary>
        [JsonProperty(PropertyName = "certificateKey")]
        public string CertificadoChavePrivada { get; set; }

        /// <summary>
        /// Certificado em base64. Arquivo .pem (Private Key e Public Key), o conteúdo deve ser codificado em base64 e enviado nesse campo. Essa informação o banco deve fornecer.
        /// </summary>
        [JsonProperty(PropertyName = "certificate")]
        public string Certificado { get; set; }

        /// <summary>
        /// Senha do certificado se possuir.
        /// </summary>
        [JsonProperty(PropertyName = "passCertificate")]
        public string CertificadoSenha { get; set; }

        /// <summary>
        /// Quantidade de dias que a instituição financeira deve aguardar para devolução do título, em caso de não pagamento.
        /// </summary>
        [JsonProperty(PropertyName = "diaDevolucao")]
        public string DiaDevolucao { get; private set; } = "90";

        /// <summary>
        /// Tipo de multa pode ser dois valores:
        /// 1 - Percentual
        /// 2 - Valor Fixo
        /// </summary>
        [JsonProperty(PropertyName = "tipoMulta")]
        public int TipoMulta { get; private set; } = 1;

        /// <summary>
        /// Tipo de juros pode ser dois valores:
        /// 1 - Percentual
        /// 2 - Taxa mensal
        /// </summary>
        [JsonProperty(PropertyName = "tipoJuros")]
        public int TipoJuros { get; private set; } = 1;

        /// <summary>
        /// Situação de Recebimento
        /// 0 - Pago na rede bancária (Default)
        /// 1 - Pago somente na empresa (boleto fica de responsabilidade da empresa)
        /// 2 - Exclusivo Correios (somente operador correios manipula o boleto)
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public string Status { get; private set; } = "0";

        /// <summary>
        /// Aceite de Protesto pode ser dois valores:
        /// N - Não
        /// S - Sim
        /// </summary>
        [JsonProperty(PropertyName = "aceite")]
        public string Aceite { get; private set; } = "N";

        /// <summary>
        /// Espécie do documento. Segue o código de espécie de documento do padrão FEBRABAN.
        /// DM - Duplicata Mercantil
        /// DMI - Duplicata Mercantil Indicação
        /// DS - Duplicata de Serviço
        /// DSI - Duplicata de Serviço
        /// DR - Duplicata Rural
        /// LC - Letra de Cambio
        /// NCC - Nota de Crédito Comercial
        /// NCE - Nota de Crédito a Exportação
        /// NCI - Nota de Crédito Industrial
        /// NCR - Nota de Crédito Rural
        /// NP - Nota Promissória
        /// NPR - Nota Promissória Rural
        /// TM - Triplicata Mercantil
        /// TS - Triplicata de Serviço
        /// NS - Nota de Seguro
        /// RC - Recibo
        /// FAT - Fatura
        /// ND - Nota de Débito
        /// AP - Apolice de Seguro
        /// ME - Mensalidade Escolar
        /// PC - Parcela de Consórcio
        /// CF - Carteira
        /// OUT - Outros
        /// </summary>
        [JsonProperty(PropertyName = "especieDocumento")]
        public string EspecieDocumento { get; private set; } = "DM";

        /// <summary>
        /// This constructor exists for deserialization, so Cnpj stays null on instances built this
        /// way.
        /// </summary>
        internal CriaCarteiraArgs()
        {
            // Para json deserialize.
        }

        /// <summary>
        /// Inicia a classe <see cref="CriaCarteiraArgs"/>.
        /// </summary>
        /// <param name="cnpj">CPF ou CNPJ do cedente da carteira.</param>
        public CriaCarteiraArgs(string cnpj) : base(cnpj)
        {
        }
    }
}
