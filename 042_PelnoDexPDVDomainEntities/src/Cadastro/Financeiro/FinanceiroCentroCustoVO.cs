/*
 * Describes a cost-centre record, mapped by attributes to TbCad_FinanceiroCentroCusto, with the
 * code column as its only key part and two credit and debit flags that are set independently.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro
{
    [Table(Name = "TbCad_FinanceiroCentroCusto", Description = "Centros de Custo")]
    public class FinanceiroCentroCustoVO : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cCentroCusto", Header = "Código")]
        public double? Id { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", Length = 40, IsNullable = true)]
        public string Descricao { get; set; }

        [Column(Name = "IsCredito", Header = "Is Credito")]
        public bool IsCredito { get; set; }

        [Column(Name = "IsDebito", Header = "Is Debito")]
        public bool IsDebito { get; set; }

        /// <summary>
        /// Falls back to the base text only when Descricao is null; an empty description is
        /// returned as is.
        /// </summary>
        public override string DefaultText
            => Descricao ?? base.DefaultText;
    }
}
