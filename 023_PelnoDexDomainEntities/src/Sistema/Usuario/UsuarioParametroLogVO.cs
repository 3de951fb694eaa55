using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using System;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Sistema.Usuario
{
    /// <summary>
    /// Classe que representa a tabela de preferências log do usuário
    /// </summary>
    [Table(Name = "TbCad_UsuarioParametroLog", Description = "Tabela de Preferências de Usuário")]
    public class UsuarioParametroLogVO : PelnoDexEntity
    {
        /// <summary>
        /// Identificador único
        /// </summary>
        [Column(Header = "Código", Name = "cUsuarioParametroLog", Description = "Código do Log da Preferência")]
        [IncrementalKey()]
        public double? Id { get; set; }

        /// <summary>
        /// Usuario
        /// </summary>
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// Menu
        /// </summary>
        [BelongsTo(Name = "cMenu", ForeignKey = "cMenu", Description = "Código do Menu")]
        public MenuVO Menu { get; set; }

        /// <summary>
        /// Usuário da alteração
        /// </summary>
        [BelongsTo(Name = "cUsuarioAlteracao", ForeignKey = "cUsuario", Description = "Código da Usuário Alteração")]
        public UsuarioVO UsuarioAlteracao { get; set; }

        /// <summary>
        /// Registro de Alteração
        /// </summary>
        [Column(Header = "Data Alteração", Name = "DataHoraAlteracao", Description = "Data da Alteração da Preferência", IsOnlyDatePart = false, IsNullable = false)]
        public DateTime DataHoraAlteracao { get; set; }

        /// <summary>
        /// Json anterior
        /// </summary>
        [Column(Header = "Json Anterior", Name = "AnteriorJson", Description = "Json da Alteração da Preferência", IsMax = true)]
        public string AnteriorJson { get; set; }

        /// <summary>
        /// Json da alteração
        /// </summary>
        [Column(Header = "Json Alteracao", Name = "AlteracaoJson", Description = "Json da Alteração da Preferência", IsMax = true)]
        public string AlteracaoJson { get; set; }
    }
}
