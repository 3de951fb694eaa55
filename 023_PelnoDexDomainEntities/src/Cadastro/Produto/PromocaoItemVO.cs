/*
 * Represents one packaged product inside a promotion. It points to its PromocaoVO and
 * ProdutoEmbalagemVO, holds the original and promotional values, and tracks the item's current
 * PromocaoItemEstadoEnum. For each of five stages (Aguardando, Aberto, Encerrado, Cancelado,
 * Excluido) it keeps a nullable timestamp and the UsuarioVO who caused it, so the item's stage
 * history is stored on its own row.
 */
using Veltatec.Data.Framework.Attributes;
using Newtonsoft.Json;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Enums.Promocao;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_PromocaoItem", Description = "Tabela de Itens da Promoção")]
    public class PromocaoItemVO : PelnoDexEntity
    {
        /// <summary>
        /// Nullable, so a new instance holds null here until a key value is assigned.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cPromocaoItem", Header = "Promoção Item", Description = "Promoção Item")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cPromocao", ForeignKey = "cPromocao", Description = "Código da promoção")]
        public PromocaoVO Promocao { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código do Produto Embalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        /// <summary>
        /// Both values are nullable decimals with no Precision or Scale set here, so an item can be
        /// stored before either value is filled in.
        /// </summary>
        [Column(Name = "ValorOriginal", Header = "Valor Original", Description = "Valor Original", IsNullable = true)]
        public decimal? ValorOriginal { get; set; }

        [Column(Name = "ValorPromocao", Header = "Valor Promoção", Description = "Valor em Promoção", IsNullable = true)]
        public decimal? ValorPromocao { get; set; }

        /// <summary>
        /// Not nullable, unlike the stage stamps below, so a new instance holds the enum's zero
        /// value until Estado is set.
        /// </summary>
        [Column(Name = "Estado", Header = "Estado")]
        public PromocaoItemEstadoEnum Estado { get; set; }

        #region " Aguardando "

        [Column(Name = "DataAguardando", Header = "Data Aguardando", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataAguardando { get; set; }

        /// <summary>
        /// Each stage's user link has its own column name but the same ForeignKey cUsuario, so all
        /// five point at the same user key while staying independent of each other; a stage not yet
        /// reached can leave both its date and its user null.
        /// </summary>
        [BelongsTo(Name = "cUsuarioAguardando", ForeignKey = "cUsuario", Description = "Usuário", IsNullable = true)]
        public UsuarioVO UsuarioAguardando { get; set; }

        #endregion " Aguardando "

        #region " Aberto "

        [Column(Name = "DataAberto", Header = "Data Aberto", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataAberto { get; set; }

        [BelongsTo(Name = "cUsuarioAberto", ForeignKey = "cUsuario", Description = "Usuário", IsNullable = true)]
        public UsuarioVO UsuarioAberto { get; set; }

        #endregion " Aberto "

        #region " Encerrado "

        [Column(Name = "DataEncerrado", Header = "Data Encerrado", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataEncerrado { get; set; }

        [BelongsTo(Name = "cUsuarioEncerrado", ForeignKey = "cUsuario", Description = "Usuário", IsNullable = true)]
        public UsuarioVO UsuarioEncerrado { get; set; }

        #endregion " Encerrado "

        #region " Cancelado "

        [Column(Name = "DataCancelado", Header = "Data Cancelada", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataCancelado { get; set; }

        [BelongsTo(Name = "cUsuarioCancelado", ForeignKey = "cUsuario", Description = "Usuário", IsNullable = true)]
        public UsuarioVO UsuarioCancelado { get; set; }

        #endregion " Cancelado "

        #region " Excluido "

        [Column(Name = "DataExcluido", Header = "Data Excluido", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataExcluido { get; set; }

        [BelongsTo(Name = "cUsuarioExcluido", ForeignKey = "cUsuario", Description = "Usuário", IsNullable = true)]
        public UsuarioVO UsuarioExcluido { get; set; }

        #endregion " Excluido "
    }
}
