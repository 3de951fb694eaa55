/*
 * Records one state change of a promotion: which PromocaoVO, when, by which UsuarioVO, the state
 * before and the state after, plus an optional note of up to 1000 characters.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Enums.Promocao;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_PromocaoLog", Description = "Tabela de Log de Promoção")]
    public class PromocaoLogVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cPromocaoLog", Header = "Promoção Log", Description = "Promoção Log")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cPromocao", ForeignKey = "cPromocao", Description = "Código da promoção")]
        public PromocaoVO Promocao { get; set; }

        /// <summary>
        /// Required, and kept with its time part since IsOnlyDatePart is false.
        /// </summary>
        [Column(Name = "Data", Header = "Data", IsOnlyDatePart = false)]
        public DateTime Data { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Usuário")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// Nullable while EstadoFinal is not, so an entry can record an end state with no starting
        /// state.
        /// </summary>
        [Column(Name = "EstadoInicial", Header = "Estado Inicial", IsNullable = true)]
        public PromocaoEstadoEnum? EstadoInicial { get; set; }

        [Column(Name = "EstadoFinal", Header = "Estado Final")]
        public PromocaoEstadoEnum EstadoFinal { get; set; }

        [Column(Name = "Observacao", Header = "Observacao", Description = "Observacao da Promoção", IsNullable = true, Length = 1000)]
        public string Observacao { get; set; }
    }
}
