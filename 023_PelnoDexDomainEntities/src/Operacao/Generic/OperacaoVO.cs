/*
 * Maps an operation record to TbOpr_Operacao through framework attributes. The incremental code
 * and the company together form the key. Each record also stores a required user link, a
 * description, a date, a time and a registration flag. Two computed texts describe the row for
 * display, and water invoices link to it by company and code.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.Generic
{
    [Table(Name = "TbOpr_Operacao", Description = "Tabela de Operações")]
    public class OperacaoVO : PelnoDexPersistableEntity
    {
        #region Properties

        /// <summary>
        /// The code is nullable, and PrimaryKeyDescription prints nothing for it while it is null.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cOperacao", Header = "Código", Description = "Código da Operação")]
        public double? Id { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário", IsNullable = false)]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "Descricao", Header = "Código", Description = "Descrição da Operação", Length = 200)]
        public string Descricao { get; set; }

        [Index, Column(Name = "Data", Header = "Data", Description = "Data da Operação")]
        public DateTime Data { get; set; }

        [Index, Column(Name = "Hora", Header = "Hora", Description = "Hora da Operação")]
        public TimeSpan Hora { get; set; }

        [Column(Name = "IsCadastro", Header = "É Cadastro?", Default = false)]
        public bool IsCadastro { get; set; }

        #endregion Properties

        #region Computed Properties

        /// <summary>
        /// A null Descricao falls back to the base text, while an empty string is kept as is.
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;

        /// <summary>
        /// Empresa is dereferenced without a check, so it must be set before this is read. The 0
        /// format drops decimals, e.g. Id 12 gives "Código: 12".
        /// </summary>
        public string PrimaryKeyDescription => $"Empresa: {this.Empresa.Id:0} Código: {this.Id:0}";

        #endregion
    }
}
