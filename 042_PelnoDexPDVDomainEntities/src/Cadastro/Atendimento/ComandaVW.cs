using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento
{
    /// <summary>
    /// A tab with its state: open while an attendance received from the back office holds it.
    /// </summary>
    [Table(Name = "VwCad_Comanda", Description = "View de Comandas", IsView = true, Resource = "VwCad_Comanda.sql")]
    public class ComandaVW : ComandaVO
    {
        [Column(Name = "Estado", Header = "Estado")]
        public ComandaEstado Estado { get; set; }
    }
}
