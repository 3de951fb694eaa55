/*
 * Records a SAFE release in TbEgn_LiberacaoSafe. It pairs a password with a counter-password for a
 * user and a client at a given moment. It has no validity window and no contract link, and
 * identifies the client mainly by CPF/CNPJ because the client link itself is optional.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Base.Utils;

namespace PelnoDex.Domain.Entities.Operacao.Calsalio
{
    [Table(Name = "TbEgn_LiberacaoSafe", Description = "Tabela de Liberação SAFE")]
    public class LiberacaoSafeVO : PelnoDexEntity
    {


        [IncrementalKey]
        [Column(Name = "cLiberacaoSafe", Header = "Código", Description = "Código da Operação")]
        public double? Id { get; protected set; }



        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código da Usuario")]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "UsuarioLogin", Header = "Usuario Login", Description = "Usuario Login")]
        public string UsuarioLogin { get; set; }

        /// <summary>
        /// Senha and ContraSenha are stored in the same row, so each pair is kept together with its
        /// user, client and timestamp.
        /// </summary>
        [Column(Name = "Senha", Header = "Senha", Description = "Senha")]
        public string Senha { get; set; }

        [Column(Name = "ContraSenha", Header = "Contra Senha", Description = "Contra Senha")]
        public string ContraSenha { get; set; }



        /// <summary>
        /// The client link is nullable.
        /// </summary>
        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Código do Cliente", IsNullable = true)]
        public ClienteVO Cliente { get; set; }

        /// <summary>
        /// IsNullable = false makes the document number required. It is capped at 14 characters,
        /// enough for an unpunctuated CNPJ.
        /// </summary>
        [Column(Name = "CpfCnpj", Header = "CPF/CNPJ", Description = "CPF ou CNPJ da Cliente", IsNullable = false, Length = 14)]
        public string CpfCnpj { get; set; }



        [Column(Name = "Data", Header = "Data", Description = "Data", IsOnlyDatePart = false)]
        public System.DateTime Data { get; set; }

    }
}
