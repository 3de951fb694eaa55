/*
 * Reads register entries from a view, one row per opening id with its entry/exit type, cost-centre
 * group and description, and a value. DefaultText combines the id with the cost-centre names.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora
{
    [Table(Name = "VwOpr_FinanceiroRegistraLanc", Description = "Lançamentos Registradora", IsView = true)]
    public class FinanceiroRegistradoraLancamentoVW : Contracts.PdvEntity
    {
        [Column(Name = "cRegistradoraAbertura", Header = "ID")]
        public double Id { get; set; }

        [Column(Name = "Tipo", Header = "E/S")]
        public string Tipo { get; set; }

        [Column(Name = "CentroCustoGrupo", Header = "Grupo Centro Custo")]
        public string CentroCustoGrupo { get; set; }

        [Column(Name = "CentroCustoDescricao", Header = "Descrição Centro Custo")]
        public string CentroCustoDescricao { get; set; }

        [Column(Name = "Valor", Header = "Valor")]
        public double Valor { get; set; }

        /// <summary>
        /// For Id 12, group "Despesas" and description "Frete", this gives "12 - Despesas (Frete)".
        /// A null group or description becomes an empty segment in the interpolated text.
        /// </summary>
        public override string DefaultText => $"{Id} - {CentroCustoGrupo} ({CentroCustoDescricao})";
    }
}
