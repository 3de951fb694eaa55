/*
 * Maps a company's tax rule, grouped into Saida, Saida Fora and Entrada settings. Each group holds
 * rates, CST and CFOP references, and for Saida and Entrada an accounting account. Saida also
 * carries the IBS and CBS classifications, rates and reductions. A rule can reference other rules,
 * either as raw ids or as lazy self-references. A unique index links it to at most one CalreLia
 * rule per company. Display text comes from the description, falling back to the base entity's
 * text.
 */
namespace PelnoDex.Domain.Entities.Cadastro.EFD
{
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
    using System.Linq.Expressions;
    using PelnoDex.Domain.Entities.Cadastro.Financeiro;
    using System.Collections.Generic;
    using System;
    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Data.Framework.Criteria;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Entities.CalreLia;
    using PelnoDex.Domain.Enums.EFD;

    [Table(Name = "TbCad_RegraTributaria", Description = "Tabela de Regras Tributarias")]
    public class RegraTributariaVO : PelnoDexEntity
    {
        /// <summary>
        /// Because the setter is protected, code outside this class and its subclasses cannot
        /// assign the key, and a new instance starts with a null Id.
        /// </summary>
        [IncrementalKey, Column(Name = "cRegraTributaria", Header = "Código", Description = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// These are plain ids, not BelongsTo references, so reading the related rule needs a
        /// separate lookup by this value.
        /// </summary>
        [Column(Name = "IdRegraTributariaDevolucao", IsNullable = true)]
        public double? IdRegraTributariaDevolucao { get; set; }

        [Column(Name = "IdRegraTributariaTransferencia", IsNullable = true)]
        public double? IdRegraTributariaTransferencia { get; set; }

        /// <summary>
        /// Each self-reference joins its own column in this table to the cRegraTributaria key of
        /// the same table and is declared Lazy.
        /// </summary>
        [BelongsTo(Name = "cRegraTributariaNaoContribuinte", ForeignKey = "cRegraTributaria", IsNullable = true, Lazy = true)]
        public RegraTributariaVO RegraTributariaNaoContribuinte { get; set; }

        [BelongsTo(Name = "cRegraTributariaSimplesNacional", ForeignKey = "cRegraTributaria", IsNullable = true, Lazy = true)]
        public RegraTributariaVO RegraTributariaSimplesNacional { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição", IsNullable = true, Length = 500)]
        public string Descricao { get; set; }

        /// <summary>
        /// With IsOnlyDatePart false the time of day is kept. An instance that never sets this
        /// property holds DateTime.MinValue in memory.
        /// </summary>
        [Column(Name = "DataUltimaAlteracao", Header = "Data Alteração", Description = "Descrição da Última Alteração", IsNullable = false, IsOnlyDatePart = false)]
        public DateTime DataUltimaAlteracao { get; set; }

        /// <summary>
        /// Required company. It is also the second field of the unique index declared on
        /// CalreLiaRegraTributaria.
        /// </summary>
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Marked Obsolete, so any use compiles with a warning, while the nullable column mapping
        /// is still declared.
        /// </summary>
        [BelongsTo(Name = "cUF", ForeignKey = "cUF", Description = "Código do Estado", IsNullable = true), Obsolete]
        public UnidadeFederativaVO UF { get; set; }

        #region ICMS Saida

        /// <summary>
        /// Every decimal in this class declares Default = 0, and a decimal starts at 0 on a new
        /// instance, so an unset rate reads as zero in memory as well.
        /// </summary>
        [Column(Name = "AliquotaSimplesNacionalSaida", Header = "AliquotaSimplesNacionalSaida", Default = 0)]
        public decimal AliquotaSimplesNacionalSaida { get; set; }

        /// <summary>
        /// Column names are given explicitly, so renaming a property keeps its column. The Header
        /// here reads AliquotaDebitoIcmsSaida rather than the column name.
        /// </summary>
        [Column(Name = "AliquotaIcmsSaida", Header = "AliquotaDebitoIcmsSaida", Default = 0)]
        public decimal AliquotaIcmsSaida { get; set; }

        [Column(Name = "AliquotaIcmsEcfSaida", Header = "AliquotaIcmsEcfSaida", Default = 0)]
        public decimal AliquotaIcmsEcfSaida { get; set; }

        [Column(Name = "AliquotaReducaoIcmsSaida", Header = "AliquotaReducaoIcmsSaida", Default = 0)]
        public decimal AliquotaReducaoIcmsSaida { get; set; }

        [Column(Name = "AliquotaPisSaida", Header = "AliquotaPisSaida", Default = 0)]
        public decimal AliquotaPisSaida { get; set; }

        [Column(Name = "AliquotaCofinsSaida", Header = "AliquotaCofinsSaida", Default = 0)]
        public decimal AliquotaCofinsSaida { get; set; }

        [Column(Name = "AliquotaIpiSaida", Header = "AliquotaIpiSaida", Default = 0)]
        public decimal AliquotaIpiSaida { get; set; }

        [Column(Name = "AliquotaReducaoIcmsStSaida", Header = "AliquotaReducaoIcmsStSaida", Default = 0)]
        public decimal AliquotaReducaoIcmsStSaida { get; set; }

        [Column(Name = "AliquotaIcmsStSaida", Header = "AliquotaIcmsStSaida", Default = 0)]
        public decimal AliquotaIcmsStSaida { get; set; }

        [Column(Name = "AliquotaIcmsStCreditoSaida", Header = "AliquotaIcmsStCreditoSaida", Default = 0)]
        public decimal AliquotaIcmsStCreditoSaida { get; set; }

        [Column(Name = "AliquotaImpostoRendaSaida", Header = "Aliquota IR Saida", Default = 0)]
        public decimal AliquotaImpostoRendaSaida { get; set; }

        [Column(Name = "AliquotaCsllSaida", Header = "Aliquota CSLL Saida", Default = 0)]
        public decimal AliquotaCsllSaida { get; set; }

        [Column(Name = "AliquotaCppSaida", Header = "Aliquota CPP Saida", Default = 0)]
        public decimal AliquotaCppSaida { get; set; }

        /// <summary>
        /// The column default is MVA, but a new instance holds the enum's zero value, which equals
        /// MVA only if MVA is that member.
        /// </summary>
        [Column(Name = "ModalidadeCobrancaStSaida", Header = "Modalidade Cobrança St Saida", Default = ModalidadeSt.MVA)]
        public ModalidadeSt ModalidadeStSaida { get; set;}

        [Column(Name = "MvaSaida", Header = "MvaSaida", Default = 0)]
        public decimal MvaSaida { get; set; }
        [Column(Name = "PautaSaida", Header = "PautaSaida", Default = 0)]
        public decimal PautaSaida { get; set; }

        /// <summary>
        /// Every CFOP and CST reference in the Saida group is IsNullable false, so a saved rule
        /// needs all of them. The column cCfopSaida joins on cCfop, which lets several references
        /// share one target table.
        /// </summary>
        [BelongsTo(Name = "cCfopSaida", ForeignKey = "cCfop", IsNullable = false, Lazy = true)]
        public EfdCfopVO CfopSaida { get; set; }

        [BelongsTo(Name = "cCstIcmsSaida", ForeignKey = "cCstIcms", IsNullable = false, Lazy = true)]
        public EfdCstIcmsVO CstIcmsSaida { get; set; }

        [BelongsTo(Name = "cCstIpiSaida", ForeignKey = "cCstIpi", IsNullable = false, Lazy = true)]
        public EfdCstIpiVO CstIpiSaida { get; set; }

        [BelongsTo(Name = "cCstPisSaida", ForeignKey = "cCstPis", IsNullable = false, Lazy = true)]
        public EfdCstPisVO CstPisSaida { get; set; }

        [BelongsTo(Name = "cCstCofinsSaida", ForeignKey = "cCstCofins", IsNullable = false, Lazy = true)]
        public EfdCstCofinsVO CstCofinsSaida { get; set; }

        /// <summary>
        /// This account is optional, unlike the required CFOP and CST references above it.
        /// </summary>
        [BelongsTo(Name = "cContaContabilSaida", ForeignKey = "cContaContabil", IsNullable = true, Lazy = true)]
        public ContaContabilVO ContaContabilSaida { get; set; }

        /// <summary>
        /// Defaults to false, and a bool starts false on a new instance, so the option stays off
        /// unless set.
        /// </summary>
        [Column(Name = "IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida", Header = "Usar ICMS como crédito no ICMS ST e zerar ICMS?", Default = false)]
        public bool IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida { get; set; }

        /// <summary>
        /// This reference is nullable and, unlike the other table references in this group, not
        /// declared Lazy. Its property name differs from its column name.
        /// </summary>
        [BelongsTo(Name = "cSpedIcmsTabela5_2Saida", ForeignKey = "cSpedIcmsTabela5_2", IsNullable = true)]
        public EfdSpedIcmsTabela5_2VO CodigoBeneficioIcmsTabela5_2Saida { get; set; }

        /// <summary>
        /// IBS and CBS each have their own column pointing to the same EfdClassificacaoTributariaVO
        /// table, both optional and lazy. Their rate and reduction columns below declare no Header.
        /// </summary>
        [BelongsTo(Name = "cClassificacaoTributariaIbs", ForeignKey = "cClassificacaoTributaria", IsNullable = true, Lazy = true)]
        public EfdClassificacaoTributariaVO ClassificacaoTributariaIbs { get; set; }

        [Column(Name = "AliquotaIbsUf", Default = 0)]
        public decimal AliquotaIbsUf { get; set; }

        [Column(Name = "AliquotaIbsMun", Default = 0)]
        public decimal AliquotaIbsMun { get; set; }

        [Column(Name = "ReducaoIbs", Default = 0)]
        public decimal ReducaoIbs { get; set; }

        [Column(Name = "ReducaoBaseCalculoIbs", Default = 0)]
        public decimal ReducaoBaseCalculoIbs { get; set; }

        [BelongsTo(Name = "cClassificacaoTributariaCbs", ForeignKey = "cClassificacaoTributaria", IsNullable = true, Lazy = true)]
        public EfdClassificacaoTributariaVO ClassificacaoTributariaCbs { get; set; }

        [Column(Name = "AliquotaCbs", Default = 0)]
        public decimal AliquotaCbs { get; set; }

        [Column(Name = "ReducaoCbs", Default = 0)]
        public decimal ReducaoCbs { get; set; }

        [Column(Name = "ReducaoBaseCalculoCbs", Default = 0)]
        public decimal ReducaoBaseCalculoCbs { get; set; }

        #endregion

        #region ICMS Saida Fora
        
        /// <summary>
        /// The Fora group repeats the ICMS, PIS, COFINS, IPI, ST, Mva and Pauta settings of Saida.
        /// It has no SimplesNacional, ECF, IR, CSLL, CPP, account, benefit code, credit flag or
        /// IBS/CBS fields.
        /// </summary>
        [Column(Name = "AliquotaIcmsSaidaFora", Header = "AliquotaDebitoIcmsSaidaFora", Default = 0)]
        public decimal AliquotaIcmsSaidaFora { get; set; }
  
        [Column(Name = "AliquotaReducaoIcmsSaidaFora", Header = "AliquotaReducaoIcmsSaidaFora", Default = 0)]
        public decimal AliquotaReducaoIcmsSaidaFora { get; set; }

        [Column(Name = "AliquotaPisSaidaFora", Header = "AliquotaPisSaidaFora", Default = 0)]
        public decimal AliquotaPisSaidaFora { get; set; }

        [Column(Name = "AliquotaCofinsSaidaFora", Header = "AliquotaCofinsSaidaFora", Default = 0)]
        public decimal AliquotaCofinsSaidaFora { get; set; }

        [Column(Name = "AliquotaIpiSaidaFora", Header = "AliquotaIpiSaidaFora", Default = 0)]
        public decimal AliquotaIpiSaidaFora { get; set; }

        [Column(Name = "AliquotaReducaoIcmsStSaidaFora", Header = "AliquotaReducaoIcmsStSaidaFora", Default = 0)]
        public decimal AliquotaReducaoIcmsStSaidaFora { get; set; }

        [Column(Name = "AliquotaIcmsStSaidaFora", Header = "AliquotaIcmsStSaidaFora", Default = 0)]
        public decimal AliquotaIcmsStSaidaFora { get; set; }

        [Column(Name = "AliquotaIcmsStCreditoSaidaFora", Header = "AliquotaIcmsStCreditoSaidaFora", Default = 0)]
        public decimal AliquotaIcmsStCreditoSaidaFora { get; set; }

        /// <summary>
        /// Like the Saida column, the Fora column defaults to MVA, while a new instance holds the
        /// enum's zero value.
        /// </summary>
        [Column(Name = "ModalidadeCobrancaStSaidaFora", Header = "Modalidade Cobrança St SaidaFora", Default = ModalidadeSt.MVA)]
        public ModalidadeSt ModalidadeStSaidaFora { get; set; }

        [Column(Name = "MvaSaidaFora", Header = "MvaSaidaFora", Default = 0)]
        public decimal MvaSaidaFora { get; set; }
        [Column(Name = "PautaSaidaFora", Header = "PautaSaidaFora", Default = 0)]
        public decimal PautaSaidaFora { get; set; }

        /// <summary>
        /// These CFOP and CST references are required, matching their Saida counterparts.
        /// </summary>
        [BelongsTo(Name = "cCfopSaidaFora", ForeignKey = "cCfop", IsNullable = false, Lazy = true)]
        public EfdCfopVO CfopSaidaFora { get; set; }

        [BelongsTo(Name = "cCstIcmsSaidaFora", ForeignKey = "cCstIcms", IsNullable = false, Lazy = true)]
        public EfdCstIcmsVO CstIcmsSaidaFora { get; set; }

        [BelongsTo(Name = "cCstIpiSaidaFora", ForeignKey = "cCstIpi", IsNullable = false, Lazy = true)]
        public EfdCstIpiVO CstIpiSaidaFora { get; set; }

        [BelongsTo(Name = "cCstPisSaidaFora", ForeignKey = "cCstPis", IsNullable = false, Lazy = true)]
        public EfdCstPisVO CstPisSaidaFora { get; set; }

        [BelongsTo(Name = "cCstCofinsSaidaFora", ForeignKey = "cCstCofins", IsNullable = false, Lazy = true)]
        public EfdCstCofinsVO CstCofinsSaidaFora { get; set; }

        #endregion

        #region ICMS Entrada

        /// <summary>
        /// The Entrada group has no SimplesNacional, ECF, IR, CSLL, CPP or IBS/CBS fields, but adds
        /// flags controlling how values from the incoming note are used.
        /// </summary>
        [Column(Name = "AliquotaIcmsEntrada", Header = "AliquotaDebitoIcmsEntrada", Default = 0)]
        public decimal AliquotaIcmsEntrada { get; set; }

        [Column(Name = "AliquotaReducaoIcmsEntrada", Header = "AliquotaReducaoIcmsEntrada", Default = 0)]
        public decimal AliquotaReducaoIcmsEntrada { get; set; }

        [Column(Name = "AliquotaPisEntrada", Header = "AliquotaPisEntrada", Default = 0)]
        public decimal AliquotaPisEntrada { get; set; }

        [Column(Name = "AliquotaCofinsEntrada", Header = "AliquotaCofinsEntrada", Default = 0)]
        public decimal AliquotaCofinsEntrada { get; set; }

        [Column(Name = "AliquotaIpiEntrada", Header = "AliquotaIpiEntrada", Default = 0)]
        public decimal AliquotaIpiEntrada { get; set; }

        [Column(Name = "AliquotaReducaoIcmsStEntrada", Header = "AliquotaReducaoIcmsStEntrada", Default = 0)]
        public decimal AliquotaReducaoIcmsStEntrada { get; set; }

        [Column(Name = "AliquotaIcmsStEntrada", Header = "AliquotaIcmsStEntrada", Default = 0)]
        public decimal AliquotaIcmsStEntrada { get; set; }

        /// <summary>
        /// The property name orders its words StCredito while the column uses CreditoSt. Code that
        /// builds queries by column must use AliquotaIcmsCreditoStEntrada.
        /// </summary>
        [Column(Name = "AliquotaIcmsCreditoStEntrada", Header = "AliquotaIcmsCreditoStEntrada", Default = 0)]
        public decimal AliquotaIcmsStCreditoEntrada { get; set; }

        [Column(Name = "ModalidadeCobrancaStEntrada", Header = "Modalidade Cobrança St Entrada", Default = ModalidadeSt.MVA)]
        public ModalidadeSt ModalidadeStEntrada { get; set; }

        [Column(Name = "MvaEntrada", Header = "MvaEntrada", Default = 0)]
        public decimal MvaEntrada { get; set; }

        [Column(Name = "PautaEntrada", Header = "PautaEntrada", Default = 0)]
        public decimal PautaEntrada { get; set; }

        /// <summary>
        /// CfopEntrada is required, while CfopEntradaFora, the only Fora field in the Entrada
        /// group, is optional.
        /// </summary>
        [BelongsTo(Name = "cCfopEntrada", ForeignKey = "cCfop", IsNullable = false, Lazy = true)]
        public EfdCfopVO CfopEntrada { get; set; }

        [BelongsTo(Name = "cCfopEntradaFora", ForeignKey = "cCfop", IsNullable = true, Lazy = true)]
        public EfdCfopVO CfopEntradaFora { get; set; }

        /// <summary>
        /// This is the only CST reference in the class declared nullable; the ICMS CSTs for Saida
        /// and Saida Fora are required.
        /// </summary>
        [BelongsTo(Name = "cCstIcmsEntrada", ForeignKey = "cCstIcms", IsNullable = true, Lazy = true)]
        public EfdCstIcmsVO CstIcmsEntrada { get; set; }

        [BelongsTo(Name = "cCstIpiEntrada", ForeignKey = "cCstIpi", IsNullable = false, Lazy = true)]
        public EfdCstIpiVO CstIpiEntrada { get; set; }

        [BelongsTo(Name = "cCstPisEntrada", ForeignKey = "cCstPis", IsNullable = false, Lazy = true)]
        public EfdCstPisVO CstPisEntrada { get; set; }

        [BelongsTo(Name = "cCstCofinsEntrada", ForeignKey = "cCstCofins", IsNullable = false, Lazy = true)]
        public EfdCstCofinsVO CstCofinsEntrada { get; set; }

        /// <summary>
        /// All six Entrada flags declare Default = false and start false on a new instance, so each
        /// option is off unless set.
        /// </summary>
        [Column(Name = "IsUsarIcmsNotaEntrada", Header = "Usar ICMS da Nota?", Default = false)]
        public bool IsUsarIcmsNotaEntrada { get; set; }

        [Column(Name = "IsUsarIcmsStNotaEntrada", Header = "Usar ICMS ST da Nota?", Default = false)]
        public bool IsUsarIcmsStNotaEntrada { get; set; }

        [Column(Name = "IsSomaOutrasDespesasBaseCalculoEntrada", Header = "Somar Outras Despesas na Base de Cálculo?", Default = false)]
        public bool IsSomaOutrasDespesasBaseCalculoEntrada { get; set; }

        [Column(Name = "IsUsarStComoOutrasDespesasEntrada", Header = "Usar ST em Outras Despesas?", Default = false)]
        public bool IsUsarStComoOutrasDespesasEntrada { get; set; }

        [Column(Name = "IsImportarIpiNotaEntrada", Header = "Importar IPI da nota?", Default = false)]
        public bool IsImportarIpiNotaEntrada { get; set; }

        [Column(Name = "IsSomaIpiOutrasDespesasEntrada", Header = "Somar IPI em Outras Despesas?", Default = false)]
        public bool IsSomaIpiOutrasDespesasEntrada { get; set; }

        /// <summary>
        /// Optional, like ContaContabilSaida, and loaded lazily.
        /// </summary>
        [BelongsTo(Name = "cContaContabilEntrada", ForeignKey = "cContaContabil", IsNullable = true, Lazy = true)]
        public ContaContabilVO ContaContabilEntrada { get; set; }

        #endregion
        /// <summary>
        /// The unique index spans cCalreLiaRegraTributaria and cEmpresa, so one company can link a
        /// given CalreLia rule to at most one tax rule. UniqueAllowsNull lets several rules of that
        /// company leave the link empty.
        /// </summary>
        [BelongsTo(Name = "cCalreLiaRegraTributaria", ForeignKey = "cCalreLiaRegraTributaria", IsNullable = true), Index(Fields = "cCalreLiaRegraTributaria,cEmpresa", IsUnique = true, UniqueAllowsNull = true)]
        public CalreLiaRegraTributariaVO CalreLiaRegraTributaria { get; set; }

        public override string DefaultText
        {
            get
            {
                // A null Descricao falls back to the base text, but an empty string is not null
                // and is returned as-is.
                return Descricao ?? base.DefaultText;
            }
        }

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                var entityInstance = this; //can't use "this" in an expression
                // The third expression navigates CalreLiaRegraTributaria.Id, so compiling and
                // invoking it on an instance with no linked CalreLia rule throws
                // NullReferenceException.
                return ExpressionList.New<object>(
                    () => entityInstance.Id,
                    () => entityInstance.Descricao,
                    () => entityInstance.CalreLiaRegraTributaria.Id
              );
            }
        }
    }
}
