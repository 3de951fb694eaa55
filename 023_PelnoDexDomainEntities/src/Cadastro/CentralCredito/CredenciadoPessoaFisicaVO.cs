/*
 * Reads TbCad_Credenciado through the same cCredenciado and cPessoa columns as CredenciadoVO, but
 * types the person link as PessoaFisicaVO. The table attribute sets IsNotDefinition = true here,
 * while CredenciadoVO uses the same table name without it.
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
        Description = "Tabela de Cadastro de Credenciados Pessoa Física"
    )]
    public class CredenciadoPessoaFisicaVO : PelnoDexEntity, ICredenciadoVO
    {
        #region Propriedades

        [IncrementalKey()]
        [Column(
            Name = "cCredenciado",
            Header = "Código",
            Description = "Código do Credenciado"
        )]
        public double? Id { get; set; }

        [BelongsTo(
            Name = "cPessoa",
            ForeignKey = "cPessoa",
            Description = "Código da Cliente",
            IsNullable = false,
            IsUnique = true,
            Lazy = true
        )]
        public PessoaFisicaVO PessoaFisica { get; set; }

        #endregion Propriedades

        #region Metodos

        /// <summary>
        /// No null checks are made. PessoaFisica and its Pessoa must both be loaded before this is
        /// read, or the access throws NullReferenceException.
        /// </summary>
        public override String DefaultText => PessoaFisica.Pessoa.NomeRazao;

        #endregion Metodos
    }
}
