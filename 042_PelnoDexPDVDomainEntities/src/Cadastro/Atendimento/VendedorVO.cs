/*
 * Maps table TbCad_Vendedor to an entity with a non-nullable Id key, Descricao, Senha and two card
 * identifier columns, and shows Descricao as DefaultText.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento
{
    [Table(Name = "TbCad_Vendedor", Description = "Vendedores")]
    public class VendedorVO : PdvEntity
    {
        /// <summary>
        /// cVendedor is the same column name that OperadorVO uses for its Vendedor reference.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cVendedor", Header = "Código")]
        public double Id { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", Length = 60, IsNullable = true)]
        public string Descricao { get; set; }

        [Column(Name = "Senha", Header = "Senha", Length = 100, IsNullable = true)]
        public string Senha { get; set; }

        /// <summary>
        /// CartaoID and CartaoRegistroId are each text of up to 40 characters.
        /// </summary>
        [Column(Name = "CartaoID", Header = "Cartao I D", Length = 40, IsNullable = true)]
        public string CartaoID { get; set; }

        [Column(Name = "CartaoRegistroId", Header = "Cartao Registro Id", Length = 40, IsNullable = true)]
        public string CartaoRegistroId { get; set; }

        public override string DefaultText
            => Descricao ?? base.DefaultText;
    }
}
