/*
 * Reads pre-sales from the VwOpr_PreVenda view defined in an embedded SQL resource, adding a
 * HasEntrega flag to every inherited column.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento;

[Table(Name = "VwOpr_PreVenda", Description = "Tabela de Pré-Venda", IsView = true, Resource = "View.VwOpr_PreVenda.sql")]
public class PreVendaVW : PreVendaVO
{
    #region Properties

    [Column(Name = "HasEntrega", Header = "Entrega?")]
    public bool HasEntrega { get; set; }

    #endregion
}
