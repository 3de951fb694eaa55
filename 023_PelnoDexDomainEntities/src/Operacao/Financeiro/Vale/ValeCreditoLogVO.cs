/*
 * Maps a log row for vale crédito events, tied to an EmpresaVO and optionally to the
 * ValeCreditoVO, the UsuarioVO and the originating operation type. IdControle, OperacaoOrigemTipo
 * and DataHora carry the Index attribute. IdControle and OperacaoOrigemTipo mirror same-named
 * columns on ValeCreditoVO.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Financeiro;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Vale
{
    /// <summary>
    /// TbOpr_FinanceiroValeCreditoLog
    /// </summary>
    [Table(Name = "TbOpr_FinanceiroValeCreditoLog", Description = "Tabela de Vale Crédito")]
    public class ValeCreditoLogVO : PelnoDexEntity
    {
        #region Atributos
        /// <summary>
        /// Unlike the Id of the two financial-record entities, this Id has a public setter, so
        /// callers may assign the key directly.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cValeCreditoLog", Header = "Código")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        [Index]
        [Column(Name = "IdControle", Header = "Controle", Description = "Código do Controle")]
        public string IdControle { get; set; }

        /// <summary>
        /// IsNullable = true lets a log row exist with no linked vale.
        /// </summary>
        [BelongsTo(Name = "cValeCredito", ForeignKey = "cValeCredito", IsNullable = true, Description = "Código do vale")]
        public ValeCreditoVO ValeCredito { get; set; }

        [Index]
        [Column(Name = "OperacaoOrigemTipo", Header = "Tipo Operação", IsNullable = true)]
        public TipoOperacaoFinanceiraEnum? OperacaoOrigemTipo { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", IsNullable = true, Description = "Usuário gerador do vale")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// The full timestamp is stored in DataHora, while Hora holds the time of day again as a
        /// separate TimeSpan column.
        /// </summary>
        [Index]
        [Column(Name = "DataHora", Header = "Data/Hora", Description = "Data/Hora do Log", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "Hora", Header = "Hora", Description = "Hora do Log")]
        public TimeSpan Hora { get; set; }
        #endregion
    }
}
