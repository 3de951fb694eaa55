/*
 * Holds the detail lines of a M110/M510 fiscal adjustment. Each row references its parent
 * AjusteFiscalM110M510VO and records one calculation base. It has separate PIS and COFINS groups,
 * each made of a value, a CST reference and a rate. Both tax groups share the single BaseCalculo
 * column. The free-text description and the complementary information are optional and declared
 * with length 200.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.EFD
{
    [Table(Name = "TbOpr_AjusteFiscalM115M515", Description = "Ajuste Fiscal M115/M515")]
    public class AjusteFiscalM115M515VO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cAjusteFiscalM115M515", Header = "AjusteFiscalM115M515")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Part of the composite key together with the incremental Id, so several detail rows can
        /// point to the same parent adjustment.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name   = "cAjusteFiscalM110M510",
                  ForeignKey = "cAjusteFiscalM110M510",
                  Description = "Ajuste Fiscal M110/M510")]
        public AjusteFiscalM110M510VO AjusteFiscalM110M510 { get; set; }

        /// <summary>
        /// Only one base is stored, and it applies to both the PIS group and the COFINS group
        /// below.
        /// </summary>
        [Column(Name        = "BaseCalculo",
               Header      = "Base de Cálculo",
               Description = "Detalhamento da base de cálculo geradora de ajuste de crédito")]
        public decimal BaseCalculo { get; set; }

        [Column(Name        = "ValorPis",
               Header      = "Valor Crédito PIS",
               Description = "Detalhamento do valor do crédito reduzido ou acrescido")]
        public decimal ValorPis { get; set; }

        /// <summary>
        /// CST reference for PIS. The COFINS group has its own CST reference, so the two taxes may
        /// carry different codes on the same row.
        /// </summary>
        [BelongsTo(Name   = "cCstPis",
                  ForeignKey = "cCstPis",
                  Description = "Código do CST PIS")]
        public EfdCstPisVO CstPis { get; set; }

        [Column(Name        = "PorcentagemPis",
               Header      = "Alíquota PIS",
               Description = "Detalhamento da alíquota a que se refere o ajuste de crédito")]
        public decimal PorcentagemPis { get; set; }

        [Column(Name        = "ValorCofins",
               Header      = "Valor Crédito COFINS",
               Description = "Detalhamento do valor do crédito reduzido ou acrescido")]
        public decimal ValorCofins { get; set; }

        [BelongsTo(Name   = "cCstCofins",
                  ForeignKey = "cCstCofins",
                  Description = "Código do CST COFINS")]
        public EfdCstCofinsVO CstCofins { get; set; }

        [Column(Name        = "PorcentagemCofins",
               Header      = "Alíquota COFINS",
               Description = "Detalhamento da alíquota a que se refere o ajuste de crédito")]
        public decimal PorcentagemCofins { get; set; }

        /// <summary>
        /// Its description ties this text to field 02 (DET_VALOR_AJ). It is nullable, with length
        /// 200.
        /// </summary>
        [Column(Name        = "DescricaoOperacao",
               Header      = "Descricao da Operação de Ajuste",
               Length      = 200,
               IsNullable  = true,
               Description = "Descrição da(s) operação(ões) a que se refere o valor informado no Campo 02 (DET_VALOR_AJ)")]
        public string DescricaoOperacao { get; set; }

        [Column(Name        = "InformacaoComplementar",
               Header      = "Informação Complementar",
               Length      = 200,
               IsNullable  = true,
               Description = "Informação complementar")]
        public string InformacaoComplementar { get; set; }

    }
}
