/*
 * Maps a supplier row to its legal-person data, an optional segment and type, a daily interest
 * rate and two flags. The table is marked IsNotDefinition, so this class reads and writes rows of
 * a table it does not define. Its display text is the linked person's name.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.Domain.Entities.Cadastro.Fornecedor
{
    /// <summary>
    /// The supplier row seen through its person's Jurídica data; same table as FornecedorVO.
    /// </summary>
    [Table(Name = "TbCad_Fornecedor", Description = "Cadastro de Fornecedores Pessoa Jurídica", IsNotDefinition = true)]
    public class FornecedorPessoaJuridicaVO : PelnoDexEntity
    {
        [IncrementalKey, Column(Name = "cFornecedor", Header = "Código", Description = "Código do Fornecedor")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Required and unique, so each legal person can back at most one supplier row through
        /// cPessoa.
        /// </summary>
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa Jurídica", IsNullable = false, IsUnique = true, Lazy = true)]
        public PessoaJuridicaVO PessoaJuridica { get; set; }

        [BelongsTo(Name = "cFornecedorSegmento", ForeignKey = "cFornecedorSegmento", Description = "Código do Segmento do Fornecedor", IsNullable = true, Lazy = true)]
        public FornecedorSegmentoVO Segmento { get; set; }

        [BelongsTo(Name = "cFornecedorTipo", ForeignKey = "cFornecedorTipo", Description = "Código do Tipo do Fornecedor", IsNullable = true, Lazy = true)]
        public FornecedorTipoVO Tipo { get; set; }

        /// <summary>
        /// Precision 15 and scale 5 keep five decimal places, so a daily rate such as 0.03333 is
        /// stored without rounding.
        /// </summary>
        [Column(Name = "Juros", Header = "Juros Diário (%)", Description = "Percentual de Juros Diário do Fornecedor", Precision = 15, Scale = 5, Default = 0)]
        public decimal Juros { get; set; }

        [Column(Name = "Inativo", Header = "Inativo", Default = false)]
        public bool Inativo { get; set; }

        [Column(Name = "IsNaoConsiderarReferenciaTendoEan", Header = "Não considerar referência tendo EAN?", Default = false)]
        public bool IsNaoConsiderarReferenciaTendoEan { get; set; }

        /// <summary>
        /// Walks PessoaJuridica, then Pessoa, then NomeRazao; if any step is null, the base text is
        /// used instead.
        /// </summary>
        public override string DefaultText => PessoaJuridica?.Pessoa?.NomeRazao ?? base.DefaultText;
    }
}
