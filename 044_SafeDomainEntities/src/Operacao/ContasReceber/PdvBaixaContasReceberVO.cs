/*
 * Extends BaixaContasReceberVO with one more mapped column, IdOrigemPdv, a nullable text code.
 */
using Veltatec.Data.Framework.Attributes;

namespace Safe.Domain.Entities.Operacao.ContasReceber
{
    public class PdvBaixaContasReceberVO : BaixaContasReceberVO
    {
        [Column(Name = "IdOrigemPdv", Header = "Código Origem", IsNullable = true)]
        public string IdOrigemPdv { get; set; }
    }
}
