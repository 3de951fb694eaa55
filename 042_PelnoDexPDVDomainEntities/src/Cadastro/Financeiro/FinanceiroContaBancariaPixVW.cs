using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro
{
    /// <summary>
    /// Bank accounts that hold a Pix key.
    /// </summary>
    [Table(Name = "VwCad_FinanceiroContaBancariaPix", Description = "Contas Bancárias com Chave Pix")]
    public class FinanceiroContaBancariaPixVW : FinanceiroContaBancariaVO
    {
    }
}
