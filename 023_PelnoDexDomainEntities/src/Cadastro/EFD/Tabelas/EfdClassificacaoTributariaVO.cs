/*
 * Maps a tax-classification code (cClassTrib) for IBS and CBS to
 * TbCad_EFD_ClassificacaoTributaria. Each row carries a six-character code, short and full
 * descriptions, the legal wording and reference behind the code, a rate type, and reduction
 * percentages for IBS and CBS. It also holds a set of Ind flags and a link to the IBS/CBS CST
 * record it belongs to. DefaultText gives the description, falling back to the base text.
 * DefaultTextExpressions lists the classification's code and description, followed by the linked
 * CST's code and description.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    /// <summary>
    /// Cadastro da tabela de Classificação Tributária do IBS e da CBS.
    /// </summary>
    [Table("TbCad_EFD_ClassificacaoTributaria", Description = "Tabela de Código de Classificação Tributária do IBS e da CBS")]
    public class EfdClassificacaoTributariaVO : PelnoDexEntity
    {
        /// <summary>
        /// The key is a string capped at 6 characters, and it is the only member in this class
        /// marked CompositeKeyPart.
        /// </summary>
        [CompositeKeyPart]
        [Column("cClassificacaoTributaria", Header = "Código", Description = "Código da cClassTrib IBS/CBS", Length = 6)]
        public string Id { get; set; }

        [Column("Descricao", Header = "Descrição", Description = "Descrição da cClassTrib IBS/CBS", Length = 500)]
        public string Descricao { get; set; }

        /// <summary>
        /// This column is marked IsMax rather than given a Length, as LCRedacao is too, whereas
        /// Descricao stops at 500.
        /// </summary>
        [Column("DescricaoCompleta", Header = "Descrição Completa", Description = "Descrição Completa da cClassTrib IBS/CBS", IsMax = true)]
        public string DescricaoCompleta { get; set; }

        /// <summary>
        /// Links to EfdCstIbsCbsVO through cCstIbsCbs, which is the same name that type uses for
        /// its own key column. The link is nullable and, unlike the CFOP parameters link, it is not
        /// marked Lazy.
        /// </summary>
        [BelongsTo("cCstIbsCbs", ForeignKey = "cCstIbsCbs", IsNullable = true)]
        public EfdCstIbsCbsVO CstIbsCbs { get; set; }

        [Column("LCRedacao", Header = "Lei Complementar Redação", Description = "Redação do dispositivo do LC 214/2025 onde a situação a que se refere a Classificação Tributária do IBS e da CBS está prevista", IsMax = true, IsNullable = true)]
        public string LCRedacao { get; set; }

        /// <summary>
        /// Holds the short reference to the legal provision, at most 50 characters, while LCRedacao
        /// holds its full wording.
        /// </summary>
        [Column("LC214_25", Header = "Lei Complementar 214 de 2025", Description = "Dispositivo da LC 214/2025 onde a situação a que se refere a Classificação Tributária do IBS e da CBS está prevista", Length = 50, IsNullable = true)]
        public string LC214_25 { get; set; }

        [Column("TipoAliquota", Header = "Tipo de Aliquota", Length = 50, Description = "Define o tipo de alíquota aplicável, conforme disposto na Lei Complementar nº 214/2025.", IsNullable = true)]
        public string TipoAliquota { get; set; }

        /// <summary>
        /// Both percentages map to nullable columns but are plain decimal properties. An object
        /// where they were never set therefore holds 0, so in memory a missing value and a zero
        /// reduction both appear as 0.
        /// </summary>
        [Column("pRedIBS", Header = "Percentual pRedIBS", Description = "Percentual de redução da alíquota do IBS associado ao código informado em cClassTrib", IsNullable = true)]
        public decimal pRedIBS { get; set; }

        [Column("pRedCBS", Header = "Percentual pRedCBS", Description = "Percentual de redução da alíquota da CBS correspondente ao cClassTrib", IsNullable = true)]
        public decimal pRedCBS { get; set; }

        /// <summary>
        /// The Ind flags likewise map to nullable columns defaulting to false, yet they are plain
        /// bool, so in memory they are only ever true or false. The first group of flags names
        /// document groups such as gTribRegular and gMonoPadrao. The rest are one per document
        /// model, from NFe through DERE.
        /// </summary>
        [Column("IndTribRegular", Header = "Indicador gTribRegular", Default = false, IsNullable = true)]
        public bool IndTribRegular { get; set; }

        [Column("IndCredPresOper", Header = "Indicador gCredPresOper", Default = false, IsNullable = true)]
        public bool IndCredPresOper { get; set; }

        [Column("IndMonoPadrao", Header = "Indicador gMonoPadrao", Default = false, IsNullable = true)]
        public bool IndMonoPadrao { get; set; }

        [Column("IndMonoReten", Header = "Indicador gMonoReten", Default = false, IsNullable = true)]
        public bool IndMonoReten { get; set; }

        [Column("IndMonoRet", Header = "Indicador gMonoRet", Default = false, IsNullable = true)]
        public bool IndMonoRet { get; set; }

        [Column("IndMonoDif", Header = "Indicador gMonoDif", Default = false, IsNullable = true)]
        public bool IndMonoDif { get; set; }

        [Column("IndEstornoCred", Header = "Indicador gEstornoCred", Default = false, IsNullable = true)]
        public bool IndEstornoCred { get; set; }

        [Column("IndNFeABI", Header = "Indicador NFeABI", Default = false, IsNullable = true)]
        public bool IndNFeABI { get; set; }

        [Column("IndNFe", Header = "Indicador NFe", Default = false, IsNullable = true)]
        public bool IndNFe { get; set; }

        [Column("IndNFCe", Header = "Indicador NFCe", Default = false, IsNullable = true)]
        public bool IndNFCe { get; set; }

        [Column("IndCTe", Header = "Indicador CTe", Default = false, IsNullable = true)]
        public bool IndCTe { get; set; }

        [Column("IndCTeOS", Header = "Indicador CTeOS", Default = false, IsNullable = true)]
        public bool IndCTeOS { get; set; }

        [Column("IndBPe", Header = "Indicador BPe", Default = false, IsNullable = true)]
        public bool IndBPe { get; set; }

        [Column("IndBPeTA", Header = "Indicador BPeTA", Default = false, IsNullable = true)]
        public bool IndBPeTA { get; set; }

        [Column("IndBPeTM", Header = "Indicador BPeTM", Default = false, IsNullable = true)]
        public bool IndBPeTM { get; set; }

        [Column("IndNF3e", Header = "Indicador NF3e", Default = false, IsNullable = true)]
        public bool IndNF3e { get; set; }

        [Column("IndNFSe", Header = "Indicador NFSe", Default = false, IsNullable = true)]
        public bool IndNFSe { get; set; }

        [Column("IndNFSeVia", Header = "Indicador NFSeVia", Default = false, IsNullable = true)]
        public bool IndNFSeVia { get; set; }

        [Column("IndNFCom", Header = "Indicador NFCom", Default = false, IsNullable = true)]
        public bool IndNFCom { get; set; }

        [Column("IndNFAg", Header = "Indicador NFAg", Default = false, IsNullable = true)]
        public bool IndNFAg { get; set; }

        [Column("IndNFGas", Header = "Indicador NFGas", Default = false, IsNullable = true)]
        public bool IndNFGas { get; set; }

        [Column("IndDERE", Header = "Indicador DERE", Default = false, IsNullable = true)]
        public bool IndDERE { get; set; }

        public override string DefaultText
        {
            get
            {
                // Falls back to the base text when Descricao is null.
                return this.Descricao ?? base.DefaultText;
            }
        }
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The captured local lets the expression trees reach into the CstIbsCbs relation.
                // The last two expressions read through that link, which the mapping allows to be
                // null.
                EfdClassificacaoTributariaVO entityInstance = this;

                return ExpressionList.New<object>(() => entityInstance.Id,
                                                  () => entityInstance.Descricao,
                                                  () => entityInstance.CstIbsCbs.Id,
                                                  () => entityInstance.CstIbsCbs.Descricao);

            }
        }
    }
}
