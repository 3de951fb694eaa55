/*
 * Maps table TbCad_CanalVenda to an entity with a nullable Id key part and a Descricao shown as
 * DefaultText.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento
{
    [Table(Name = "TbCad_CanalVenda", Description = "Canais de Venda")]
    public class CanalVendaVO : PdvEntity
    {
        /// <summary>
        /// The key is double?, so a new entity's Id is null rather than 0.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cCanalVenda", Header = "Código")]
        public double? Id { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", Length = 40, IsNullable = true)]
        public string Descricao { get; set; }

        public override string DefaultText
            => Descricao ?? base.DefaultText;
    }
}
