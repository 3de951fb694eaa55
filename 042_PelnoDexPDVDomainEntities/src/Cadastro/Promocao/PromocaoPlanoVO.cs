/*
 * Links a promotion to a payment plan in TbCad_PromocaoPlano. The row holds only the two ids,
 * which together form the key.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Promocao
{
    [Table(Name = "TbCad_PromocaoPlano", Description = "Planos de Pagamentos de Promoções")]
    public class PromocaoPlanoVO : PdvEntity
    {
        #region Propriedades

        [CompositeKeyPart]
        [Column(Name = "cPromocao")]
        public double PromocaoId { get; set; }

        [CompositeKeyPart]
        [Column(Name = "cPlano")]
        public double PlanoId { get; set; }

        /// <summary>
        /// E.g. PromocaoId 4 and PlanoId 2 give "4 - 2".
        /// </summary>
        public override string DefaultText => $"{PromocaoId} - {PlanoId}";

        #endregion
    }
}
