/*
 * Maps rows of a tax-rule view onto properties. Each rule carries rates, reduction rates, MVA and
 * pauta values, a substitution modality, and CFOP and CST ids, repeated in three groups whose
 * names end in Saida, SaidaFora and Entrada. Only Id is marked as a key part. The rate, MVA and
 * pauta columns declare Default = 0 in their attributes and the yes/no flags declare Default =
 * false. DefaultText gives Descricao and falls back to the base class text.
 */
namespace PelnoDex.Domain.Entities.PontoVenda
{
    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;
    using System;

    /// <summary>
    /// As in the sale views, Name gives the view that is read and Description carries a table name.
    /// </summary>
    [Table(Name = "VwCad_RegraTributaria", Description = "TbCad_RegraTributaria", IsView = true)]
    public class RegraTributariaVW : PelnoDexEntity
    {
        /// <summary>
        /// Id is the only CompositeKeyPart, so the key is this single column.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cRegraTributaria")]
        public double Id { get; set; }

        /// <summary>
        /// Both related-rule ids are nullable doubles. Note that the first column lacks the c
        /// prefix used by the others, and the second property lacks an Id suffix, so they must be
        /// matched by the names exactly as written.
        /// </summary>
        [Column(Name = "IdRegraTributariaDevolucao", IsNullable = true)]
        public double? IdRegraTributariaDevolucao { get; set; }

        [Column(Name = "cRegraTributariaNaoContribuinte", IsNullable = true)]
        public double? RegraTributariaNaoContribuinte { get; set; }

        /// <summary>
        /// The description is nullable and limited to 500 characters in its attribute. It is also
        /// the value DefaultText returns.
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição", IsNullable = true, Length = 500)]
        public string Descricao { get; set; }

        [Column(Name = "DataUltimaAlteracao", Header = "Data Alteração", Description = "Descrição da Última Alteração", IsNullable = false, IsOnlyDatePart = false)]
        public DateTime? DataUltimaAlteracao { get; set; }

        /// <summary>
        /// The company and state codes are held as nullable doubles.
        /// </summary>
        [Column(Name = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public double? Empresa { get; set; }

        [Column(Name = "cUF", Description = "Código do Estado", IsNullable = true)]
        public double? UF { get; set; }

        /// <summary>
        /// Several Header texts in this group differ from their property names, for example
        /// AliquotaIcmsSaida has the header AliquotaDebitoIcmsSaida, so a search by header will not
        /// find the property name.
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

        /// <summary>
        /// The column name orders the words as IcmsStCredito while the property uses IcmsCreditoSt.
        /// Code that matches by column must use the column form.
        /// </summary>
        [Column(Name = "AliquotaIcmsStCreditoSaida", Header = "AliquotaIcmsStCreditoSaida", Default = 0)]
        public decimal AliquotaIcmsCreditoStSaida { get; set; }

        /// <summary>
        /// ModalidadeStSaida maps to int, while its counterparts in the SaidaFora and Entrada
        /// groups map to double?. Code reading all three must handle both types.
        /// </summary>
        [Column(Name = "ModalidadeCobrancaStSaida", Header = "Modalidade Cobrança St Saida", Description = "Modalidade de Cobrança de Substituição Tributária Saída")]
        public int ModalidadeStSaida { get; set; }

        [Column(Name = "MvaSaida", Header = "MvaSaida", Default = 0)]
        public decimal MvaSaida { get; set; }

        [Column(Name = "PautaSaida", Header = "PautaSaida", Default = 0)]
        public decimal PautaSaida { get; set; }

        /// <summary>
        /// In every group the CFOP and CST codes are held as double? ids, not as the code text.
        /// </summary>
        [Column(Name = "cCfopSaida", IsNullable = false)]
        public double? CfopSaida { get; set; }

        [Column(Name = "cCstIcmsSaida", IsNullable = false)]
        public double? CstIcmsSaida { get; set; }

        [Column(Name = "cCstIpiSaida", IsNullable = false)]
        public double? CstIpiSaida { get; set; }

        [Column(Name = "cCstPisSaida", IsNullable = false)]
        public double? CstPisSaida { get; set; }

        [Column(Name = "cCstCofinsSaida", IsNullable = false)]
        public double? CstCofinsSaida { get; set; }

        /// <summary>
        /// The SaidaFora group repeats the Saida group column for column, except that it has no
        /// counterpart to AliquotaIcmsEcfSaida.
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

        [Column(Name = "ModalidadeCobrancaStSaidaFora", Header = "Modalidade Cobrança St SaidaFora", Description = "Modalidade de Cobrança de Substituição Tributária Saída")]
        public double? ModalidadeStSaidaFora { get; set; }

        [Column(Name = "MvaSaidaFora", Header = "MvaSaidaFora", Default = 0)]
        public decimal MvaSaidaFora { get; set; }

        [Column(Name = "PautaSaidaFora", Header = "PautaSaidaFora", Default = 0)]
        public decimal PautaSaidaFora { get; set; }

        [Column(Name = "cCfopSaidaFora", IsNullable = false)]
        public double? CfopSaidaFora { get; set; }

        [Column(Name = "cCstIcmsSaidaFora", IsNullable = false)]
        public double? CstIcmsSaidaFora { get; set; }

        [Column(Name = "cCstIpiSaidaFora", IsNullable = false)]
        public double? CstIpiSaidaFora { get; set; }

        [Column(Name = "cCstPisSaidaFora", IsNullable = false)]
        public double? CstPisSaidaFora { get; set; }

        [Column(Name = "cCstCofinsSaidaFora", IsNullable = false)]
        public double? CstCofinsSaidaFora { get; set; }

        /// <summary>
        /// The Entrada group has the same rate set as SaidaFora and adds a second CFOP,
        /// cCfopEntradaFora.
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
        /// Here both the column and the property use the IcmsCreditoSt order, unlike the Saida and
        /// SaidaFora columns, which use IcmsStCredito.
        /// </summary>
        [Column(Name = "AliquotaIcmsCreditoStEntrada", Header = "AliquotaIcmsCreditoStEntrada", Default = 0)]
        public decimal AliquotaIcmsCreditoStEntrada { get; set; }

        [Column(Name = "ModalidadeCobrancaStEntrada", Header = "Modalidade Cobrança St Entrada", Description = "Modalidade de Cobrança de Substituição Tributária Entrada")]
        public double? ModalidadeStEntrada { get; set; }

        [Column(Name = "MvaEntrada", Header = "MvaEntrada", Default = 0)]
        public decimal MvaEntrada { get; set; }

        [Column(Name = "PautaEntrada", Header = "PautaEntrada", Default = 0)]
        public decimal PautaEntrada { get; set; }

        [Column(Name = "cCfopEntrada", IsNullable = false)]
        public double? CfopEntrada { get; set; }

        /// <summary>
        /// cCfopEntradaFora is the only CFOP column declared IsNullable = true, and no CST columns
        /// of its own go with it.
        /// </summary>
        [Column(Name = "cCfopEntradaFora", IsNullable = true)]
        public double? CfopEntradaFora { get; set; }

        [Column(Name = "cCstIcmsEntrada", IsNullable = false)]
        public double? CstIcmsEntrada { get; set; }

        [Column(Name = "cCstIpiEntrada", IsNullable = false)]
        public double? CstIpiEntrada { get; set; }

        [Column(Name = "cCstPisEntrada", IsNullable = false)]
        public double? CstPisEntrada { get; set; }

        [Column(Name = "cCstCofinsEntrada", IsNullable = false)]
        public double? CstCofinsEntrada { get; set; }

        /// <summary>
        /// The five yes/no flags from here on belong only to the Entrada group and declare Default
        /// = false. Their Header strings are phrased as questions.
        /// </summary>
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
        /// A non-null Descricao, even an empty one, is returned as it is. Only a null description
        /// falls through the ?? to the text from PelnoDexEntity, so a rule with Descricao "ICMS 18"
        /// shows "ICMS 18".
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;
    }
}
