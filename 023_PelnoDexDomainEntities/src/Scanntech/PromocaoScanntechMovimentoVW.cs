/*
 * Read-only projection of Scanntech movements, defined by an embedded SQL script, that puts beside
 * each movement its sale's company, date, number, invoice model, series and total. Every related
 * id is a plain number rather than a reference.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.Scanntech;
using System;

namespace PelnoDex.Domain.Entities.Scanntech
{
    [Table(Name = BaseVO.PrefixoTabela + "Opr_PromocaoScanntechMovimento", Description = "Promoções ScannTech - Movimento", IsView = true, Resource = "View.VwOpr_PromocaoScanntechMovimento.sql")]
    public class PromocaoScanntechMovimentoVW : PelnoDexEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cMovimento")]
        public double Id { get; set; }

        [Column(Name = "cEmpresa")]
        public double EmpresaId { get; set; }

        [Column(Name = "Data")]
        public DateTime Data { get; set; }

        [Column(Name = "cVenda")]
        public double VendaId { get; set; }

        [Column(Name = "Numero")]
        public double Numero { get; set; }

        [Column(Name = "cNotaFiscalModelo")]
        public string NotaFiscalModeloId { get; set; }

        [Column(Name = "Serie")]
        public string Serie { get; set; }

        /// <summary>
        /// Estado is a raw integer column from the view, and ScanntechEstado is the movement's
        /// typed Scanntech state; they are separate columns.
        /// </summary>
        [Column(Name = "Estado")]
        public int Estado { get; set; }

        [Column(Name = "ScanntechEstado")]
        public ScanntechMovimentoEstadoEnum ScanntechEstado { get; set; }

        [Column(Name = "ScanntechCaixaId")]
        public double ScanntechCaixaId { get; set; }

        [Column(Name = "TotalNotaValor")]
        public decimal TotalNotaValor { get; set; }
    }
}
