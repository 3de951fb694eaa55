/*
 * Extends VendedorVO with more columns of the same Vendedor table, so one row holds both the base
 * fields and these settings, strings and counters. The plain bool columns hold only true or false.
 * The bool? columns, declared IsNullable, can also hold null, which gives them a third state that
 * callers must handle. Of the string columns, only EmeiPDA declares a length.
 */
using Veltatec.Data.Framework.Attributes;

namespace Safe.Domain.Entities.Cadastro.Atendimento
{
    [Table(Name = "Vendedor")]
    public class PdaVendedorVO : VendedorVO
    {
        [Column(Name = "EmeiPDA", Header = "EMEI", Length = 30)]
        public string EmeiPDA { get; set; }

        [Column(Name = "SerieNFePDA")]
        public string SerieNFePDA { get; set; }

        [Column(Name = "BloquearVendedorPDA")]
        public bool BloquearVendedorPDA { get; set; }

        [Column(Name = "AlterarPrecoPDA")]
        public bool AlterarPrecoPDA { get; set; }

        [Column(Name = "ImpressoraPDA")]
        public string ImpressoraPDA { get; set; }

        [Column(Name = "MostrarPrecoCompraPDA")]
        public bool MostrarPrecoCompraPDA { get; set; }

        [Column(Name = "VendaClienteNovoPDA")]
        public bool VendaClienteNovoPDA { get; set; }

        [Column(Name = "PedidoClienteNovoPDA")]
        public bool PedidoClienteNovoPDA { get; set; }

        [Column(Name = "MaiusculoCadClientePDA")]
        public bool MaiusculoCadClientePDA { get; set; }

        [Column(Name = "ReceberTodosClientesPDA")]
        public bool ReceberTodosClientesPDA { get; set; }

        /// <summary>
        /// Stored as a double, like the other codes in these entities.
        /// </summary>
        [Column(Name = "RegiaoPDA")]
        public double RegiaoPDA { get; set; }

        [Column(Name = "ReceberFotosProdutosPDA")]
        public bool ReceberFotosProdutosPDA { get; set; }

        [Column(Name = "UtilizarCartaoSDGravacaoFotosProdutosPDA")]
        public bool UtilizarCartaoSDGravacaoFotosProdutosPDA { get; set; }

        /// <summary>
        /// Decimal value with no range set in this class.
        /// </summary>
        [Column(Name = "SaldoDescontoVenda")]
        public decimal SaldoDescontoVenda { get; set; }

        [Column(Name = "EnviarEmailPedidoPDA", IsNullable = true)]
        public bool? EnviarEmailPedidoPDA { get; set; }

        [Column(Name = "BaixarCRPDA", IsNullable = true)]
        public bool? BaixarCRPDA { get; set; }

        [Column(Name = "IsGravarCoordenadasGPS", IsNullable = true)]
        public bool? IsGravarCoordenadasGPS { get; set; }

        [Column(Name = "PermitirNaoEnviarPedidoPDA", IsNullable = true)]
        public bool? PermitirNaoEnviarPedidoPDA { get; set; }

        /// <summary>
        /// Three int counters; this class does not check that the current value lies between the
        /// start and end values.
        /// </summary>
        [Column(Name = "CodBoletoIni")]
        public int CodBoletoIni { get; set; }

        [Column(Name = "CodBoletoAtual")]
        public int CodBoletoAtual { get; set; }

        [Column(Name = "CodBoletoFim")]
        public int CodBoletoFim { get; set; }

    }
}
