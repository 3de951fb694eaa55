using Newtonsoft.Json;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Sistema.Empresa
{
    /// <summary>
    /// One row per change to a company preference, keeping the values before and after as JSON
    /// text, so the history can be shown without the preference rows themselves.
    /// </summary>
    [Table(Name = BaseVO.PrefixoTabela + "Cad_EmpresaParametroLog", Description = "Tabela de Preferências de Empresa")]
    public class EmpresaParametroLogVO : PelnoDexEntity
    {
        /// <summary>
        /// Gets or sets o código do log da preferência da empresa
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cEmpresaParametroLog", Header = "Código", Description = "Código do Log da Preferência")]
        public double? Id { get; set; }

        /// <summary>
        /// Company, menu and user are plain references, not key parts; the row is identified only
        /// by the incremental Id.
        /// </summary>
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cMenu", ForeignKey = "cMenu", Description = "Código do Menu")]
        public MenuVO Menu { get; set; }

        /// <summary>
        /// Maps the column cUsuarioAlteracao onto the foreign key cUsuario, so the column name here
        /// differs from the key name in the user table.
        /// </summary>
        [BelongsTo(Name = "cUsuarioAlteracao", ForeignKey = "cUsuario", Description = "Código do Usuário Alteração")]
        public UsuarioVO UsuarioAlteracao { get; set; }

        /// <summary>
        /// Gets or sets a data e hora da alteração da preferência
        /// </summary>
        [Column(Name = "DataHoraAlteracao", Header = "Data Alteração", Description = "Data da Alteração da Preferência", IsNullable = false, IsOnlyDatePart = false)]
        public DateTime DataHoraAlteracao { get; set; }

        /// <summary>
        /// Gets or sets o json do log de alteração da preferência
        /// </summary>
        [Column(Name = "AnteriorJson", Header = "Json Anterior", Description = "Json da Alteração da Preferência", IsMax = true)]
        public string AnteriorJson { get; set; }

        /// <summary>
        /// Gets or sets o json do log de alteração da preferência
        /// </summary>
        [Column(Name = "AlteracaoJson", Header = "Json Alteracao", Description = "Json da Alteração da Preferência", IsMax = true)]
        public string AlteracaoJson { get; set; }
    }
}
