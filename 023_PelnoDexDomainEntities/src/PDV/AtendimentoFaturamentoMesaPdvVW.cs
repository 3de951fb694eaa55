/*
 * Maps each row of a database view of payments made on a table-service sale onto a property bag
 * derived from PelnoDexEntity, with one property per column named in its Column attribute. A row
 * is identified only by three CompositeKeyPart columns taken together, so any lookup or comparison
 * of rows needs all three.
 */
namespace PelnoDex.Domain.Entities.PDV
{
    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;

    /// <summary>
    /// Name gives the view that is read and IsView = true marks the mapping as a view; Description
    /// carries a separate table name.
    /// </summary>
    [Table(Name = "VwOpr_AtendimentoFaturamentoMesaPDV", Description = "TbOpr_AtendimentoFaturamTemp", IsView = true)]
    public class AtendimentoFaturamentoMesaPdvVW : PelnoDexEntity
    {
        /// <summary>
        /// Id is not a key on its own. Two rows may share an Id and still differ in AtendimentoId
        /// or Tipo.
        /// </summary>
        [Column(Name = "cAtendimentoFaturamento")]
        [CompositeKeyPart]
        public double Id { get; set; }

        [Column(Name = "cAtendimento")]
        [CompositeKeyPart]
        public double AtendimentoId { get; set; }

        [Column(Name = "Tipo")]
        [CompositeKeyPart]
        public int Tipo { get; set; }

        [Column(Name = "cEmpresa")]
        public double EmpresaId { get; set; }

        [Column(Name = "cFormaPagamento")]
        public double FormaPagamentoId { get; set; }

        [Column(Name = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "QtdeParcelas")]
        public int QuantidadeParcelas { get; set; }

        [Column(Name = "IsConfirmado")]
        public bool IsConfirmado { get; set; }

        /// <summary>
        /// The card network, card brand and bank ids are nullable, so a payment row without them
        /// maps to null rather than to zero.
        /// </summary>
        [Column(Name = "cRedeCartao")]
        public double? RedeCartaoId { get; set; }

        [Column(Name = "cBandeiraCartao")]
        public double? BandeiraCartaoId { get; set; }

        [Column(Name = "NrAutorizacao")]
        public string NrAutorizacao { get; set; }

        [Column(Name = "NrDoc")]
        public string NrDoc { get; set; }

        [Column(Name = "Fone")]
        public string Fone { get; set; }

        [Column(Name = "IsCredito")]
        public bool IsCredito { get; set; }

        [Column(Name = "cBanco")]
        public double? BancoId { get; set; }

        [Column(Name = "Agencia")]
        public string Agencia { get; set; }

        [Column(Name = "NumeroConta")]
        public string NumeroConta { get; set; }

        [Column(Name = "TitularCpfCnpj")]
        public string TitularCpfCnpj { get; set; }

        [Column(Name = "TitularNome")]
        public string TitularNome { get; set; }

        [Column(Name = "TitularFone")]
        public string TitularFone { get; set; }
    }
}
