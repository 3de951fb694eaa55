/*
 * Reads DAVs from the VwOpr_Dav view, scripted in View.VwOpr_DAV.sql, adding HasEntrega to the
 * inherited DavVO columns.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    [Table(Name = "VwOpr_Dav", Description = "Tabela de DAV", IsView = true, Resource = "View.VwOpr_DAV.sql")]
    public class DavVW : DavVO
    {
        [Column(Name = "HasEntrega", Header = "Entrega?")]
        public bool HasEntrega { get; set; }
    }
}
