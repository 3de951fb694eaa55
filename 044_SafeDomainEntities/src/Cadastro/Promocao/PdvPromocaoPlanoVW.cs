using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Promocao
{
    /// <summary>
    /// Read-only view pairing a promotion with a payment plan. The two ids together form the key,
    /// so one promotion can list many plans.
    /// </summary>
    [Table(Name = "VwPromocaoPlanoPDV", Description = "TbCad_PromocaoPlano")]
    public class PdvPromocaoPlanoVW : SafeEntity
    {
        /// <summary>
        /// Codigo da Promocao
        /// </summary>
        [CompositeKeyPart, Column(Name = "cPromocao")]
        public double PromocaoId { get; set; }

        /// <summary>
        /// Codigo da plano de Pagamento
        /// </summary>
        [CompositeKeyPart, Column(Name = "cPlano")]
        public double PlanoId { get; set; }
    }
}
