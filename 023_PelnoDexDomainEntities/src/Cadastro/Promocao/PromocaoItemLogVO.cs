using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Enums.Promocao;

namespace PelnoDex.Domain.Entities.Cadastro.Promocao
{
    /// <summary>
    /// Maps the change log of promotion items to TbCad_PromocaoItemLog. Each row records one state
    /// transition of a promotion item, with the time it happened and the user who made it.
    /// EstadoInicial is nullable so the first recorded entry can have no prior state, while
    /// EstadoFinal is always required. ValorPromocao and the link to a promotion log entry are
    /// optional. Observacao holds up to 1000 characters.
    /// </summary>
    [Table(Name = "TbCad_PromocaoItemLog", Description = "Tabela de Log dos Itens da Promoção")]
    public class PromocaoItemLogVO : PelnoDexEntity
    {
        #region Properties

        /// <summary>
        /// Código da Promoção Log da Promoção Item Log
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cPromocaoItemLog", Header = "Promoção Item Log", Description = "Promoção Item Log")]
        public double? Id { get; set; }

        /// <summary>
        /// PromocaoItem da Promoção Item Log
        /// </summary>
        [BelongsTo(Name = "cPromocaoItem", ForeignKey = "cPromocaoItem", Description = "Código da promoção")]
        public PromocaoItemVO PromocaoItem { get; set; }

        /// <summary>
        /// Promocao Log da Promoção Item Log
        /// </summary>
        [BelongsTo(Name = "cPromocaoLog", ForeignKey = "cPromocaoLog", Description = "Código da promoção Log", IsNullable = true)]
        public PromocaoLogVO PromocaoLog { get; set; }

        /// <summary>
        /// Data da Promoção Item Log
        /// </summary>
        [Column(Name = "Data", Header = "Data", IsOnlyDatePart = false)]
        public DateTime Data { get; set; }

        /// <summary>
        /// Usuario da Promoção Item Log
        /// </summary>
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Usuário")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// EstadoInicial da Promoção Item Log
        /// </summary>
        [Column(Name = "EstadoInicial", Header = "Estado", IsNullable = true)]
        public PromocaoItemEstadoEnum? EstadoInicial { get; set; }

        /// <summary>
        /// EstadoFinal da Promoção Item Log
        /// </summary>
        [Column(Name = "EstadoFinal", Header = "Estado")]
        public PromocaoItemEstadoEnum EstadoFinal { get; set; }

        /// <summary>
        /// Valor da Promoção Item Log
        /// </summary>
        [Column(Name = "ValorPromocao", Header = "Valor Promoção", Description = "Valor em Promoção", IsNullable = true)]
        public decimal? ValorPromocao { get; set; }

        /// <summary>
        /// Observação da Promoção Item Log
        /// </summary>
        [Column(Name = "Observacao", Header = "Observacao", Description = "Observacao da Promoção", IsNullable = true, Length = 1000)]
        public string Observacao { get; set; }

        #endregion
    }
}
