/*
 * Records a password request in TbEgn_SolicitacaoSenha: an auto-numbered row that ties a user
 * reference to the login text and password string given, with the full date and time of the
 * request.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Operacao.Calsalio
{
    [Table(Name = "TbEgn_SolicitacaoSenha", Description = "Tabela de Solicitação de Senhas")]
    public class SolicitacaoSenhaVO : PelnoDexEntity
    {

        /// <summary>
        /// Marked IncrementalKey with a protected setter, so only this class or a subclass can
        /// assign it. A new instance starts with null.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cSolicitacaoSenha", Header = "Código", Description = "Código da Operação")]
        public double? Id { get; protected set; }
        
        [BelongsTo(Name = "cUsuario",
                   ForeignKey = "cUsuario",
                   Description = "Código da Usuario")]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "UsuarioLogin", Header = "Usuario Login", Description = "Usuario Login")]
        public string UsuarioLogin { get; set; }

        [Column(Name = "Senha", Header = "Senha", Description = "Senha")]
        public string Senha { get; set; }

        [Column(Name = "Data", Header = "Data", Description = "Data", IsOnlyDatePart = false)]
        public DateTime Data { get; set; }

    }
}
