/*
 * Maps one installment row of the ContasReceber table, a receivable tied by nullable references to
 * a sale or an OS. Each row carries its origin references, installment number and count, its key
 * dates, the face value with the paid amount and its interest, fine and discount, and its
 * settlement, refinancing and renegotiation markers. All members are auto-properties, so no
 * balance or status is computed and every relation between the amounts is kept by the code that
 * fills them.
 */
using System;

using Safe.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "ContasReceber", Description = "Tabela de Pagamentos de Venda - Duplicata")]
    public class VendaPagamentoPrazoVO : SafeEntity
    {
        /// <summary>
        /// This key is described by Description instead of Header, and its generation method is set
        /// explicitly to Automatic.
        /// </summary>
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.Automatic)]
        [Column(Name = "Cod", Description = "Código do Documento")]
        public Double? Id { get; protected set; }

        [Column(Name = "NumeroDocumento", Header = "Nr. Documento", Length = 30)]
        public String NumeroDocumento { get; set; }

        /// <summary>
        /// Venda and OS are both nullable, so a row may reference either, both or neither; nothing
        /// in the class enforces one.
        /// </summary>
        [Column(Name = "Venda", Header = "Venda")]
        public Double? Venda { get; set; }

        [Column(Name = "OS", Header = "OS")]
        public Double? OS { get; set; }

        [Column(Name = "Cliente", Header = "Cliente")]
        public Double? Cliente { get; set; }

        /// <summary>
        /// ParcelaNum is an Int32 while the installment count in QuantidadeParcelas is a Decimal.
        /// </summary>
        [Column(Name = "ParcelaNum", Header = "Parcela")]
        public Int32 ParcelaNum { get; set; }

        [Column(Name = "Portador", Header = "Portador")]
        public Double? Portador { get; set; }

        [Column(Name = "Vendedor", Header = "Vendedor")]
        public Double? Vendedor { get; set; }

        [Column(Name = "Conta", Header = "Conta")]
        public Double? Conta { get; set; }

        /// <summary>
        /// Digitacao, Emissao and Vencimento are non-nullable, so an unset one holds DateTime's
        /// default value rather than null; only DataPagamento may be null among these dates.
        /// </summary>
        [Column(Name = "Digitacao", Header = "Digitação")]
        public DateTime Digitacao { get; set; }

        [Column(Name = "Emissao", Header = "Emissão")]
        public DateTime Emissao { get; set; }

        [Column(Name = "Vencimento", Header = "Vencimento")]
        public DateTime Vencimento { get; set; }

        [Column(Name = "DataPag", Header = "Pagamento", IsNullable = true)]
        public DateTime? DataPagamento { get; set; }

        [Column(Name = "CentroCusto", Header = "Centro de Custo")]
        public Double CentroCusto { get; set; }

        /// <summary>
        /// The same CaixaOrigem column is non-nullable in OsVO and VendaVO but nullable here.
        /// </summary>
        [Column(Name = "CaixaOrigem", Header = "Caixa/Conta")]
        public Double? CaixaConta { get; set; }

        [Column(Name = "TipoCobranca", Header = "Tipo de Cobrança")]
        public String TipoCobranca { get; set; }

        [Column(Name = "TipoOrigem", Header = "Tipo de Origem")]
        public String TipoOrigem { get; set; }

        [Column(Name = "TipoDocumento", Header = "Tipo de Documento")]
        public String TipoDocumento { get; set; }

        [Column(Name = "Obs", Header = "Observações", Length = 600)]
        public String Observacoes { get; set; }

        /// <summary>
        /// Valor, ValorPago, Juros, Multa and Desconto are stored independently, and no remaining
        /// balance is derived from them in this class.
        /// </summary>
        [Column(Name = "Valor", Header = "Valor do Documento")]
        public Decimal Valor { get; set; }

        [Column(Name = "ValorPag", Header = "Valor Pago")]
        public Decimal ValorPago { get; set; }

        [Column(Name = "Juros", Header = "Juros")]
        public Decimal Juros { get; set; }

        [Column(Name = "Multa", Header = "Multa")]
        public Decimal Multa { get; set; }

        [Column(Name = "Desconto", Header = "Desconto")]
        public Decimal Desconto { get; set; }

        [Column(Name = "Situacao", Header = "Situação")]
        public String Situacao { get; set; }

        /// <summary>
        /// The settlement, refinanced-settlement and unification ids are plain Double, so an unset
        /// value reads 0 instead of null.
        /// </summary>
        [Column(Name = "CodBaixa", Header = "ID da Baixa")]	
        public Double	BaixaId	{ get; set; }

        [Column(Name = "CodBaixaRef", Header = "ID da Baixa Refaturada")]	
        public Double	BaixaRefaturaId	{ get; set; }

        [Column(Name = "ValorRefaturado", Header = "Valor Refaturado")]	
        public Decimal	ValorRefaturado	{ get; set; }

        [Column(Name = "CodReversaoFinal", Header = "ID da Unificação de duplicatas")]	
        public Double	CodReversaoFinal	{ get; set; }

        [Column(Name = "ParcelaQtd", Header = "Parcelas")]
        public Decimal QuantidadeParcelas { get; set; }

        /// <summary>
        /// The settlement time is a string kept apart from DataPagamento.
        /// </summary>
        [Column(Name = "HoraBaixa", Header = "Hora Baixa")]
        public String HoraBaixa { get; set; }

        [Column(Name = "NCheque", Header = "Numero do cheque", Length = 20 )]
        public String NCheque { get; set; }

        [Column(Name = "DataDesc", Header = "Data Desconto", IsNullable = true)]
        public DateTime? DataDesc { get; set; }

        [Column(Name = "Novacao", Header = "Novação", IsNullable = true)]
        public Boolean Novacao { get; set; }

        [Column(Name = "DataNovacao", Header = "Data Novação", IsNullable = true)]
        public DateTime? DataNovacao { get; set; }

        [Column(Name = "CodigoNovacao", Header = "Cod. Novação", IsNullable = true)]
        public String CodigoNovacao { get; set; }

        [Column(Name = "Usuario", Header = "Usuario", Description = "Usuario da contas a receber")]
        public String Usuario { get; set; }

        [Column(Name = "UsuarioBaixa", Header = "Usuario Baixa", Description = "Usuario da baixa")]
        public String UsuarioBaixa { get; set; }

        [Column(Name = "SPC", Header = "SPC", IsNullable = true)]
        public String SPC { get; set; }
        
    }
}
