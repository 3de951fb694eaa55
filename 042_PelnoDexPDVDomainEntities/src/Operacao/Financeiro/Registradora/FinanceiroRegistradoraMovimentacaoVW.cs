/*
 * Reads register movements from a view in flattened form. Foreign entities appear as raw ids plus
 * their descriptions, such as customer name and cost-centre names, rather than as loaded objects.
 * The movement type maps to an enum and also comes with its text description. Unlike the stored
 * movement, the amount is a single Valor column.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Enums;
using System;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora
{
    [Table(Name = "VwOpr_FinanceiroRegistraMov", Description = "Movimentação da Registradora")]
    public class FinanceiroRegistradoraMovimentacaoVW : Contracts.PdvEntity
    {
        [Column(Name = "cRegistradoraMovimentacao", Header = "ID")]
        public double RegistradoraMovimentacaoId { get; set; }

        [Column(Name = "cRegistradoraAbertura", Header = "Abertura ID")]
        public double RegistradoraAberturaId { get; set; }

        /// <summary>
        /// The cTipo column maps straight onto the enum, with TipoDescricao carrying its readable
        /// text from the same view row.
        /// </summary>
        [Column(Name = "cTipo", Header = "Tipo")]
        public FinanceiroRegistradoraTipoMovimentacaoEnum Tipo { get; set; }

        [Column(Name = "TipoDescricao", Header = "Descrição Tipo")]
        public string TipoDescricao { get; set; }

        /// <summary>
        /// Operation, customer and sale ids are nullable, matching the optional links on the stored
        /// movement. The cost-centre id is a plain double, matching its required link.
        /// </summary>
        [Column(Name = "cOperacao", Header = "Operação ID")]
        public double? OperacaoId { get; set; }

        [Column(Name = "cCliente", Header = "Cliente ID")]
        public double? ClienteId { get; set; }

        [Column(Name = "ClienteNomeRazao", Header = "Nome/Razão Cliente")]
        public string ClienteNomeRazao { get; set; }

        [Column(Name = "DataHora", Header = "Data/Hora")]
        public DateTime DataHora { get; set; }

        [Column(Name = "NumeroDocumento", Header = "Número Documento")]
        public string NumeroDocumento { get; set; }

        [Column(Name = "NumCOO", Header = "COO")]
        public int NumCOO { get; set; }

        /// <summary>
        /// One decimal amount per row, in place of the stored entity's separate Credito and Debito
        /// columns.
        /// </summary>
        [Column(Name = "Valor", Header = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "cCentroCusto", Header = "Centro de Custo ID")]
        public double CentroCustoId { get; set; }

        [Column(Name = "CentroCustoDescricao", Header = "Descrição Centro Custo")]
        public string CentroCustoDescricao { get; set; }

        [Column(Name = "CentroCustoGrupo", Header = "Grupo Centro Custo")]
        public string CentroCustoGrupo { get; set; }

        [Column(Name = "cVenda", Header = "Venda ID")]
        public double? VendaId { get; set; }
    }
}
