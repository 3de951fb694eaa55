/*
 * Describes a card network record, mapped to TbCad_FinanceiroRedeCartao, holding a description, a
 * network name and a CNPJ next to its code key.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro
{
    [Table(Name = "TbCad_FinanceiroRedeCartao", Description = "Redes de Cartão")]
    public class FinanceiroRedeCartaoVO : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cRedeCartao", Header = "Código")]
        public double? Id { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", Length = 40, IsNullable = true)]
        public string Descricao { get; set; }

        [Column(Name = "Rede", Header = "Rede", Length = 30, IsNullable = true)]
        public string Rede { get; set; }

        /// <summary>
        /// Fourteen characters fit a CNPJ's fourteen digits only without its usual dots, slash and
        /// hyphen.
        /// </summary>
        [Column(Name = "Cnpj", Header = "Cnpj", Length = 14, IsNullable = true)]
        public string Cnpj { get; set; }

        public override string DefaultText
            => Descricao ?? base.DefaultText;
    }
}
