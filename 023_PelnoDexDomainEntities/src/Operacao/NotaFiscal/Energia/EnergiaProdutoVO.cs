/*
 * Describes an energy product as a mapped record: its description, unit, unit value and CFOP, plus
 * optional CST references for ICMS, PIS and COFINS, each paired with a rate that defaults to zero.
 * The attributes carry the table and column mapping, and the only behaviour is DefaultText, which
 * shows the description.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Energia
{
    [TableAttribute(Name = "TbOpr_EnergiaProduto", Description = "Tabela de Produto de Notas Fiscais de Energia")]
    public class EnergiaProdutoVO : PelnoDexEntity
    {
        #region Propriedades

        /// <summary>
        /// Incremental key with a protected setter, so outside code can read it but not assign it;
        /// being a nullable double, it is null until a value is given.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cEnergiaProduto", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Length = 500)]
        public string Descricao { get; set; }

        [BelongsTo(Name = "cProdutoUnidade", ForeignKey = "cProdutoUnidade", Description = "Código da Unidade do Produto")]
        public ProdutoUnidadeVO ProdutoUnidade { get; set; }

        /// <summary>
        /// Stored with scale 10, so a unit price keeps up to ten decimal places.
        /// </summary>
        [Column(Name = "ValorUnitario", Header = "Valor Unitário", Precision = 15, Scale = 10)]
        public decimal ValorUnitario { get; set; }

        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        /// <summary>
        /// Marked nullable, as are the PIS and COFINS CST references below, so a product may have
        /// no CST for any of the three taxes.
        /// </summary>
        [BelongsTo(Name = "cCstIcms", ForeignKey = "cCstIcms", IsNullable = true)]
        public EfdCstIcmsVO CstIcms { get; set; }

        [Column(Name = "AliquotaIcms", Header = "AliquotaDebitoIcmsEntrada", Default = 0)]
        public decimal AliquotaIcms { get; set; }

        [BelongsTo(Name = "cCstPis", ForeignKey = "cCstPis", IsNullable = true)]
        public EfdCstPisVO CstPis { get; set; }

        [Column(Name = "AliquotaPis", Header = "AliquotaPisEntrada", Default = 0)]
        public decimal AliquotaPis { get; set; }

        [BelongsTo(Name = "cCstCofins", ForeignKey = "cCstCofins", IsNullable = true)]
        public EfdCstCofinsVO CstCofins { get; set; }

        [Column(Name = "AliquotaCofins", Header = "AliquotaCofinsEntrada", Default = 0)]
        public decimal AliquotaCofins { get; set; }
        #endregion

        #region Métodos

        /// <summary>
        /// Returns Descricao as the entity's display text, so a null or empty description gives a
        /// null or empty display text.
        /// </summary>
        public override string DefaultText
        {
            get
            {
                return Descricao;
            }
        }

        #endregion
    }


}
