/*
 * Maps the TaxaCartao table to a fee record that refers to a card network, a card brand and a
 * payment form by numeric id and carries the fee itself as a decimal.
 */
namespace Safe.Domain.Entities.Cadastro.Financeiro
{
    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;

    [Table(Name = "TaxaCartao")]
    public class FinanceiroTaxaCartaoVO : SafeEntity
    {

        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        /// <summary>
        /// Stored as bare numbers rather than BelongsTo references, so related records are not
        /// loaded with the fee. RedeId reads the OperadoraCartao column, which has the same name as
        /// the table FinanceiroRedeCartaoVO maps.
        /// </summary>
        [Column(Name = "OperadoraCartao", Header = "Operadora Cartão")]
        public double RedeId { get; set; }

        [Column(Name = "BandeiraCartao", Header = "Bandeira Cartão")]
        public double BandeiraId { get; set; }

        [Column(Name = "FormaPagamento", Header = "Forma de Pagamento")]
        public double FormaPagamentoId { get; set; }

        /// <summary>
        /// Uses decimal, so the stored fee avoids binary floating-point rounding.
        /// </summary>
        [Column(Name = "Taxa", Header = "Taxa")]
        public decimal Taxa { get; set; }

        public override string DefaultText
        {
            get
            {
                return Descricao ?? base.DefaultText;
            }
        }
    }
}
