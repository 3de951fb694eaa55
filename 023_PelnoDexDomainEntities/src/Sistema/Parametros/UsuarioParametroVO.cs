using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using System;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Sistema.Parametros
{
    /// <summary>
    /// Classe que representa a tabela de preferências do usuário
    /// </summary>
    [Table(Name = "TbSys_UsuarioParametro", Description = "Tabela de Cadastro de Preferências de Usuario")]
    public class UsuarioParametroVO : PelnoDexEntity, IParametroVO
    {
        /// <summary>
        /// Identificador único
        /// </summary>
        [IncrementalKey]
        [Column(Header = "Código", Name = "cUsuarioParametro", Description = "Código da Preferência")]
        public double? Id { get; set; }

        /// <summary>
        /// Ordem de exibição da preferência
        /// </summary>
        [Column(Name = "OrdemExibicao", IsNullable = true)]
        public int? OrdemExibicao { get; set; }

        /// <summary>
        /// Menu da preferência
        /// </summary>
        [BelongsTo(Name = "cMenu", ForeignKey = "cMenu", Description = "Código do Menu", IsNullable = true)]
        public MenuVO Menu { get; set; }

        /// <summary>
        /// Descrição da Preferência
        /// </summary>
        [Column(Header = "Descrição", Name = "Descricao", Description = "Descrição da Preferência", Length = 200)]
        public string Descricao { get; set; }

        /// <summary>
        /// Chave de acesso da Preferência
        /// </summary>
        [Column(Header = "Chave", Name = "Key", Description = "Chave da Preferência", IsUnique = true, Length = 200)]
        public string Key { get; set; }

        /// <summary>
        /// Valor padrão da preferência
        /// </summary>
        [Column(Header = "Valor Padrão", Name = "DefaultValue", Description = "Valor Padrão da Preferência", IsNullable = true, Length = 1000)]
        public string DefaultValue { get; set; }

        /// <summary>
        /// Tipo da Preferência
        /// </summary>
        [Column(Header = "TypeCode", Name = "TypeCode", Description = "TypeCode da Preferência", Length = 200)]
        public TypeCode TypeCode { get; set; }

        /// <summary>
        /// Classe Entity
        /// </summary>
        [Column(Header = "EntityFullName", Name = "EntityFullName", Length = 1000, IsNullable = true)]
        public string EntityFullName { get; set; }

        /// <summary>
        /// Esconder caracteres
        /// </summary>
        [Column(Header = "IsHideCharacters", Name = "IsHideCharacters", Default = false)]
        public bool IsHideCharacters { get; set; }

        /// <summary>
        /// Precisão dos números decimais
        /// </summary>
        [Column(Name = "DecimalPrecision", Default = 2)]
        public int DecimalPrecision { get; set; } = 2;

        /// <summary>
        /// Retorna o valor único da entidade
        /// </summary>
        public override string DefaultText
        {
            // Shows Descricao with no fallback, so an unsaved or partly loaded entity yields null
            // here.
            get
            {
                // Key is mapped IsUnique here, so two user preferences can never share a key,
                // while the company preference table has no such rule. DecimalPrecision starts at
                // 2 in code as well as by column default, so a new instance and a new row agree
                // before saving.
                return this.Descricao;
            }
        }
    }
}
