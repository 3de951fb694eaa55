/*
 * Maps the VwOpr_CompraNaoFiscalItem view onto exactly the members of CompraNaoFiscalItemVO and
 * adds none of its own. View rows therefore fill the item's columns and drive its derived discount
 * properties, and the view's SQL is named by the Resource in the Table attribute.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Enums.EFD;

namespace PelnoDex.Domain.Entities.Operacao.Compra
{
    [Table(Name = "VwOpr_CompraNaoFiscalItem", Description = "View de Items de Compra Não Fiscal", IsView = true, Resource = "View.VwOpr_CompraNaoFiscalItem.sql")]
    public class CompraNaoFiscalItemVW : CompraNaoFiscalItemVO, IPersisted, IManagedEntity
    {
    }
}
