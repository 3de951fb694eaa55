using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Fornecedor
{
    /// <summary>
    /// Main supplier record. Like the customer, each supplier wraps exactly one person row; the
    /// daily interest rate is copied to the payables of that person.
    /// </summary>
    [Table(Name = "TbCad_Fornecedor", Description = "Tabela de Cadastro de Fornecedores")]
    public class FornecedorVO : PelnoDexEntity
    {
        [IncrementalKey, Column(Name = "cFornecedor", Header = "Código", Description = "Código do Fornecedor")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa do Fornecedor", IsNullable = false, IsUnique = true, Lazy = true)]
        public PessoaVO Pessoa { get; set; }

        [BelongsTo(Name = "cFornecedorSegmento", ForeignKey = "cFornecedorSegmento", Description = "Código do Segmento do Fornecedor", IsNullable = true)]
        public FornecedorSegmentoVO Segmento { get; set; }

        [BelongsTo(Name = "cFornecedorTipo", ForeignKey = "cFornecedorTipo", Description = "Código do Tipo do Fornecedor", IsNullable = true)]
        public FornecedorTipoVO Tipo { get; set; }

        [Column(Name = "Juros", Header = "Juros Diário (%)", Description = "Percentual de Juros Diário do Fornecedor", Precision = 15, Scale = 5, Default = 0)]
        public decimal Juros { get; set; }

        [Index, Column(Name = "Inativo", Header = "Inativo", Default = false)]
        public bool Inativo { get; set; }

        /// <summary>
        /// When set, an invoice item of this supplier that has an EAN is matched by the EAN only,
        /// not by the supplier's own product reference.
        /// </summary>
        [Column(Name = "IsNaoConsiderarReferenciaTendoEan", Header = "Não considerar referência tendo EAN?", Default = false)]
        public bool IsNaoConsiderarReferenciaTendoEan { get; set; }

        public override string DefaultText => Pessoa?.NomeRazao ?? base.DefaultText;

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                var entityInstance = this;
                return (ICollection<Expression<Func<object>>>)ExpressionList.New(
                    () => entityInstance.Id,
                    () => entityInstance.Pessoa.NomeRazao);
            }
        }
    }
}
