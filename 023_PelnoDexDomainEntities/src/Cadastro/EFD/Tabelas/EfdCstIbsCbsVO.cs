/*
 * Maps an IBS/CBS tax-situation code (CST) to TbCad_EFD_CST_IBS_CBS. Each record holds a code of
 * up to three characters, a description, and eight indicator flags. Their descriptions say which
 * groups of IBS/CBS information a fiscal document must carry, such as the standard group, the
 * single-phase group, rate reduction or deferral. EfdClassificacaoTributariaVO points here through
 * its cCstIbsCbs foreign key, which matches this table's key column name. It also lists this
 * record's code and description among its own display expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_CST_IBS_CBS", Description = "Tabela de CST do IBS e da CBS")]
    public class EfdCstIbsCbsVO : PelnoDexEntity
    {
        /// <summary>
        /// The key is a string, so leading zeros in a code are kept as written. For example, "010"
        /// stays "010", whereas a numeric key would hold 10.
        /// </summary>
        [CompositeKeyPart]
        [Column("cCstIbsCbs", Header = "Código", Description = "Código da CST IBS/CBS", Length = 3)]
        public string Id { get; set; }

        [Column("Descricao", Header = "Descrição", Description = "Descrição da CST IBS/CBS", Length = 500)]
        public string Descricao { get; set; }

        /// <summary>
        /// The eight flags default to false and map to nullable columns, but as plain bool
        /// properties they only ever hold true or false in memory. A new object starts with every
        /// group switched off.
        /// </summary>
        [Column("IndIBSCBS", Header = "Indicador gIBSCBS", Description = "Indica se deve ser preenchido o grupo de informações padrão do IBS e da CBS no documento fiscal", Default = false, IsNullable = true)]
        public bool IndIBSCBS { get; set; }

        [Column("IndIBSCBSMono", Header = "Indicador gIBSCBS Mono", Description = "Indica se deve ser preenchido o grupo específico para operações sujeitas ao regime monofásico do IBS/CBS", Default = false, IsNullable = true)]
        public bool IndIBSCBSMono { get; set; }

        [Column("IndRedAliq", Header = "Indicador gRed", Description = "Indica se há necessidade de informar os grupos de redução de alíquota do IBS e da CBS", Default = false, IsNullable = true)]
        public bool IndRedAliq { get; set; }

        [Column("IndDif", Header = "Indicador gDif", Description = "Indica se devem ser informados os grupos de diferimento do IBS e da CBS", Default = false, IsNullable = true)]
        public bool IndDif { get; set; }

        [Column("IndTransfCred", Header = "Indicador gTransfCred", Description = " Indica se deve ser informado o grupo de transferência de crédito", Default = false, IsNullable = true)]
        public bool IndTransfCred { get; set; }

        [Column("IndCredPresIBSZFM", Header = "Indicador gCredPresIBSZFM", Description = "Indica se deve ser informado o grupo para apropriação de crédito presumido de IBS sobre o saldo devedor na ZFM (art. 450, § 1º, LC 214/25)", Default = false, IsNullable = true)]
        public bool IndCredPresIBSZFM { get; set; }

        [Column("IndAjusteCompet", Header = "Indicador gAjusteCompet", Description = "Indica se deve ser informado o grupo de ajustes por competência (ajustes de apuração em períodos específicos)", Default = false, IsNullable = true)]
        public bool IndAjusteCompet { get; set; }

        [Column("IndRedBC", Header = "Indicador gRedutorBC", Description = "Indica se deve ser informado o grupo de redutor da base de cálculo do IBS e da CBS", Default = false, IsNullable = true)]
        public bool IndRedBC { get; set; }

        public override string DefaultText
        {
            get
            {
                // Falls back to the base text when Descricao is null, as the classification entity
                // does.
                return this.Descricao ?? base.DefaultText;
            }
        }
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Lists code then description only. The classification entity adds these same two
                // members after its own.
                EfdCstIbsCbsVO entityInstance = this;

                return ExpressionList.New<object>(() => entityInstance.Id,
                                                  () => entityInstance.Descricao);
            }
        }
    }
}
