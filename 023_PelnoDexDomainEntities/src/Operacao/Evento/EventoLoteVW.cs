/*
 * Adds QuantidadeLancada to the batch entity, read through the view VwOpr_EventoLote, which is
 * built from the named SQL resource.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.Evento
{
    [Table(Name = "VwOpr_EventoLote", Description = "View de Lotes de Eventos", IsView = true, Resource = "View.VwOpr_EventoLote.sql")]
    public class EventoLoteVW : EventoLoteVO
    {
        [Column(Name = "QuantidadeLancada", Header = "Qtd. Lançada")]
        public int QuantidadeLancada { get; set; }
    }
}
