/*
 * Reads TbCad_Credenciado through the same cCredenciado and cPessoa columns as CredenciadoVO, but
 * types the person link as PessoaJuridicaVO. Its table attribute sets IsNotDefinition = true, as
 * the physical-person variant does.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.CentralCredito
{
    [Table(
        Name = "TbCad_Credenciado",
        IsNotDefinition = true,
        Description = "Tabela de Cadastro de Credenciados Pessoa Jurídica"
    )]
    public class CredenciadoPessoaJuridicaVO : PelnoDexEntity, ICredenciadoVO
    {
        #region Propriedades

        [IncrementalKey()]
        [Column(
            Name = "cCredenciado",
            Header = "Código",
            Description = "Código do Credenciado"
        )]
        public double? Id { get; set; }

        /// <summary>
        /// This link omits IsUnique, which the CredenciadoVO and CredenciadoPessoaFisicaVO mappings
        /// of cPessoa both set.
        /// </summary>
        [BelongsTo(
            Name = "cPessoa",
            ForeignKey = "cPessoa",
            Description = "Código da Cliente",
            IsNullable = false,
            Lazy = true
        )]
        public PessoaJuridicaVO PessoaJuridica { get; set; }

        #endregion Propriedades

        #region Metodos

        /// <summary>
        /// No null checks are made. PessoaJuridica and its Pessoa must both be set, or the access
        /// throws NullReferenceException.
        /// </summary>
        public override String DefaultText => PessoaJuridica.Pessoa.NomeRazao;

        #endregion Metodos
    }
}
