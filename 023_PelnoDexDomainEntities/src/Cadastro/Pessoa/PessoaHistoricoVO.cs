/*
 * Maps a history entry recorded against a person: an incrementing key, required links to the
 * person (cPessoa) and to the user (cUsuario), the date and the time of day held in two separate
 * columns, and free-text notes. The notes serve as the display text; no display expression list is
 * overridden.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using System;
using System.Data;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
    /// <summary>
    /// Data is a DateTime and Hora a TimeSpan, so a full timestamp comes from combining both, for
    /// example Data.Date.Add(Hora); Observacao is mapped as DbType.AnsiString, a non-Unicode string
    /// type, with no length given.
    /// </summary>
    [TableAttribute(Name = "TbCad_PessoaHistorico", Description = "Tabela de Histórico de Cliente")]
    public class PessoaHistoricoVO : PelnoDexEntity
    {
        #region Atributos de Chaves

        /// <summary>
        /// Código do Histórico do Cliente
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cPessoaHistorico", Header = "Código", Description = "Código do Histórico do Cliente")]
        public double? Id { get; protected set; }
        #endregion

        #region Chaves Primárias

        /// <summary>
        /// Código da Cliente
        /// </summary>
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Cliente", IsNullable = false)]
        public PessoaVO Pessoa { get; set; }

        /// <summary>
        /// Código do Usuário
        /// </summary>
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário", IsNullable = false)]
        public Seguranca.UsuarioVO Usuario { get; set; }
        #endregion

        #region Atributos

        /// <summary>
        /// Data do Histórico do Cliente
        /// </summary>
        [Column(Name = "Data", Header = "Data", Description = "Data do Histórico do Cliente")]
        public DateTime Data { get; set; }

        /// <summary>
        /// Hora do Histórico do Cliente
        /// </summary>
        [Column(Name = "Hora", Header = "Hora", Description = "Hora do Histórico do Cliente")]
        public TimeSpan Hora { get; set; }

        /// <summary>
        /// Observação do Hitórico do Cliente
        /// </summary>
        [Column(Name = "Observacao", Header = "Observação", Description = "Observação do Hitórico do Cliente", DbType = DbType.AnsiString)]
        public string Observacao { get; set; }

        #endregion

        #region
        public override string DefaultText
        {
            get
            {
                // Returns null when no observation was written.
                return Observacao;
            }
        }
        #endregion

    }
}
