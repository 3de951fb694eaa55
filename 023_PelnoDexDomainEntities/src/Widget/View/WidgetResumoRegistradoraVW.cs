/*
 * Declares the VwWidget_ResumoRegistradora view over registers. Each row carries register and
 * opening codes, a description, opening and closing dates, IsEncerrada and IsPDV flags, three
 * balances and the company. Register and opening codes are nullable doubles, like the company
 * code.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Widget.View
{
    [Table(Name = @"VwWidget_ResumoRegistradora",
    Description = @"View de Widget Resumo de Registradora",
    IsView = true,
    Resource = "View.VwWidget_ResumoRegistradora.sql")]
    public class WidgetResumoRegistradoraVW : PelnoDexEntity
    {
        [Column(Name = "cRegistradora", Header = "Código Registradora", Description = "Código Registradora")]
        public double? CodRegistradora { get; set; }

        [Column(Name = "cRegistradoraAbertura", Header = "Código Registradora Abertura", Description = "Código Registradora Abertura")]
        public double? CodRegistradoraAbertura { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Movimentação")]
        public string Descricao { get; set; }

        /// <summary>
        /// Both dates are DateTime? and set IsNullable = true on the Column attribute; they are the
        /// only columns among these widgets that set it.
        /// </summary>
        [Column(Name = "DataAbertura", Header = "Data Abertura", IsNullable = true)]
        public DateTime? DataAbertura { get; set; }

        [Column(Name = "DataEncerramento", Header = "Data Vencimento", IsNullable = true)]
        public DateTime? DataEncerramento { get; set; }

        /// <summary>
        /// IsEncerrada and IsPDV are non-nullable bools, unlike the nullable date columns above
        /// them.
        /// </summary>
        [Column(Name = "IsEncerrada", Header = "Encerrada?")]
        public bool IsEncerrada { get; set; }

        [Column(Name = "IsPDV", Header = "PDV?")]
        public bool IsPDV { get; set; }

        /// <summary>
        /// SaldoDocumento, SaldoEspecie and SaldoTotal are each read from their own column. The
        /// class does not compute SaldoTotal from the other two.
        /// </summary>
        [Column(Name = "SaldoDocumento", Header = "Saldo Documento", Description = "SSaldo Documento")]
        public decimal SaldoDocumento { get; set; }

        [Column(Name = "SaldoEspecie", Header = "Saldo Especie", Description = "Saldo Especie")]
        public decimal SaldoEspecie { get; set; }

        [Column(Name = "SaldoTotal", Header = "Saldo Total", Description = "Saldo Total")]
        public decimal SaldoTotal { get; set; }

        [Column(Name = "cEmpresa", Header = "Empresa", Description = "Empresa")]
        public double? Empresa { get; set; }

    }
}
