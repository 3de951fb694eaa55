using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Atendimento
{
    /// <summary>
    /// Table or tab (comanda) of the back office; a service session links to it by its Codigo.
    /// </summary>
    [Table(Name = "Mesa")]
    public class MesaVO : SafeEntity
    {
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição")]
        public string Descricao { get; set; }

        [Column(Name = "Bloqueada", Header = "Bloqueada")]
        public bool Bloqueada { get; set; }

        [Column(Name = "Entrega", Header = "Entrega")]
        public bool Entrega { get; set; }

        public override string DefaultText => Descricao ?? base.DefaultText;
    }
}
