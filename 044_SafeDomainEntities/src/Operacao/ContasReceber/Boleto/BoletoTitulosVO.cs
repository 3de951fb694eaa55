/*
 * Links a receivable to a bank slip and stores the slip's data: nosso número, barcode, typeable
 * line, two free information fields, client code, issue and due dates, document number, optional
 * sale code, amount and occurrence code. Every reference here is a numeric code rather than a
 * related object.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Operacao.ContasReceber.Boleto
{
    [Table(Name = "BoletoTitulos", Description = "Tabela de titulos do boleto")]
    public class BoletoTitulosVO : SafeEntity
    {
        /// <summary>
        /// The IncrementalKey sits on CodigoContasReceber, a non-nullable double with a public
        /// setter. The receivable code itself is therefore the key, and it is 0 if unset.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "CodContasReceber", Description = "Código do contas receber", Header = "Código do contas receber")]
        public double CodigoContasReceber { get; set; }

        [Column(Name = "CodBoleto", Description = "Código do boleto", Header = "Código do boleto", Length = 80)]
        public double CodigoBoleto { get; set; }

        [Column(Name = "Data", Description = "Data do boleto", Header = "Código do boleto", Length = 80)]
        public DateTime Data { get; set; }

        /// <summary>
        /// NossoNumero, CodigoBarra and LinhaDigitavel are text capped at 80 characters, so any
        /// leading zeros are kept.
        /// </summary>
        [Column(Name = "NossoNumero", Description = "Nosso Numero", Header = "Nosso Numero", Length = 80)]
        public string NossoNumero { get; set; }

        [Column(Name = "CodigoBarras", Description = "Código de Barra", Header = "Código de Barra", Length = 80)]
        public string CodigoBarra { get; set; }

        [Column(Name = "LinhaDigitavel", Description = "Linha Digitavel", Header = "Linha Digitavel", Length = 80)]
        public string LinhaDigitavel { get; set; }

        [Column(Name = "Inf1", Description = "Informação 1", Header = "Informação 1", Length = 80)]
        public string Inf1 { get; set; }

        [Column(Name = "Inf2", Description = "Linha Digitavel", Header = "Informação 1", Length = 80)]
        public string Inf2 { get; set; }

        [Column(Name = "Cliente", Description = "Cliente", Header = "Cliente")]
        public double Cliente { get; set; }

        [Column(Name = "Emissao", Description = "Emissao", Header = "Emissao")]
        public DateTime Emissao { get; set; }

        [Column(Name = "Vencimento", Description = "Vencimento", Header = "Vencimento")]
        public DateTime Vencimento { get; set; }

        [Column(Name = "NumeroDocumento", Description = "NumeroDocumento", Header = "NumeroDocumento")]
        public string NumeroDocumento { get; set; }

        /// <summary>
        /// Venda is the only nullable reference here. Cliente and Ocorrencia are 0 when not set.
        /// </summary>
        [Column(Name = "Venda", Header = "Venda")]
        public double? Venda { get; set; }

        [Column(Name = "Valor", Header = "Valor do Boleto")]
        public decimal Valor { get; set; }

        [Column(Name = "Ocorrencia", Header = "Ocorrência")]
        public double Ocorrencia { get; set; }
    }
}
