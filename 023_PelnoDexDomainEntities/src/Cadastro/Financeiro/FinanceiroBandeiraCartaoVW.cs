/*
 * Reuses every inherited bandeira mapping and text rule against a view defined by the named SQL
 * resource.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    [Table(Name = "VwCad_FinanceiroBandeiraCartao", IsView = true, Description = "TbCad_FinanceiroBandeiraCartao", Resource = "View.VwCad_FinanceiroBandeiraCartao.sql")]
    public class FinanceiroBandeiraCartaoVW : FinanceiroBandeiraCartaoVO
    {
    }
}
