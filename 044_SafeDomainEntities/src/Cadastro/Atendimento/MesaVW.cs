using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.Operacao.Atendimento;

namespace Safe.Domain.Entities.Cadastro.Atendimento
{
    /// <summary>
    /// A tab (Mesa) with the attendance open on it, if any: a tab with no open attendance is free.
    /// </summary>
    [Table(Name = "VwMesa", Description = "Mesa", IsView = true)]
    public class MesaVW : SafeEntity
    {
        [CompositeKeyPart]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id { get; set; }

        [Column(Name = "Descricao", Header = "Descrição")]
        public string Descricao { get; set; }

        [Column(Name = "Bloqueada", Header = "Bloqueada")]
        public bool Bloqueada { get; set; }

        [Column(Name = "Entrega", Header = "Entrega")]
        public bool Entrega { get; set; }

        [BelongsTo(Name = "AtendimentoMesa", ForeignKey = "Codigo", Description = "Atendimento aberto na mesa", IsNullable = true)]
        public AtendimentoMesaVO AtendimentoMesa { get; set; }

        public override string DefaultText => Descricao ?? base.DefaultText;
    }
}
