/*
 * Holds one order accepted from an external delivery channel: its identifiers and pickup code, the
 * payment form as text, and amounts from subtotal to change. It also holds the customer's
 * document, name and address, and timestamps for the order, its acceptance and its printing. It
 * ends with printed and concluded flags, an optional sale id and a provider number. The order's
 * items are stored in PedidoAceitoItemVO, which refers back to this entity.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using System;
using System.Data;

namespace PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery
{
    [Table(Name = "TbOpr_ZeDeliveryPedidoAceito", Description = "Pedidos Aceitos")]
    public class PedidoAceitoVO : PdvEntity
    {
        /// <summary>
        /// The setter is protected, so outside code cannot assign the incremental key.
        /// PedidoAceitoItemVO uses this entity as part of its own key.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cPedidoAceito", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// PedidoId has no Length, while IdePedido and CodigoColeta are each capped at 100
        /// characters.
        /// </summary>
        [Column(Name = "PedidoId", Header = "Pedido Zé Delivey", IsNullable = false)]
        public string PedidoId { get; set; }

        [Column(Name = "IdePedido", Header = "Ide Pedido Zé Delivey", IsNullable = false, Length = 100)]
        public string IdePedido { get; set; }

        [Column(Name = "CodigoColeta", Header = "Código Coléta Pedido Zé Delivey", IsNullable = false, Length = 100)]
        public string CodigoColeta { get; set; }

        [Column(Name = "DataHora", Header = "Data/Hora", DbType = DbType.DateTime, IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHora { get; set; }

        [Column(Name = "FormaPagamento", Header = "Forma de Pagamento", IsNullable = true, Length = 100)]
        public string FormaPagamento { get; set; }

        /// <summary>
        /// The amounts are stored as received and nothing here checks them. ValorTotal, for one, is
        /// not recomputed from SubTotal, Desconto, Frete and Taxa.
        /// </summary>
        [Column(Name = "SubTotal", Header = "Valor SubTotal")]
        public decimal SubTotal { get; set; }

        [Column(Name = "Desconto", Header = "Valor Desconto")]
        public decimal Desconto { get; set; }

        [Column(Name = "Frete", Header = "Valor Frete")]
        public decimal Frete { get; set; }

        [Column(Name = "Taxa", Header = "Valor Taxa")]
        public decimal Taxa { get; set; }

        [Column(Name = "ValorTotal", Header = "Valor Total")]
        public decimal ValorTotal { get; set; }

        [Column(Name = "Troco", Header = "Valor Troco")]
        public decimal Troco { get; set; }

        /// <summary>
        /// 14 characters fit an unformatted CNPJ or CPF; punctuation would push a CNPJ past the
        /// limit.
        /// </summary>
        [Column(Name = "CpfCnpj", Header = "CPF/CNPJ", IsNullable = true, Length = 14)]
        public string CpfCnpj { get; set; }

        [Column(Name = "NomeRazao", Header = "Nome/Razão", IsNullable = false, Length = 100)]
        public string NomeRazao { get; set; }

        [Column(Name = "Endereco", Header = "Endereço", IsNullable = true, Length = 200)]
        public string Endereco { get; set; }

        [Column(Name = "Complemento", Header = "Complemento do Endereço", IsNullable = true, Length = 60)]
        public string Complemento { get; set; }

        [Column(Name = "Bairro", Header = "Bairro do Endereço", IsNullable = true, Length = 60)]
        public string Bairro { get; set; }

        [Column(Name = "Municipio", Header = "Município do Endereço", IsNullable = true, Length = 60)]
        public string Municipio { get; set; }

        [Column(Name = "Uf", Header = "UF do Município", IsNullable = true, Length = 2)]
        public string Uf { get; set; }

        /// <summary>
        /// A CEP has 8 digits, so the 8-character limit holds it only without the hyphen.
        /// </summary>
        [Column(Name = "Cep", Header = "CEP do Endereço", IsNullable = true, Length = 8)]
        public string Cep { get; set; }

        [Column(Name = "DataHoraAceitacao", Header = "Data/Hora Aceitação", DbType = DbType.DateTime, IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraAceitacao { get; set; }

        /// <summary>
        /// IsImpresso and IsConcluido are bool?, so each has three states: true, false and null
        /// when not yet set.
        /// </summary>
        [Column(Name = "IsImpresso", Header = "Foi Impresso?")]
        public bool? IsImpresso { get; set; }

        [Column(Name = "DataHoraImpressao", Header = "Data/Hora Impressão", DbType = DbType.DateTime, IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraImpressao { get; set; }

        /// <summary>
        /// Nullable link to a sale; the order's items carry their own VendaId and VendaItemId.
        /// </summary>
        [Column(Name = "cVenda", Header = "Venda Id")]
        public double? VendaId { get; set; }

        [Column(Name = "IsConcluido", Header = "Está Concluído?")]
        public bool? IsConcluido { get; set; }

        [Column(Name = "Provider", Header = "Provider")]
        public int? Provider { get; set; }
    }
}
