using Newtonsoft.Json;

namespace Veltatec.Api.Boleto.Client.Arguments
{
    /// <summary>
    /// Classe para request de registrar boleto.
    /// </summary>
    public class RegistraBoletoArs : BaseArgs
    {
        /// <summary>
        /// Código de identificação do gestor na API (gerado na criação do cedente).
        /// </summary>
        [JsonIgnore]
        public string IdeClient { get; set; }

        /// <summary>
        /// Código da carteira vigente.
        /// </summary>
        [JsonProperty(PropertyName = "ideCarteira")]
        public string IdeCarteira { get; set; }

        /// <summary>
        /// Referencia para identificar operações financeiras.
        /// </summary>
        [JsonProperty(PropertyName = "referencia")]
        public string Referencia { get; set; }

        /// <summary>
        /// Nosso número é um código de identificação do título. Caso queira gerar seu próprio número, deve manter o tamanho máximo definido pelo banco e respeitando a especificações para cada banco.
        /// O Nosso Número pode ser gerado automaticamente, tendo apenas que passar o campo vazio ''.
        /// </summary>
        [JsonProperty(PropertyName = "nossoNumero")]
        public string NossoNumero { get; set; }

        /// <summary>
        /// Número seu Controle.
        /// Conforme CNAB 400 o número do documento no Banco do Brasil deverá possuir tamanho máximo de 10 caracteres numéricos ou alfanumérico.
        /// Nos demais bancos é exigido o tamanho máximo de 15 caracteres numéricos.
        /// É o mesmo número da nota fiscal, boleto de matricula do aluno do colégio, etc...
        /// </summary>
        [JsonProperty(PropertyName = "numeroDocumento")]
        public string NumeroDocumento { get; set; }

        /// <summary>
        /// Data de vencimento do boleto no formato dd/mm/yyyy.
        /// </summary>
        [JsonProperty(PropertyName = "dataVencimento")]
        public string DataVencimento { get; set; }

        /// <summary>
        /// Valor do boleto, não é necessário colocar o '.' (ponto).
        /// </summary>
        [JsonProperty(PropertyName = "valor")]
        public decimal Valor { get; set; }

        /// <summary>
        /// CPF ou CNPJ do sacado.
        /// </summary>
        [JsonProperty(PropertyName = "cpfCnpj")]
        public string CpfCnpj { get; set; }

        /// <summary>
        /// Nome do sacado.
        /// </summary>
        [JsonProperty(PropertyName = "nome")]
        public string Nome { get; set; }

        /// <summary>
        /// CEP do endereço do sacado.
        /// </summary>
        [JsonProperty(PropertyName = "cep")]
        public string Cep { get; set; }

        /// <summary>
        /// Endereço do sacado.
        /// </summary>
        [JsonProperty(PropertyName = "endereco")]
        public string Endereco { get; set; }

        /// <summary>
        /// Número do endereço do sacado.
        /// </summary>
        [JsonProperty(PropertyName = "numero")]
        public string Numero { get; set; }

        /// <summary>
        /// Complemento do endereço do sacado.
        /// </summary>
        [JsonProperty(PropertyName = "complemento")]
        public string Complemento { get; set; }

        /// <summary>
        /// Bairro do endereço do sacado.
        /// </summary>
        [JsonProperty(PropertyName = "bairro")]
        public string Bairro { get; set; }

        /// <summary>
        /// Cidade do endereço do sacado.
        /// </summary>
        [JsonProperty(PropertyName = "cidade")]
        public string Cidade { get; set; }

        /// <summary>
        /// UF do endereço do sacado.
        /// </summary>
        [JsonProperty(PropertyName = "estado")]
        public string Estado { get; set; }

        /// <summary>
        /// Telefone do sacado.
        /// </summary>
        [JsonProperty(PropertyName = "telefone")]
        public string Telefone { get; set; }

        /// <summary>
        /// Email do sacado.
        /// </summary>
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        /// <summary>
        /// Data a partir da qual será valido o desconto antecipado.
        /// </summary>
        [JsonProperty(PropertyName = "dataAntecipado")]
        public string DataAntecipado { get; set; }

        /// <summary>
        /// Valor do desconto antecipado.
        /// </summary>
        [JsonProperty(PropertyName = "valorDescontoAntecipado")]
        public decimal? ValorDescontoAntecipado { get; set; }

        /// <summary>
        /// Percentual da multa. Pula automaticamente para a coluna de 'Valor da Multa'.
        /// Exemplo: '2' = R$ 2,00
        /// </summary>
        [JsonProperty(PropertyName = "multa")]
        public decimal Multa { get; set; }

        /// <summary>
        /// Percentual do juro. Pula automaticamente para a coluna 'Valor do Juro'.
        /// Exemplo: '1' = R$ 1,00
        /// </summary>
        [JsonProperty(PropertyName = "juros")]
        public decimal Juros { get; set; }

        /// <summary>
        /// Pode ser dois valores:
        /// N - Não antecipa
        /// S - Antecipa valores de juros e multa
        /// </summary>
        [JsonProperty(PropertyName = "antecipado")]
        public string Antecipado { get; set; } = "N";

        /// <summary>
        /// A deserialized instance has a null Cnpj, so the outer cpfCnpj of the request would be
        /// null.
        /// </summary>
        internal RegistraBoletoArs()
        {
            // Para json deserialize.
        }

        /// <summary>
        /// Inicia a classe <see cref="RegistraBoletoArs"/>.
        /// </summary>
        /// <param name="cnpj">CPF ou CNPJ da pessoa cedente do boleto.</param>
        public RegistraBoletoArs(string cnpj) : base(cnpj)
        {
        }
    }
}
