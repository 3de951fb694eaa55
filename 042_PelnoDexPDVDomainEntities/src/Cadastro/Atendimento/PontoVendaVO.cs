/*
 * Maps table TbCad_PontoVenda to an entity with a nullable Id key part and a Descricao shown as
 * DefaultText.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento
{
    [Table(Name = "TbCad_PontoVenda", Description = "Pontos de Venda")]
    public class PontoVendaVO : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cPontoVenda", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// Descricao is nullable and limited to 40 characters.
        /// </summary>
        [Column(Name = "Descricao", Header = "Descricao", Length = 40, IsNullable = true)]
        public string Descricao { get; set; }

        public override string DefaultText
            => Descricao ?? base.DefaultText;
    }
}
