/*
 * Maps table TbCad_Comanda to an entity with a key, a description, an optional number and two
 * flags, and shows Descricao as its DefaultText.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento
{
    [Table(Name = "TbCad_Comanda", Description = "Comandas")]
    public class ComandaVO : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cComanda", Header = "Código")]
        public double? Id { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", Length = 40, IsNullable = true)]
        public string Descricao { get; set; }

        /// <summary>
        /// Numero is int?, so it stays null until set.
        /// </summary>
        [Column(Name = "Numero", Header = "Numero", IsNullable = true)]
        public int? Numero { get; set; }

        /// <summary>
        /// IsBloqueada and IsEntrega are plain bool properties, so they hold false until set.
        /// </summary>
        [Column(Name = "IsBloqueada", Header = "Is Bloqueada", IsNullable = true)]
        public bool IsBloqueada { get; set; }

        [Column(Name = "IsEntrega", Header = "Is Entrega", IsNullable = true)]
        public bool IsEntrega { get; set; }

        public override string DefaultText
            => Descricao ?? base.DefaultText;
    }
}
