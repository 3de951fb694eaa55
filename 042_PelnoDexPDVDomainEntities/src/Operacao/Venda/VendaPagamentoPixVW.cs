/*
 * Reuses every member of VendaPagamentoVO under its own Table attribute, which names
 * VwOpr_VendaPagamentoPix rather than TbOpr_VendaPagamento.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwOpr_VendaPagamentoPix",
           Description = "Tabela de Pagamentos Pix de Venda")]
    public class VendaPagamentoPixVW : VendaPagamentoVO
    {
        public VendaPagamentoPixVW()
                : base()
        {
        }
    }
}
