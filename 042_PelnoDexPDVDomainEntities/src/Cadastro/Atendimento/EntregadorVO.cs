/*
 * Maps table TbCad_Entregador to an entity whose DefaultText is Nome, falling back to the base
 * text when Nome is null.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento
{
    [Table(Name = "TbCad_Entregador", Description = "Entregadores")]
    public class EntregadorVO : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cEntregador", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// Nome is limited to 60 characters by its Length.
        /// </summary>
        [Column(Name = "Nome", Header = "Nome", Length = 60, IsNullable = true)]
        public string Nome { get; set; }

        public override string DefaultText
            => Nome ?? base.DefaultText;
    }
}
