using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using System;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Sistema.Parametros
{
    /// <summary>
    /// Classe que representa a tabela de preferências do Empresa
    /// </summary>
    [Table(Name = "TbSys_EmpresaParametro", Description = "Tabela de Cadastro de Preferências de Empresa")]
    public class EmpresaParametroVO : PelnoDexEntity, IParametroVO
    {
        /// <summary>
        /// Identificador único
        /// </summary>
        [IncrementalKey]
        [Column(Header = "Código", Name = "cEmpresaParametro", Description = "Código da Preferência")]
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
        [Column(Header = "Chave", Name = "Key", Description = "Chave da Preferência", Length = 200)]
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
            // Shows Descricao with no fallback, so an entity with no description yields null here.
            get
            {
                // Descricao is mapped as non-nullable with Length 200, so longer text will not fit
                // the column. Key is not marked IsUnique on this table, unlike the user preference
                // table.
                return this.Descricao;
            }
        }
    }
}
