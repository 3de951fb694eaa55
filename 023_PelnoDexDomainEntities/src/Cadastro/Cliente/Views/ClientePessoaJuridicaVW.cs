/*
 * Maps a view named VwCad_ClientePessoaJuridica, whose SQL is given by the resource
 * View.VwCad_ClientePessoaJuridica.sql. It keeps every column of ClientePessoaJuridicaVO and adds
 * lazy address, phone and e-mail links plus a blocked flag.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using System;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Cliente.Views
{
    [Table(Name = "VwCad_ClientePessoaJuridica", Description = "View de Cadastro de Clientes PJ", IsView = true, Resource = "View.VwCad_ClientePessoaJuridica.sql")]
    public class ClientePessoaJuridicaVW : ClientePessoaJuridicaVO
    {
        [BelongsTo(Name = "Endereco", ForeignKey = "cEndereco", Description = "Código do Endereço", IsNullable = true, Lazy = true)]
        public PessoaEnderecoVO Endereco { get; set; }

        [BelongsTo(Name = "Fone", ForeignKey = "cFone", Description = "Código do Fone", IsNullable = true, Lazy = true)]
        public PessoaFoneVO Fone { get; set; }

        [BelongsTo(Name = "Email", ForeignKey = "cEmail", IsNullable = true, Lazy = true)]
        public PessoaEmailVO Email { get; set; }


        /// <summary>
        /// The property name IsBloqueado differs from the column name Bloqueado, and no Default is
        /// declared.
        /// </summary>
        [Column(Name = "Bloqueado", Header = "Bloqueado?")]
        public bool IsBloqueado { get; set; }
    }
}
