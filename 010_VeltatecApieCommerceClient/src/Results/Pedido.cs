/*
 * Holds one order as deserialized from the hub's JSON, with the customer in Cliente and the lines
 * in Itens. Stored properties keep the raw hub text. JsonIgnore properties derive cleaned values
 * on every read: the status and type enums, the summed fees, and customer fields where "0" or null
 * means absent. Provider is not in the JSON and is set after deserialization by HubDeliveryHelper.
 */
using Veltatec.Api.eCommerce.Client.Enums;
using Veltatec.Base.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Veltatec.Api.eCommerce.Client.Results
{
    public class Pedido
    {
        /// <summary>
        /// Read from the JSON key idePedido.
        /// </summary>
        [JsonProperty("idePedido")]
        public string IdePedido { get; set; }

        public string Codigo { get; set; }

        /// <summary>
        /// Reads the proxy below and turns empty or "0" into null; the proxy takes the raw value
        /// under the JSON key CodigoColeta.
        /// </summary>
        [JsonIgnore]
        public string CodigoColeta => GetCodigoColeta();

        [JsonProperty("CodigoColeta")]
        public string CodigoColetaProxy { get; set; }

        public DateTime? Data { get; set; }

        public string Status { get; set; }

        public string FormaPagamento { get; set; }

        public decimal SubTotal { get; set; }

        public decimal Desconto { get; set; }

        public decimal Frete { get; set; }

        public decimal Taxa1 { get; set; }

        public decimal Taxa2 { get; set; }

        public decimal Taxa3 { get; set; }

        public decimal Total { get; set; }

        public decimal Troco { get; set; }

        public PedidoCliente Cliente { get; set; }

        public IList<PedidoItem> Itens { get; set; }

        public string Erro { get; set; }

        public string Tipo { get; set; }

        /// <summary>
        /// Sum of the three fees, for example 1.50 + 0.50 + 0 gives 2.00; it is not serialized.
        /// </summary>
        [JsonIgnore]
        public decimal Taxas => Taxa1 + Taxa2 + Taxa3;

        /// <summary>
        /// Parsed from Status by enum member name, not through the status mappers. Text such as
        /// "CONCLUDED" gives CONCLUDED, while empty text or any exception from the lookup gives
        /// INVALID.
        /// </summary>
        [JsonIgnore]
        public Enums.StatusPedido StatusPedido1 => GetStatusPedido();

        [JsonIgnore]
        public Enums.TipoPedido TipoPedido => GetTipoPedido();

        [JsonIgnore]
        public string CPF => GetCpf();

        [JsonIgnore]
        public string Nome => GetNome();

        [JsonIgnore]
        public string Endereco => GetEndereco();

        [JsonIgnore]
        public string Complemento => GetComplemento();

        [JsonIgnore]
        public string Bairro => GetBairro();

        [JsonIgnore]
        public string Cidade => GetCidade();

        [JsonIgnore]
        public string UF => GetUf();

        [JsonIgnore]
        public string CEP => GetCep();

        /// <summary>
        /// It is not read from JSON, so it stays 0, which names no TipoProvider member, until
        /// HubDeliveryHelper sets it.
        /// </summary>
        [JsonIgnore]
        public Enums.TipoProvider Provider { get; set; }

        private Enums.StatusPedido GetStatusPedido()
        {
            if (string.IsNullOrEmpty(Status))
                return StatusPedido.INVALID;

            try
            {
                return EnumUtils.GetEnumByName<StatusPedido>(Status);
            }
            catch
            {
                return StatusPedido.INVALID;
            }
        }

        private Enums.TipoPedido GetTipoPedido()
        {
            // Empty text and the literal "0" both mean Comum. Any other value is looked up by
            // member name, and a failed lookup also falls back to Comum.
            if (string.IsNullOrEmpty(Tipo))
                return TipoPedido.Comum;

            if (Tipo.Equals("0"))
                return TipoPedido.Comum;

            try
            {
                return EnumUtils.GetEnumByName<TipoPedido>(Tipo);
            }
            catch
            {
                return TipoPedido.Comum;
            }
        }

        private string GetCpf()
        {
            return Cliente?.CPF;
        }

        private string GetNome()
        {
            return Cliente?.Nome;
        }

        private string GetEndereco()
        {
            // A value of "0" is handled like a missing one and returns null. Complemento, Bairro
            // and CEP follow the same rule, while CPF, Nome, Cidade and UF pass through unchecked.
            if (Cliente?.Endereco is null || Cliente.Endereco == "0")
            {
                return null;
            }

            return Cliente.Endereco;
        }

        private string GetComplemento()
        {
            if (Cliente?.Complemento is null || Cliente.Complemento == "0")
            {
                return null;
            }

            return Cliente.Complemento;
        }

        private string GetBairro()
        {
            if (Cliente?.Bairro is null || Cliente.Bairro == "0")
            {
                return null;
            }

            return Cliente.Bairro;
        }

        private string GetCidade()
        {
            return Cliente?.Cidade;
        }

        private string GetUf()
        {
            return Cliente?.UF;
        }

        private string GetCep()
        {
            // After the "0" check the CEP keeps only its numeric characters, through
            // StringUtils.OnlyNumericChars.
            if (Cliente?.CEP is null || Cliente.CEP == "0")
            {
                return null;
            }

            return StringUtils.OnlyNumericChars(Cliente.CEP);
        }

        private string GetCodigoColeta()
        {
            if (string.IsNullOrEmpty(CodigoColetaProxy) || CodigoColetaProxy == "0")
            {
                return null;
            }

            return CodigoColetaProxy;
        }
    }
}
