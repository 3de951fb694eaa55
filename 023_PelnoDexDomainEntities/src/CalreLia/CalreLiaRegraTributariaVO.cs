using System;


using Veltatec.Data.Framework.Attributes;

using Newtonsoft.Json;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.CalreLia.Enums;

namespace PelnoDex.Domain.Entities.CalreLia
{
    /// <summary>
    /// Tax rule sent by the service for one company. Id is not incremental; it pairs with the
    /// company as the composite key, so the same Id can appear under different companies. The
    /// Filtros region holds the inputs the rule was matched on: document, state, group, NCM, CEST,
    /// medicine and ANP codes. The other regions hold the result. The legacy rates are non-nullable
    /// decimals and default to 0 when absent, while the CBS and IBS reform fields are nullable
    /// decimals. That means null on the reform fields means not supplied, which is distinct from a
    /// zero rate.
    /// </summary>
    [Table( Name = "TbInt_CalreLiaRegraTributaria",
    Description = "Tabela de Regras Tributarias da CalreLia" )]
    public class CalreLiaRegraTributariaVO : PelnoDexEntity
    {

        /// <summary>
        /// Código
        /// </summary>
        [CompositeKeyPart]
        [Column( Name = "cCalreLiaRegraTributaria", Description = "Codigo da Regra CalreLia" )]
        public double? Id { get; set; }


        /// <summary>
        /// Empresa
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo( Name = "cEmpresa", ForeignKey = "cEmpresa" )]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Usuário da Inclusão
        /// </summary>
        [BelongsTo( Name = "cUsuario", ForeignKey = "cUsuario" )]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        ///     <para>Descrição: Data e Hora do Histórico</para>
        /// </summary>
        [Column( Name = "DataHoraHistorico", IsOnlyDatePart = false )]
        public DateTime? DataHoraHistorico { get; set; }


        #region Filtros
        /// <summary>
        ///     <para>Descrição: CPF ou CNPJ</para>
        /// </summary>
        [Column( Name = "CpfCnpj", Length = 14 )]
        public string CpfCnpj { get; set; }

        /// <summary>
        ///     <para>Descrição: UF</para>
        ///     <para>Obrigatório: Sim</para>
        /// </summary>
        [Column( Name = "Uf", Length = 2 )]
        public string Uf { get; set; }

        /// <summary>
        ///     <para>Descrição: Código do Grupo CalreLia</para>
        ///     <para>Obrigatório: Sim</para>
        /// </summary>
        [Column( Name = "CodigoGrupo" )]
        public double? CodigoGrupo { get; set; }

        /// <summary>
        ///     <para>Descrição: NCM</para>
        ///     <para>Obrigatório: Não</para>
        /// </summary>
        [Column( Name = "Ncm", IsNullable = true )]
        public string Ncm { get; set; }

        /// <summary>
        ///     <para>Descrição: CEST</para>
        ///     <para>Obrigatório: Não</para>
        /// </summary>
        [Column( Name = "Cest", IsNullable = true )]
        public string Cest { get; set; }

        /// <summary>
        ///     <para>Descrição: Lista de Medicamento</para>
        ///     <para>Obrigatório: Não</para>
        ///     <para>Padrão: N/A</para>
        /// </summary>
        [Column( Name = "ListaMedicamento", IsNullable = true )]
        public string ListaMedicamento { get; set; }

        /// <summary>
        ///     <para>Descrição: Tipo de Medicamento</para>
        ///     <para>Obrigatório: Não</para>
        ///     <para>Padrão: N/A</para>
        /// </summary>
        [Column( Name = "TipoMedicamento", IsNullable = true )]
        public string TipoMedicamento { get; set; }

        /// <summary>
        ///     <para>Descrição: Código ANP</para>
        ///     <para>Obrigatório: Não</para>
        ///     <para>Padrão: 000000000000000</para>
        /// </summary>
        [Column( Name = "CodigoAnp", IsNullable = true )]
        public string CodigoAnp { get; set; }
        #endregion

        #region Dados Pra Consulta
        /// <summary>
        ///     <para>Descrição: Aliquota ICMS PDV</para>
        /// </summary>
        [Column( Name = "AliquotaIcmsPdv" )]
        public decimal AliquotaIcmsPdv { get; set; }

        /// <summary>
        ///     <para>Descrição: Simbologia ICMS PDV</para>
        /// </summary>
        [Column( Name = "SimbologiaIcmsPdv" )]
        public string SimbologiaIcmsPdv { get; set; }

        /// <summary>
        ///     <para>Descrição: CST do ICMS</para>
        ///     <para>Obrigatório: Sim</para>
        ///     <para>Padrão: XX</para>
        /// </summary>
        [Column( Name = "CstIcms", Length = 4 )]
        public string CstIcms { get; set; }

        /// <summary>
        ///     <para>Descrição: CSOSN</para>
        ///     <para>Obrigatório: Não</para>
        ///     <para>Padrão: XXXX</para>
        /// </summary>
        [Column( Name = "Csosn", IsNullable = true, Length = 4 )]
        public string Csosn { get; set; }

        /// <summary>
        ///     <para>Descrição: Aliquota do Icms</para>
        ///     <para>Obrigatório: Não</para>
        ///     <para>Padrão: 0.00</para>
        /// </summary>
        [Column( Name = "AliquotaIcms" )]
        public decimal AliquotaIcms { get; set; }

        /// <summary>
        ///     <para>Descrição: Redução da Base de Cálculo do ICMS</para>
        ///     <para>Obrigatório: Não</para>
        ///     <para>Padrão: 0.00</para>
        /// </summary>
        [Column( Name = "ReducaoIcms" )]
        public decimal ReducaoIcms { get; set; }

        /// <summary>
        ///     <para>Descrição: Redução da Base de Cálculo do ICMS ST</para>
        ///     <para>Obrigatório: Não</para>
        ///     <para>Padrão: 0.00</para>
        /// </summary>
        [Column( Name = "ReducaoIcmsSt" )]
        public decimal ReducaoIcmsSt { get; set; }

        /// <summary>
        ///     <para>Descrição: Aliquota de Substituição Tributária</para>
        ///     <para>Obrigatório: Não</para>
        ///     <para>Padrão: 0.00</para>
        /// </summary>
        [Column( Name = "AliquotaIcmsSt" )]
        public decimal AliquotaIcmsSt { get; set; }

        /// <summary>
        ///     <para>Descrição: Iva de Substituição Tributária</para>
        ///     <para>Obrigatório: Não</para>
        ///     <para>Padrão: 0.00</para>
        /// </summary>
        [Column( Name = "Iva" )]
        public decimal Iva { get; set; }

        /// <summary>
        ///     <para>Descrição: Aliquota do fundo de combate á pobreza</para>
        ///     <para>Obrigatório: Não</para>
        ///     <para>Padrão: 0.00</para>
        /// </summary>
        [Column( Name = "Fcp" )]
        public decimal Fcp { get; set; }

        /// <summary>
        ///     <para>Descrição: Código do Benefício Fiscal encaminhado na NF-e</para>
        ///     <para>Obrigatório: Não</para>
        ///     <para>Padrão: N/A</para>
        /// </summary>
        [Column( Name = "CodigoBeneficio", IsNullable = true )]
        public string CodigoBeneficio { get; set; }

        /// <summary>
        ///     <para>Descrição: Porcentagem de diferimento</para>
        ///     <para>Obrigatório: Não</para>
        ///     <para>Padrão: 0.00</para>
        /// </summary>
        [Column( Name = "PercentualDiferimentoIcms" )]
        public decimal PercentualDiferimentoIcms { get; set; }

        /// <summary>
        ///     <para>Descrição: Indica Substituição Tributária do Antecipado</para>
        ///     <para>Obrigatório: Sim</para>
        ///     <para>Padrão: N</para>
        /// </summary>
        [Column( Name = "Antecipado" )]
        public string Antecipado { get; set; }

        /// <summary>
        ///     <para>Descrição: Código Fiscal de Operação Compra</para>
        ///     <para>Obrigatório: Sim</para>
        ///     <para>Padrão: 5102</para>
        /// </summary>
        [Column( Name = "CfopCompra" )]
        public int CfopCompra { get; set; }

        /// <summary>
        ///     <para>Descrição: Código Fiscal de Operação Vendas</para>
        ///     <para>Obrigatório: Sim</para>
        ///     <para>Padrão: 5102</para>
        /// </summary>
        [Column( Name = "CfopVenda" )]
        public int CfopVenda { get; set; }

        /// <summary>
        ///     <para>Descrição: Indica se possui isenção de ICMS por desoneração de Icms</para>
        ///     <para>Obrigatório: Sim</para>
        ///     <para>Padrão: N</para>
        /// </summary>
        [Column( Name = "Desonerado" )]
        public string Desonerado { get; set; }

        /// <summary>
        ///     <para>Descrição: Porcentagem do Icms Desonerado</para>
        ///     <para>Obrigatório: Sim</para>
        ///     <para>Padrão: 0.00</para>
        /// </summary>
        [Column( Name = "PercentualIcmsDesonerado" )]
        public decimal PercentualIcmsDesonerado { get; set; }

        /// <summary>
        ///     <para>Descrição: Exceção do Icms</para>
        ///     <para>Obrigatório: Não</para>
        ///     <para>Padrão: XXX999</para>
        /// </summary>
        [Column( Name = "ExcecaoIcms", IsNullable = true, Length = 10 )]
        public string ExcecaoIcms { get; set; }
        /// <summary>
        ///     <para>Descrição: Data de Vigência Inicio ICMS</para>
        /// </summary>
        [Column( Name = "DataVigenciaIcmsInicio", IsNullable = true )]
        public DateTime? DataVigenciaIcmsInicio { get; set; }

        /// <summary>
        ///     <para>Descrição: Data de Vigência Fim ICMS</para>
        /// </summary>
        [Column( Name = "DataVigenciaIcmsFim", IsNullable = true )]
        public DateTime? DataVigenciaIcmsFim { get; set; }

        /// <summary>
        ///     <para>Descrição: CST do PIS para Entradas</para>
        ///     <para>Obrigatório: Sim</para>
        ///     <para>Padrão: 98</para>
        /// </summary>
        [Column( Name = "CstPisCofinsEntrada", Length = 4 )]
        public string CstPisCofinsEntrada { get; set; }

        /// <summary>
        ///     <para>Descrição: CST do PIS/COFINS para Saídas</para>
        ///     <para>Obrigatório: Sim</para>
        ///     <para>Padrão: 49</para>
        /// </summary>
        [Column( Name = "CstPisCofinsSaida", Length = 4 )]
        public string CstPisCofinsSaida { get; set; }

        /// <summary>
        ///     <para>Descrição: Aliquota de PIS</para>
        ///     <para>Obrigatório: Sim</para>
        ///     <para>Padrão: 0.0000</para>
        /// </summary>
        [Column( Name = "AliquotaPis" )]
        public decimal AliquotaPis { get; set; }

        /// <summary>
        ///     <para>Descrição: Aliquota de COFINS</para>
        ///     <para>Obrigatório: Sim</para>
        ///     <para>Padrão: 0.0000</para>
        /// </summary>
        [Column( Name = "AliquotaCofins" )]
        public decimal AliquotaCofins { get; set; }

        /// <summary>
        ///     <para>Descrição: NRI (nós)</para>
        ///     <para>Obrigatório: Sim</para>
        ///     <para>Padrão: N/A</para>
        /// </summary>
        [Column( Name = "Nri", IsNullable = true )]
        public string Nri { get; set; }

        /// <summary>
        ///     <para>Descrição: Data de Vigência do PIS/COFINS Inicio</para>
        /// </summary>
        [Column( Name = "DataVigenciaPisCofinsInicio", IsNullable = true )]
        public DateTime? DataVigenciaPisCofinsInicio { get; set; }

        /// <summary>
        ///     <para>Descrição: Data de Vigência do PIS/COFINS Fim</para>
        /// </summary>
        [Column( Name = "DataVigenciaPisCofinsFim", IsNullable = true )]
        public DateTime? DataVigenciaPisCofinsFim { get; set; }

        /// <summary>
        ///     <para>Descrição: CST do IPI para Entradas</para>
        ///     <para>Obrigatório: Sim</para>
        ///     <para>Padrão: 01</para>
        /// </summary>
        [Column( Name = "CstIpiEntrada", Length = 4 )]
        public string CstIpiEntrada { get; set; }

        /// <summary>
        ///     <para>Descrição: CST do IPI para Saídas</para>
        ///     <para>Obrigatório: Sim</para>
        ///     <para>Padrão: 52</para>
        /// </summary>
        [Column( Name = "CstIpiSaida", Length = 4 )]
        public string CstIpiSaida { get; set; }

        /// <summary>
        ///     <para>Descrição: Aliquota do Ipi</para>
        ///     <para>Obrigatório: Sim</para>
        ///     <para>Padrão: 0.00</para>
        /// </summary>
        [Column( Name = "AliquotaIpi" )]
        public decimal AliquotaIpi { get; set; }

        /// <summary>
        ///     <para>Descrição: Código de enquadramento da tabela TIPI (Cod.Enq. TIPI)</para>
        ///     <para>Valor Padrão: 999</para>
        /// </summary>
        /// <remarks>
        ///     Obrigatório: Sim
        /// </remarks>
        [Column( Name = "CodigoEnquadramento" )]
        public string CodigoEnquadramento { get; set; }

        /// <summary>
        ///     <para>Descrição: Exceção do Ipi</para>
        ///     <para>Obrigatório: Sim</para>
        ///     <para>Padrão: NT</para>
        /// </summary>
        [Column( Name = "ExcecaoIpi", IsNullable = true, Length = 2 )]
        public string ExcecaoIpi { get; set; }

        /// <summary>
        ///     <para>Descrição: Usuário da Última Alteração</para>
        ///     <para>Obrigatório: Não</para>
        /// </summary>
        [BelongsTo( Name = "cUsuarioAlteracaoUltimo", ForeignKey = "cUsuario", IsNullable = true )]
        public UsuarioVO UsuarioAlteracaoUltimo { get; set; }

        /// <summary>
        ///     <para>Descrição: Data e Hora da Última Alteração</para>
        ///     <para>Obrigatório: Não</para>
        /// </summary>
        [Column( Name = "DataHoraAlteracaoUltimo", IsOnlyDatePart = false, IsNullable = true )]
        public DateTime? DataHoraAlteracaoUltimo { get; set; }

        #endregion

        #region Reforma Tributária
        /// <summary>
        /// Cclassificação Tributária da Cbs
        /// </summary>
        [Column( Name = "ClasseCbs", Length = 6, IsNullable = true )]
        public string ClasseCbs { get; set; }

        /// <summary>
        /// CST da Cbs
        /// </summary>
        [Column( Name = "CstCbs", Length = 3, IsNullable = true )]
        public string CstCbs { get; set; }

        /// <summary>
        /// Aliquota da Cbs
        /// </summary>
        [Column( Name = "AliquotaCbs", IsNullable = true )]
        public decimal? AliquotaCbs { get; set; }

        /// <summary>
        /// Redução da Cbs
        /// </summary>
        [Column( Name = "ReducaoCbs", IsNullable = true )]
        public decimal? ReducaoCbs { get; set; }

        /// <summary>
        /// Redução da Base de Cálculo da Cbs
        /// </summary>
        [Column( Name = "ReducaoBaseCalculoCbs", IsNullable = true )]
        public decimal? ReducaoBaseCalculoCbs { get; set; }

        /// <summary>
        /// Cclassificação Tributária da Ibs
        /// </summary>
        [Column( Name = "ClasseIbs", Length = 6, IsNullable = true )]
        public string ClasseIbs { get; set; }

        /// <summary>
        /// CST da Ibs
        /// </summary>
        [Column( Name = "CstIbs", Length = 3, IsNullable = true )]
        public string CstIbs { get; set; }

        /// <summary>
        /// Aliquota da Ibs
        /// </summary>
        [Column( Name = "AliquotaIbsUf", IsNullable = true )]
        public decimal? AliquotaIbsUf { get; set; }

        /// <summary>
        /// Aliquota da Ibs Municipal
        /// </summary>
        [Column( Name = "AliquotaIbsMun", IsNullable = true )]
        public decimal? AliquotaIbsMun { get; set; }

        /// <summary>
        /// Redução da Ibs
        /// </summary>
        [Column( Name = "ReducaoIbs", IsNullable = true )]
        public decimal? ReducaoIbs { get; set; }

        /// <summary>
        /// Redução da Base de Cálculo da Ibs
        /// </summary>
        [Column( Name = "ReducaoBaseCalculoIbs", IsNullable = true )]
        public decimal? ReducaoBaseCalculoIbs { get; set; }

        #endregion

    }
}
