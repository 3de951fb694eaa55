/*
 * Maps a person record, either an individual or a company, to the TbCad_Pessoa table. Attributes
 * declare each column's name, header, length, nullability and default, and which columns are
 * indexed. The class holds data only. Its computed members choose the display text and the member
 * expressions behind it, and PessoaVW overrides those expressions.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.Pessoa;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
    /// <summary>
    /// The unique named index covers CpfCnpj and IeProdutor together, so no two rows may share the
    /// same pair, while one CPF/CNPJ may repeat with a different producer IE.
    /// </summary>
    [Table(Name = "TbCad_Pessoa", Description = "Cadastro de Pessoas")]
    [NamedIndex(Name = "IDX_CpfCnpj_IeProdutor_CUSTOM_UNIQUE_INDEX", Fields = "CpfCnpj, IeProdutor", IsUnique = true)]
    public class PessoaVO : PelnoDexEntity
    {
        #region Constantes

        /// <summary>
        /// One-letter codes for TipoPessoa, whose column length of 1 fits them: F for an individual
        /// and J for a company, per that column's description.
        /// </summary>
        public const string PESSOA_FISICA = "F";
        public const string PESSOA_JURIDICA = "J";

        #endregion

        #region Propriedades

        /// <summary>
        /// Key marked as incremental and typed as a nullable double, so it holds no value until one
        /// is set.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cPessoa", Header = "Código", Description = "Código da Cliente")]
        public double? Id { get; set; }

        [Index]
        [Column(Name = "NomeRazao", Header = "Nome/Razão", IsNullable = false, Description = "Nome ou Razão Social da Cliente", Length = 150)]
        public string NomeRazao { get; set; }

        [Index]
        [Column(Name = "ApelidoFantasia", Header = "Apelido/Fantasia", IsNullable = true, Description = "Apelido ou Fantasia da Cliente", Length = 150)]
        public string ApelidoFantasia { get; set; }

        /// <summary>
        /// A length of 14 fits a CNPJ's 14 digits without punctuation and a CPF's 11, but not
        /// either number in punctuated form.
        /// </summary>
        [Column(Name = "CpfCnpj", Header = "CPF/CNPJ", IsNullable = false, Description = "CPF ou CNPJ da Cliente", Length = 14)]
        public string CpfCnpj { get; set; }

        [Index]
        [Column(Name = "RgIe", Header = "RG/IE", IsNullable = false, Description = "RG ou Inscrição Estadual da Cliente", Length = 20)]
        public string RgIe { get; set; }

        [Index]
        [Column(Name = "IeProdutor", Header = "IE Produtor", IsNullable = true, Length = 20)]
        public string IeProdutor { get; set; }

        [Index]
        [Column(Name = "TipoPessoa", Header = "Tipo Cliente", Description = "Tipo da Cliente (Física ou Jurídica)", Length = 1)]
        public string TipoPessoa { get; set; }

        [Column(Name = "DataInclusao", Header = "Data Inclusão", Description = "Data da Inclusão do Cadastro", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime DataInclusao { get; set; }

        [Column(Name = "DataAlteracao", Header = "Data Alteração", Description = "Data da Alteração do Cadastro", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime? DataAlteracao { get; set; }

        [Column(Name = "SituacaoReceita", Header = "Situação na Receita?", Description = "Situação na Receita Federal", IsNullable = true)]
        public string SituacaoReceita { get; set; }

        /// <summary>
        /// Rows stored without a value for this column take PessoaIndicadorIeEnum.NaoContribuinte
        /// as the default.
        /// </summary>
        [Column(Name = "IndicadorIe", Header = "Indicador da IE", Description = "Indicador da IE do destinatário", Default = PessoaIndicadorIeEnum.NaoContribuinte)]
        public PessoaIndicadorIeEnum IndicadorIe { get; set; }

        /// <summary>
        /// Defaults to false, so a newly stored person is active unless this is set.
        /// </summary>
        [Column(Name = "Inativo", Header = "Inativo", Default = false)]
        public bool Inativo { get; set; }

        [Column(Name = "IdEstrangeiro", Header = "ID Estrangeiro", IsNullable = true, Length = 20)]
        public string IdEstrangeiro { get; set; }
        #endregion

        #region Campos calculados
        /// <summary>
        /// Display text is the name or company name, and when NomeRazao is null it falls back to
        /// the base entity's text.
        /// </summary>
        public override string DefaultText => NomeRazao ?? base.DefaultText;

        /// <summary>
        /// Lists Id and NomeRazao as the members behind the default text, and PessoaVW replaces
        /// this list with a longer one.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions => new Expression<Func<object>>[]
        {
                () => Id,
                () => NomeRazao,
        };
        #endregion
    }
}
