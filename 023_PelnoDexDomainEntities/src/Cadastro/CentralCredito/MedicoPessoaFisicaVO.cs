/*
 * Maps a physical-person doctor to TbCad_Medico. It holds a unique, required link to
 * PessoaFisicaVO, an optional CRM number, specialty and CRM state, and an Inativo flag. Display
 * text is the person's NomeRazao, with the base text as fallback. MedicoPessoaFisicaVW reuses all
 * of these mappings for a view.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.CentralCredito
{
    [Table(
        Name = "TbCad_Medico",
        Description = "Tabela de Cadastro de Médicos Pessoa Física"
    )]
    public class MedicoPessoaFisicaVO : PelnoDexEntity
    {
        #region Propriedades

        /// <summary>
        /// The setter is protected, so only this class or a subclass such as MedicoPessoaFisicaVW
        /// can assign Id from code.
        /// </summary>
        [IncrementalKey()]
        [Column(
            Name = "cMedico",
            Header = "Código",
            Description = "Código do Médico"
        )]
        public double? Id { get; protected set; }

        [BelongsTo(
            Name = "cPessoa",
            ForeignKey = "cPessoa",
            Description = "Código da Pessoa Física",
            IsNullable = false,
            IsUnique = true,
            Lazy = true
        )]
        public PessoaFisicaVO PessoaFisica { get; set; }

        [Column(
            Name = "CRM",
            Header = "CRM",
            Description = "CRM",
            IsNullable = true
        )]
        public String CRM { get; set; }

        [Column(
            Name = "Especialidade",
            Header = "Especialidade",
            Description = "Especialidade",
            IsNullable = true
        )]
        public String Especialidade { get; set; }

        /// <summary>
        /// The stored column is cCRMUnidadeFederativa while the referenced key is cUF. Name and
        /// ForeignKey differ here, unlike most links in these entities.
        /// </summary>
        [BelongsTo(
            Name = "cCRMUnidadeFederativa",
            ForeignKey = "cUF",
            Description = "UF do CRM",
            IsNullable = true
        )]
        public UnidadeFederativaVO CRMUnidadeFederativa { get; set; }

        /// <summary>
        /// This flag is named Inativo without the Is prefix that AtendimentoSituacaoVO uses, and it
        /// carries no Index.
        /// </summary>
        [Column(
            Name = "Inativo",
            Header = "Inativo",
            Default = false
        )]
        public Boolean Inativo { get; set; }


        #endregion Propriedades

        #region Metodos

        /// <summary>
        /// The ?. chain returns the base text when PessoaFisica, its Pessoa, or NomeRazao is null.
        /// </summary>
        public override String DefaultText => PessoaFisica?.Pessoa?.NomeRazao ?? base.DefaultText;

        public override IEnumerable<Expression<Func<Object>>> DefaultTextExpressions
        {
            get
            {
                // Expression trees reject ?., so the expression path PessoaFisica.Pessoa.NomeRazao
                // is written without the null checks that DefaultText has.
                MedicoPessoaFisicaVO entityInstance = this;

                return Veltatec.Data.Framework.Criteria.ExpressionList.New<Func<Object>>(
                    () => entityInstance.Id,
                    () => entityInstance.PessoaFisica.Pessoa.NomeRazao
                );
            }
        }

        #endregion Metodos
    }
}
