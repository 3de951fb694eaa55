/*
 * Maps a telecommunication product entry to TbOpr_TelecomunicacaoProduto: a description, a unit, a
 * unit price, a CFOP, and an optional CST with a rate for each of ICMS, PIS and COFINS. Descricao
 * also serves as the entry's display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Telecomunicacao
{
    [Table("TbOpr_TelecomunicacaoProduto", Description = "Tabela de Produto de Notas Fiscais de Telecomunicação")]
    public class TelecomunicacaoProdutoVO : PelnoDexEntity
    {
        /// <summary>
        /// The protected setter keeps code outside this class and its subclasses from assigning the
        /// code.
        /// </summary>
        [IncrementalKey]
        [Column("cTelecomunicacaoProduto", Header = "Código")]
        public double? Id { get; protected set; }

        [Column("Descricao", Header = "Descrição", Length = 500)]
        public string Descricao { get; set; }

        [BelongsTo("cProdutoUnidade", ForeignKey = "cProdutoUnidade", Description = "Código da Unidade do Produto")]
        public ProdutoUnidadeVO ProdutoUnidade { get; set; }

        /// <summary>
        /// Precision 15 with Scale 10 allows five integer digits, for example 12345.0123456789.
        /// </summary>
        [Column("ValorUnitario", Header = "Valor Unitário", Precision = 15, Scale = 10)]
        public decimal ValorUnitario { get; set; }

        [BelongsTo("cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        [BelongsTo("cCstIcms", ForeignKey = "cCstIcms", IsNullable = true)]
        public EfdCstIcmsVO CstIcms { get; set; }

        /// <summary>
        /// The rates default to 0 in their columns, and each CST reference is nullable, so a
        /// product can carry a rate with no CST.
        /// </summary>
        [Column("AliquotaIcms", Header = "AliquotaDebitoIcmsEntrada", Default = 0)]
        public decimal AliquotaIcms { get; set; }

        [BelongsTo("cCstPis", ForeignKey = "cCstPis", IsNullable = true)]
        public EfdCstPisVO CstPis { get; set; }

        [Column("AliquotaPis", Header = "AliquotaPisEntrada", Default = 0)]
        public decimal AliquotaPis { get; set; }

        [BelongsTo("cCstCofins", ForeignKey = "cCstCofins", IsNullable = true)]
        public EfdCstCofinsVO CstCofins { get; set; }

        [Column("AliquotaCofins", Header = "AliquotaCofinsEntrada", Default = 0)]
        public decimal AliquotaCofins { get; set; }

        /// <summary>
        /// Returns null when Descricao is unset.
        /// </summary>
        public override string DefaultText => Descricao;
    }
}
