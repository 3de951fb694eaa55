using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Enums.Atendimento.Entrega;
namespace PelnoDex.Domain.Entities.Operacao.Atendimento.Entrega
{
    /// <summary>
    /// A delivery line: one row per atendimento item inside a delivery, with a user and a timestamp
    /// for each stage it passes through.
    /// </summary>
    [Table(Name = "TbOpr_EntregaItem", Description = "Tabela De Entrega Item")]
    public class EntregaItemVO : PelnoDexEntity
    {
        /// <summary>
        /// Código de Entrega Item
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cEntregaItem", Header = "Entrega Item", Description = "Código de Entrega Item")]
        public double? Id { get; set; }

        /// <summary>
        /// Código de Entrega
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEntrega", ForeignKey = "cEntrega", Description = "Código de Entrega", IsNullable = false)]
        public EntregaVO Entrega { get; set; }

        /// <summary>
        /// Código do AtendimentoItem (Item do atendimento)
        /// </summary>
        [BelongsTo(Name = "cAtendimentoItem", ForeignKey = "cAtendimentoItem", Description = "Código do Item do Atendimento", IsNullable = false)]
        public AtendimentoItemVO AtendimentoItem { get; set; }

        /// <summary>
        /// Quantidade entregue deste item
        /// </summary>
        [Column(Name = "Quantidade", Header = "Quantidade", Description = "Quantidade", Scale = 4, IsNullable = false)]
        public decimal Quantidade { get; set; }



        /// <summary>
        /// Código do Usuário que incluiu
        /// </summary>
        [BelongsTo(Name = "cUsuarioIncluido", ForeignKey = "cUsuario", Description = "Código do Usuário que incluiu o item", IsNullable = false)]
        public UsuarioVO UsuarioIncluido { get; set; }

        /// <summary>
        /// Data de Inclusão do Item
        /// </summary>
        [Column(Name = "DataIncluido", Header = "Data Incluido", Description = "Data da inclusão do item", IsOnlyDatePart = false, IsNullable = false)]
        public DateTime DataIncluido { get; set; }

        /// <summary>
        /// Código do Usuário que Cancelou
        /// </summary>
        [BelongsTo(Name = "cUsuarioCancelado", ForeignKey = "cUsuario", Description = "Código do usuário que cancelou o Item", IsNullable = true)]
        public UsuarioVO UsuarioCancelado { get; set; }

        /// <summary>
        /// Data de cancelamento do Item
        /// </summary>
        [Column(Name = "DataCancelado", Header = "Data Cancelado", Description = "Data do cancelamento do item", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataCancelado { get; set; }


        /// <summary>
        /// Código do Usuário que finalizou
        /// </summary>
        [BelongsTo(Name = "cUsuarioEntregue", ForeignKey = "cUsuario", Description = "Código do usuário que entregou o Item", IsNullable = true)]
        public UsuarioVO UsuarioEntregue { get; set; }

        /// <summary>
        /// Data da Entrega deste Item
        /// </summary>
        [Column(Name = "DataEntregue", Header = "Data Entrega", Description = "Data da entrega do item", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataEntregue { get; set; }

        /// <summary>
        /// Código do Usuário que iniciou a saída para entrega do Item
        /// </summary>
        [BelongsTo(Name = "cUsuarioSaidaEntrega", ForeignKey = "cUsuario", Description = "Código do Usuário Saida para Entrega", IsNullable = true)]
        public UsuarioVO UsuarioSaidaEntrega { get; set; }

        /// <summary>
        /// Data do inicio do processo de saída para entrega
        /// </summary>
        [Column(Name = "DataSaidaEntrega", Header = "Data Saída Entrega", Description = "Data do Saída para Entrega", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataSaidaEntrega { get; set; }

        /// <summary>
        /// Estado Atual do Item de Entrega
        /// </summary>
        [Column(Name = "Estado", Header = "Estado", Description = "Estado Atual do Item")]
        public EntregaItemEstadoEnum Estado { get; set; }

    }
}
