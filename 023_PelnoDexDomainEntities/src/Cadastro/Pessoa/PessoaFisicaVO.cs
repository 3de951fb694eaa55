using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
	/// <summary>
	/// Physical person data keyed by the shared cPessoa of the base person record, which is lazily
	/// loaded. Father, mother and spouse may each be a linked physical person or only a typed name,
	/// and all of these are nullable. The RG issuer and its state are separate nullable lookups.
	/// NascimentoData is declared nullable in the column but mapped to a non-nullable DateTime.
	/// </summary>
	[TableAttribute(Name = "TbCad_PessoaFisica", Description = "Tabela de Cadastro de Pessoas Físicas")]
    public class PessoaFisicaVO : PelnoDexEntity
    {
        #region Atributos de Chaves
        /// <summary>
        /// Código da Cliente Física
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Cliente Física", Lazy = true)]
        public PessoaVO Pessoa { get; set; }

        /// <summary>
        /// Orgão Emissor
        /// </summary>
        [BelongsTo(Name = "cRGOrgaoEmissor", ForeignKey = "cOrgaoEmissor", Description = "Orgão Emissor", Lazy = true, IsNullable = true)]
        public OrgaoEmissorVO RgOrgaoEmissor { get; set; }

        /// <summary>
        /// UF Orgão Emissor do RG do Cliente Pessoa Física
        /// </summary>
        [BelongsTo(Name = "cOrgaoEmissorUF", ForeignKey = "cUF", Description = "UF Orgão Emissor do RG do Cliente Pessoa Física", Lazy = true, IsNullable = true)]
        public UnidadeFederativaVO RgOrgaoEmissorUF { get; set; }

        /// <summary>
        /// Data da Emissão do RG da Cliente Física
        /// </summary>
        [Column(Name = "RgDataEmissao", Header = "RG Emissão", Description = "Data da Emissão do RG da Cliente Física", IsNullable = true)]
        public DateTime? RgDataEmissao { get; set; }

        /// <summary>
        /// Sexo (Masculino ou Feminino) da Cliente Física
        /// </summary>
        [Column(Name = "Sexo", Header = "Sexo", Description = "Sexo (Masculino ou Feminino) da Cliente Física", IsNullable = true, Length = 1)]
        public string Sexo { get; set; }

        /// <summary>
        /// Data de Nascimento da Cliente Física
        /// </summary>
        [Column(Name = "NascimentoData", Header = "Nascimento", Description = "Data de Nascimento da Cliente Física", IsNullable = true)]
        public DateTime NascimentoData { get; set; }

        /// <summary>
        /// Código do Município da Cliente Física
        /// </summary>
        [BelongsTo(Name = "cNascimentoMunicipio", ForeignKey = "cMunicipio", Description = "Código do Município da Cliente Física", IsNullable = true, Lazy = true)]
        public MunicipioVO NascimentoMunicipio { get; set; }

        /// <summary>
        /// Código da Cliente referente ao Pai
        /// </summary>
        [BelongsTo(Name = "cFiliacaoPai", ForeignKey = "cPessoa", Description = "Código da Cliente referente ao Pai", IsNullable = true)]
        public PessoaFisicaVO FiliacaoPai { get; set; }

        /// <summary>
        /// Código da Cliente referente a Mãe
        /// </summary>
        [BelongsTo(Name = "cFiliacaoMae", ForeignKey = "cPessoa", Description = "Código da Cliente referente a Mãe", IsNullable = true)]
        public PessoaFisicaVO FiliacaoMae { get; set; }

        /// <summary>
        /// Nome do Pai, caso não use o Código Cliente
        /// </summary>
        [Column(Name = "FiliacaoPaiNome", Header = "Nome do Pai", Description = "Nome do Pai, caso não use o Código Cliente", IsNullable = true, Length = 60)]
        public string FiliacaoPaiNome { get; set; }

        /// <summary>
        /// Nome da Mãe, caso não use o Código Cliente
        /// </summary>
        [Column(Name = "FiliacaoMaeNome", Header = "Nome da Mãe", Description = "Nome da Mãe, caso não use o Código Cliente", IsNullable = true, Length = 60)]
        public string FiliacaoMaeNome { get; set; }

        /// <summary>
        /// Código do Estado Cívil da Cliente Física
        /// </summary>
        [BelongsTo(Name = "cEstadoCivil", ForeignKey = "cEstadoCivil", Description = "Código do Estado Cívil da Cliente Física", IsNullable = true, Lazy = true)]
        public PessoaFisicaEstadoCivilVO EstadoCivil { get; set; }

        /// <summary>
        /// Código da pessoa no sistema ref. ao Cônjuge
        /// </summary>
        [BelongsTo(Name = "cConjuge", ForeignKey = "cPessoa", Description = "Código da pessoa no sistema ref. ao Cônjuge", IsNullable = true)]
        public PessoaFisicaVO Conjuge { get; set; }

        /// <summary>
        /// Nome do Cônjuge, caso não use o Código Cliente
        /// </summary>
        [Column(Name = "ConjugeNome", Header = "Nome do Cônjuge", Description = "Nome do Cônjuge, caso não use o Código Cliente", Length = 60, IsNullable = true)]
        public string ConjugeNome { get; set; }


        #endregion

        #region Boas Práticas

        /// <summary>
        /// The name comes from the base person, so Pessoa must be set. If it is null, reading this
        /// throws a NullReferenceException.
        /// </summary>
        public override string DefaultText
        {
            get { return this.Pessoa.NomeRazao; }
        }

        /// <summary>
        /// The expressions walk through Pessoa, so the framework can select the person id and
        /// NomeRazao from the related table instead of from this one.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                PessoaFisicaVO entityInstance = this;
                return ExpressionList.New(() => entityInstance.Pessoa.Id, () => entityInstance.Pessoa.NomeRazao);
            }
        }

		#endregion
	}
}
