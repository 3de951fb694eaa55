/*
 * Maps the view VwOpr_EstornoAtendimentoItem, built from the named SQL resource, onto the
 * properties of AtendimentoItemVO; it adds no members of its own.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Operacao.Atendimento;

namespace PelnoDex.Domain.Entities.Operacao.Estoque
{
    [Table(Name = "VwOpr_EstornoAtendimentoItem", Description = "View de Items de Atendimento para Referência de Estornos", IsView = true, Resource = "View.VwOpr_EstornoAtendimentoItem.sql")]
    public class EstornoAtendimentoItemVW : AtendimentoItemVO
    {
    }
}
