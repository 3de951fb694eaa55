/*
 * Maps a registration operation record: company, user, description, date and time, function and
 * type codes, and the id and key of the registered item. It also holds an optional link to an
 * OperacaoVO, which the table check makes mandatory when the type is 0.
 */
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;

namespace PelnoDex.Domain.Entities.Operacao
{
    /// <summary>
    /// The check accepts a row when TipoOperacao is 0 and cOperacao is set, or when TipoOperacao is
    /// above 0. So type 0 with no operation is rejected, type 3 with no operation passes, and a
    /// negative type is rejected whether or not an operation is set.
    /// </summary>
    [Check(Name = "Check_ObrigarOperacaoVOIncluir", Body = @"(TipoOperacao = 0 AND cOperacao IS NOT NULL) OR (TipoOperacao > 0)")]
    [Table(Name = "TbOpr_OperacaoCadastro", Description = "Tabela de Operações")]
    public class OperacaoCadastroVO : PelnoDexPersistableEntity
    {
        [IncrementalKey]
        [Column(Name = "cOperacaoCadastro", Header = "Código", Description = "Código da Operação")]
        public double? Id { get; protected set; }

        /// <summary>
        /// The link is declared nullable so that rows with TipoOperacao above 0 may leave it empty.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operacao", IsNullable = true)]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário")]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "Descricao", Header = "Código", Description = "Descrição da Operação", Length = 1000)]
        public string Descricao { get; set; }

        /// <summary>
        /// Data keeps its time part, and the time of day is also stored on its own in Hora.
        /// </summary>
        [Column(Name = "Data", Header = "Data", Description = "Data da Operação", IsOnlyDatePart = false)]
        public DateTime Data { get; set; }

        [Column(Name = "Hora", Header = "Hora", Description = "Hora da Operação")]
        public TimeSpan Hora { get; set; }

        [Column(Name = "Funcao", Header = "Função", Description = "Função")]
        public int Funcao { get; set; }

        [Column(Name = "TipoOperacao", Header = "Tipo Operação", Description = "Tipo Operação")]
        public int TipoOperacao { get; set; }

        /// <summary>
        /// IdCadastro and PrimaryKeyCadastro carry declared defaults of -1 and "-1|".
        /// </summary>
        [Column(Name = "IdCadastro", Header = "Código do Cadastro", Description = "Código do Cadastro", Default = -1)]
        public double IdCadastro { get; set; }

        [Column(Name = "PrimaryKeyCadastro", Header = "PK do Cadastro", Description = "PK do Cadastro", Default = "-1|")]
        public string PrimaryKeyCadastro { get; set; }
    }
}
