/*
 * Maps the CR_Revertidas table onto a SafeEntity subclass, using Column attributes to name each
 * column. Most fields mirror ContasReceberVO, with four differences. Cliente is only a numeric
 * column with no linked ClienteSafeVO. Portador is numeric rather than text. TipoDocumento is text
 * rather than a number. Digitacao is a DateTime rather than a string. Keys use the PREFETCH
 * generation method and cannot be assigned from outside the class hierarchy.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Operacao.ContasReceber
{
    [Table(Name = "CR_Revertidas", Description = "Tabela de contas a receber revertidas")]
    public class CRRevertidasVO : SafeEntity
    {
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.PREFETCH)]
        [Column(Name = "Cod", Description = "Código do Documento")]
        public double? Id { get; protected set; }

        [Column(Header = "Cliente", Name = "Cliente")]
        public double Cliente { get; set; }

        [Column(Name = "TipoDocumento", Header = "Tipo do Documento")]
        public string TipoDocumento { get; set; }

        [Column(Header = "Emissao", Name = "NumeroDocumento", Description = "Número do Documento", Length = 80)]
        public string NumeroDocumento { get; set; }

        [Column(Header = "Emissao", Name = "Emissao", Description = "Data emissão do Documento")]
        public DateTime Emissao { get; set; }

        [Column(Header = "Vencimento", Name = "Vencimento", Length = 80, Description = "Vencimento do documento")]
        public DateTime Vencimento { get; set; }

        [Column(Header = "Digitacao", Name = "Digitacao", Length = 80, Description = "Digitação do documento")]
        public DateTime Digitacao { get; set; }

        [Column(Header = "Centro de Custo", Name = "CentroCusto", Description = "Centro de Custo da contas a receber")]
        public double? CentroCusto { get; set; }

        [Column(Name = "Valor", Header = "Valor", Description = "Valor do documento")]
        public decimal Valor { get; set; }

        /// <summary>
        /// Emissao, Vencimento, Digitacao and DataDesc are plain DateTime, so in this object they
        /// always hold a date, which is DateTime.MinValue until set. Previsao, DataRev and Alt_Data
        /// below are DateTime? with IsNullable set, so they can hold null.
        /// </summary>
        [Column(Header = "Valor", Name = "DataDesc", Description = "Data do Desconto do documento")]
        public DateTime DataDesc { get; set; }

        [Column(Header = "TipoCobranca", Name = "TipoCobranca", Description = "Tipo de Cobrança Centro de Custo da contas a receber")]
        public string TipoCobranca { get; set; }

        [Column(Header = "Portador do Centro de Custo", Name = "Portador", Description = "Portador de Cobrança Centro de Custo da contas a receber")]
        public double? Portador { get; set; }

        [Column(Header = "Numero do cheque", Name = "NCheque", Length = 20, Description = "Numero do Cheque documento")]
        public string NCheque { get; set; }

        [Column(Header = "Observação do Documento", Name = "Obs", Description = "Observação documento")]
        public string Observacao { get; set; }

        [Column(Header = "Venda", Name = "Venda")]
        public double? Venda { get; set; }

        /// <summary>
        /// Renegocia is a non-nullable double, so it reads 0 when never assigned. Venda above is
        /// nullable and can stay null.
        /// </summary>
        [Column(Header = "Renegocia", Name = "Renegocia")]
        public double Renegocia { get; set; }

        [Column(Header = "Valor Refaturado", Name = "ValorRefaturado", Description = "Valor Refaturado da Parcelas do documento")]
        public decimal ValorRefaturado { get; set; }

        [Column(Name = "Previsao", Header = "Previsão", IsNullable = true)]
        public DateTime? Previsao { get; set; }

        /// <summary>
        /// CodR is a second non-nullable numeric code beside the Cod key. Nothing in the class ties
        /// the two together.
        /// </summary>
        [Column(Name = "CodR", Header = "CodR")]
        public double CodR { get; set; }

        [Column(Header = "DataRev", Name = "DataRev", IsNullable = true)]
        public DateTime? DataRev { get; set; }

        [Column(Header = "Alt_Data", Name = "Alt_Data", IsNullable = true)]
        public DateTime? Alt_Data { get; set; }

        [Column(Name = "Usuario", Description = "Usuario da contas a receber", Header = "Usuario")]
        public string Usuario { get; set; }
    }
}
