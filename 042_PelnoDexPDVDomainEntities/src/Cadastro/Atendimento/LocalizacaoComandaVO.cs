/*
 * Maps table TbCad_LocalizacaoComanda to an entity with a nullable Id key part, a Descricao used
 * as DefaultText, and an optional Numero.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento
{
    [Table(Name = "TbCad_LocalizacaoComanda", Description = "Localizações de Comandas")]
    public class LocalizacaoComandaVO : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cLocalizacaoComanda", Header = "Código")]
        public double? Id { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", Length = 40, IsNullable = true)]
        public string Descricao { get; set; }

        /// <summary>
        /// Numero is int?, so it is null until assigned.
        /// </summary>
        [Column(Name = "Numero", Header = "Numero", IsNullable = true)]
        public int? Numero { get; set; }

        public override string DefaultText
            => Descricao ?? base.DefaultText;
    }
}
