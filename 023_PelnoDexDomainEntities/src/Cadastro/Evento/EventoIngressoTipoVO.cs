/*
 * Holds a ticket type, with an incremental Id. Both the description and the packaging it maps to
 * are declared not nullable.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Evento
{
    [Table(Name = "TbCad_EventoIngressoTipo", Description = "Tabela de Tipos de Ingresso")]
    public class EventoIngressoTipoVO: PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cEventoIngressoTipo", Header = "Código")]
        public Nullable<double> Id { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false)]
        public String Descricao { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", IsNullable = false)]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        public override string DefaultText
        {
            get
            {
                // Falls back to the base DefaultText only when Descricao is null. Any non-null
                // description, such as "Pista", is returned unchanged.
                return this.Descricao ?? base.DefaultText;
            }
        }
    }
}
