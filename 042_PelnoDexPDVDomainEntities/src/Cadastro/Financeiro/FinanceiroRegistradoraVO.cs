/*
 * Describes a registradora record with a code key and an optional description used as its default
 * text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro
{
    [Table(Name = "TbCad_FinanceiroRegistradora", Description = "Registradoras")]
    public class FinanceiroRegistradoraVO : PdvEntity
    {
        /// <summary>
        /// Unlike the other records here, the key is a non-nullable double, so a new instance
        /// starts with Id 0 rather than null.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cRegistradora", Header = "Código")]
        public double Id { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", Length = 40, IsNullable = true)]
        public string Descricao { get; set; }

        public override string DefaultText
            => Descricao ?? base.DefaultText;
    }
}
