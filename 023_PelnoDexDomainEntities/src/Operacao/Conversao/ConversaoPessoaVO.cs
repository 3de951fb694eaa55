/*
 * Records the conversion of one person to a destination string, together with the user who made it
 * and when. Optional fields track a later edit. The conversion fields are mapped as non-nullable,
 * the edit time and editing user are nullable, and the boolean IsEditado carries the "Editado?"
 * column.
 */
using Newtonsoft.Json;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using System.Data;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro;

namespace PelnoDex.Domain.Entities.Operacao.Conversao
{
    [Table(Name = "TbOpr_ConversaoPessoa", Description = "Tabela de Conversão de Pessoa")]
    public class ConversaoPessoaVO : PelnoDexEntity
    {
        #region IKeyHolder

        [IncrementalKey]
        [Column(Name = "cConversao", Header = "Código", Description = "Código do Conversão")]
        
        public Nullable<double> Id { get; set; }

        #endregion

        #region Membros

        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa", IsNullable = false)]
        
        public PessoaVO Pessoa { get; set; }

        /// <summary>
        /// Required, up to 20 characters.
        /// </summary>
        [Column(Name = "Destino", Header = "Destino", IsNullable = false, Description = "Origem e Destino de Pessoa", Length = 20)]
        
        public string Destino { get; set; }

        /// <summary>
        /// Stored as a full date and time (IsOnlyDatePart = false), as DataHoraEdicao is too.
        /// </summary>
        [Column(Name = "DataHoraConversao", Header = "Data/Hora Conversão", Description = "Data/Hora Conversão", DbType = DbType.DateTime, IsOnlyDatePart = false, IsNullable = false)]
        
        public DateTime DataHoraConversao { get; set; }

        /// <summary>
        /// Both user references point to the cUsuario key through different columns:
        /// cUsuarioConversao for the converting user and cUsuarioEdicao for the editor.
        /// </summary>
        [BelongsTo(Name = "cUsuarioConversao", ForeignKey = "cUsuario", Description = "Código do Usuario Conversão", IsNullable = false)]
        
        public UsuarioVO UsuarioConversao { get; set; }

        [Column(Name = "DataHoraEdicao", Header = "Data/Hora Edição", Description = "Data/Hora Edição", DbType = DbType.DateTime, IsOnlyDatePart = false, IsNullable = true)]
        
        public Nullable<DateTime> DataHoraEdicao { get; set; }

        [BelongsTo(Name = "cUsuarioEdicao", ForeignKey = "cUsuario", Description = "Código do Usuario Edição", IsNullable = true)]
        
        public UsuarioVO UsuarioEdicao { get; set; }

        [Column(Name = "IsEditado", Header = "Editado?", IsNullable = true, Default = false)]
        
        public bool IsEditado { get; set; }

        #endregion
    }
}
