/*
 * Describes a portador record, mapped to TbCad_FinanceiroPortador: a code key and an optional
 * description of up to 40 characters, which DefaultText shows when it is not null.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro
{
    [Table(Name = "TbCad_FinanceiroPortador", Description = "Portadores")]
    public class FinanceiroPortadorVO : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cPortador", Header = "Código")]
        public double? Id { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", Length = 40, IsNullable = true)]
        public string Descricao { get; set; }

        public override string DefaultText
            => Descricao ?? base.DefaultText;
    }
}
