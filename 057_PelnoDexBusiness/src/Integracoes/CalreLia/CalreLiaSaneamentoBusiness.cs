/*
 * Fetches tax rules for product packages from an external rule service, stores them as
 * CalreLiaRegraTributariaVO rows, converts them into local RegraTributariaVO rules and links those
 * to packages and products. A run (CalreLiaSaneamentoFiscalVO) is opened and filled with Pendente
 * items. It is then queried in pages of 500 trimmed EANs through BuildSaneamentoEnv and
 * RegrasFiscaisService, and GetSaneamentoResultFromResponse turns each response group into one
 * rule tied to the items that sent its EAN. ProcessarSaneamentoResult saves those rules and marks
 * items Consultado or NaoEncontrado. ExecuteSaneamentoPorEan runs only when no Pendente items are
 * left; it builds local rules, marks items Encontrado and closes the run, while a second path
 * works by external product code instead of EAN.
 */
using Dapper;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.CalreLia;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Pessoa;
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Extension;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.CalreLia.Model.Models;
using PelnoDex.Domain.Entities.CalreLia.Enums;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Business.Preferencias;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Cadastros.EFD;

namespace PelnoDex.Business.Integracoes.CalreLia
{
    public partial class CalreLiaSaneamentoBusiness
    {
        /// <summary>
        /// SQL LIKE patterns. Used with IsNotLike or NOT LIKE, they keep packages whose barcode
        /// starts with 999 or 888 out of the pending and consulted item queries, package selection,
        /// the package count, invoice item loading and the package rule update. The per-run item
        /// counts and the package query of the description-based path do not apply them.
        /// </summary>
        public const string EAN_INVALID_PREFIX_999 = "999%";
        public const string EAN_INVALID_PREFIX_888 = "888%";

        /// <summary>
        /// Company and user given at construction. The company is written onto new runs, parsed
        /// rules and local rules, and its Id filters most queries. The user fills the audit fields:
        /// opening, closing, last search, creation and last change.
        /// </summary>
        readonly EmpresaVO _empresa;
        readonly UsuarioVO _usuario;
        /// <summary>
        /// One service instance per business object; every RequestRegrasFiscais call made in this
        /// class goes through it.
        /// </summary>
        readonly RegrasFiscaisService _regrasFiscaisService;

        /// <summary>
        /// Regime read once in the constructor. TratarGrupo passes its Id to the PIS/COFINS and
        /// ICMS parsers, and the local-rule builder reads it to choose between CSOSN and CST.
        /// BuildSaneamentoEnv fetches its own copy for the request header.
        /// </summary>
        public EfdRegimeFiscalVO _regimeFiscal;

        #region Constructor Method
        //Construtor do objeto CalreLiaSaneamentoBusiness
        public CalreLiaSaneamentoBusiness(EmpresaVO empresa, UsuarioVO usuario)
        {
            _empresa = empresa;
            _usuario = usuario;
            _regrasFiscaisService = new RegrasFiscaisService();

            // Because the regime is captured here, a change to the company's fiscal preference
            // after construction affects request headers, which read it per call, but not parsing
            // or rule building on this instance.
            _regimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(empresa, false);
        }
        #endregion

        #region ExpressionArray Static Properties
        /// <summary>
        /// Backing fields of the cached column lists below. Each getter builds its array on first
        /// read and stores it in its static field, so all instances of the class share one array
        /// per list. The lambdas name the properties to load or write, and for references the
        /// nested Ids; the VO they capture is a fresh, empty instance, not data.
        /// </summary>
        static IEnumerable<System.Linq.Expressions.Expression<Func<object>>> _expressionArrayCalreliaRegraTributariaVO;

        /// <summary>
        /// Columns loaded for the company's stored rules in
        /// InsertOrUpdateAllRegraTributariasVeltatecFromCalreLiaRegraTributarias: every parsed
        /// field plus Id, the company and creator Ids, the creation time and the last-change user
        /// and time.
        /// </summary>
        static IEnumerable<System.Linq.Expressions.Expression<Func<object>>> ExpressionArrayCalreliaRegraTributariaVO
        {
            get
            {
                // A new VO is created on each read even after the array exists; only on the first
                // read does it end up captured by the stored lambdas.
                CalreLiaRegraTributariaVO calreliaRegraTributariaVO = new CalreLiaRegraTributariaVO();
                _expressionArrayCalreliaRegraTributariaVO = _expressionArrayCalreliaRegraTributariaVO ?? new System.Linq.Expressions.Expression<Func<object>>[]
                {
                    () => calreliaRegraTributariaVO.Id,
                    () => calreliaRegraTributariaVO.Empresa.Id,
                    () => calreliaRegraTributariaVO.Usuario.Id,
                    () => calreliaRegraTributariaVO.DataHoraHistorico,
                    () => calreliaRegraTributariaVO.CpfCnpj,
                    () => calreliaRegraTributariaVO.Uf,
                    () => calreliaRegraTributariaVO.CodigoGrupo,
                    () => calreliaRegraTributariaVO.Ncm,
                    () => calreliaRegraTributariaVO.Cest,
                    () => calreliaRegraTributariaVO.ListaMedicamento,
                    () => calreliaRegraTributariaVO.TipoMedicamento,
                    () => calreliaRegraTributariaVO.CodigoAnp,
                    () => calreliaRegraTributariaVO.AliquotaIcmsPdv,
                    () => calreliaRegraTributariaVO.SimbologiaIcmsPdv,
                    () => calreliaRegraTributariaVO.CstIcms,
                    () => calreliaRegraTributariaVO.Csosn,
                    () => calreliaRegraTributariaVO.AliquotaIcms,
                    () => calreliaRegraTributariaVO.ReducaoIcms,
                    () => calreliaRegraTributariaVO.ReducaoIcmsSt,
                    () => calreliaRegraTributariaVO.AliquotaIcmsSt,
                    () => calreliaRegraTributariaVO.Iva,
                    () => calreliaRegraTributariaVO.Fcp,
                    () => calreliaRegraTributariaVO.CodigoBeneficio,
                    () => calreliaRegraTributariaVO.PercentualDiferimentoIcms,
                    () => calreliaRegraTributariaVO.Antecipado,
                    () => calreliaRegraTributariaVO.CfopCompra,
                    () => calreliaRegraTributariaVO.CfopVenda,
                    () => calreliaRegraTributariaVO.Desonerado,
                    () => calreliaRegraTributariaVO.PercentualIcmsDesonerado,
                    () => calreliaRegraTributariaVO.ExcecaoIcms,
                    () => calreliaRegraTributariaVO.DataVigenciaIcmsInicio,
                    () => calreliaRegraTributariaVO.DataVigenciaIcmsFim,
                    () => calreliaRegraTributariaVO.CstPisCofinsEntrada,
                    () => calreliaRegraTributariaVO.CstPisCofinsSaida,
                    () => calreliaRegraTributariaVO.AliquotaPis,
                    () => calreliaRegraTributariaVO.AliquotaCofins,
                    () => calreliaRegraTributariaVO.ClasseCbs,
                    () => calreliaRegraTributariaVO.CstCbs,
                    () => calreliaRegraTributariaVO.AliquotaCbs,
                    () => calreliaRegraTributariaVO.ReducaoCbs,
                    () => calreliaRegraTributariaVO.ReducaoBaseCalculoCbs,
                    () => calreliaRegraTributariaVO.ClasseIbs,
                    () => calreliaRegraTributariaVO.CstIbs,
                    () => calreliaRegraTributariaVO.AliquotaIbsUf,
                    () => calreliaRegraTributariaVO.AliquotaIbsMun,
                    () => calreliaRegraTributariaVO.ReducaoIbs,
                    () => calreliaRegraTributariaVO.ReducaoBaseCalculoIbs,
                    () => calreliaRegraTributariaVO.Nri,
                    () => calreliaRegraTributariaVO.DataVigenciaPisCofinsInicio,
                    () => calreliaRegraTributariaVO.DataVigenciaPisCofinsFim,
                    () => calreliaRegraTributariaVO.CstIpiEntrada,
                    () => calreliaRegraTributariaVO.CstIpiSaida,
                    () => calreliaRegraTributariaVO.AliquotaIpi,
                    () => calreliaRegraTributariaVO.CodigoEnquadramento,
                    () => calreliaRegraTributariaVO.ExcecaoIpi,
                    () => calreliaRegraTributariaVO.UsuarioAlteracaoUltimo.Id,
                    () => calreliaRegraTributariaVO.DataHoraAlteracaoUltimo
                };
                return _expressionArrayCalreliaRegraTributariaVO;
            }
        }

        static System.Linq.Expressions.Expression<Func<object>>[] _expressionArrayRegraTributariaVeltatecUpdateSet;

        /// <summary>
        /// Columns overwritten when
        /// InsertOrUpdateAllRegraTributariasVeltatecFromCalreLiaRegraTributarias updates local
        /// rules already linked to a stored rule. Descricao, Empresa, DataUltimaAlteracao,
        /// AliquotaIcmsEcfSaida, CstIcmsEntrada, every Fora field and the four Is flags are absent,
        /// so an update leaves them as stored. The insert path calls SaveSingleOperation without a
        /// column list.
        /// </summary>
        static System.Linq.Expressions.Expression<Func<object>>[] ExpressionArrayRegraTributariaVeltatecUpdateSet
        {
            get
            {
                RegraTributariaVO regraTributaria = new RegraTributariaVO();
                _expressionArrayRegraTributariaVeltatecUpdateSet = _expressionArrayRegraTributariaVeltatecUpdateSet ?? ExpressionList.NewArray(() => regraTributaria.CstIcmsSaida,
                                                                                                                                            () => regraTributaria.AliquotaIcmsSaida,
                                                                                                                                            () => regraTributaria.AliquotaReducaoIcmsSaida,
                                                                                                                                            () => regraTributaria.AliquotaReducaoIcmsStSaida,
                                                                                                                                            () => regraTributaria.AliquotaIcmsStSaida,
                                                                                                                                            () => regraTributaria.MvaSaida,
                                                                                                                                            () => regraTributaria.CfopEntrada,
                                                                                                                                            () => regraTributaria.CfopSaida,
                                                                                                                                            () => regraTributaria.CstIpiEntrada,
                                                                                                                                            () => regraTributaria.CstIpiSaida,
                                                                                                                                            () => regraTributaria.AliquotaIpiSaida,
                                                                                                                                            () => regraTributaria.CstPisEntrada,
                                                                                                                                            () => regraTributaria.CstPisSaida,
                                                                                                                                            () => regraTributaria.AliquotaPisSaida,
                                                                                                                                            () => regraTributaria.CstCofinsEntrada,
                                                                                                                                            () => regraTributaria.CstCofinsSaida,
                                                                                                                                            () => regraTributaria.AliquotaCofinsSaida,
                                                                                                                                            () => regraTributaria.ClassificacaoTributariaCbs,
                                                                                                                                            () => regraTributaria.AliquotaCbs,
                                                                                                                                            () => regraTributaria.ReducaoCbs,
                                                                                                                                            () => regraTributaria.ReducaoBaseCalculoCbs,
                                                                                                                                            () => regraTributaria.ClassificacaoTributariaIbs,
                                                                                                                                            () => regraTributaria.AliquotaIbsUf,
                                                                                                                                            () => regraTributaria.AliquotaIbsMun,
                                                                                                                                            () => regraTributaria.ReducaoIbs,
                                                                                                                                            () => regraTributaria.ReducaoBaseCalculoIbs,
                                                                                                                                            () => regraTributaria.CalreLiaRegraTributaria);
                return _expressionArrayRegraTributariaVeltatecUpdateSet;
            }
        }

        static System.Linq.Expressions.Expression<Func<object>>[] _expressionArrayCalreliaRegraTributariaToInsert;
        /// <summary>
        /// Columns written when InsertOrUpdateCalreLiaRegraTributaria inserts a rule: key, company,
        /// creator and creation time plus every parsed field. The last-change user and time are not
        /// written on insert.
        /// </summary>
        static System.Linq.Expressions.Expression<Func<object>>[] ExpressionArrayCalreliaRegraTributariaToInsert
        {
            get
            {
                CalreLiaRegraTributariaVO calreliaRegraTributariaVO = new CalreLiaRegraTributariaVO();
                _expressionArrayCalreliaRegraTributariaToInsert = _expressionArrayCalreliaRegraTributariaToInsert ?? ExpressionList.NewArray(() => calreliaRegraTributariaVO.Id,
                                                                                                                                           () => calreliaRegraTributariaVO.Empresa,
                                                                                                                                           () => calreliaRegraTributariaVO.Usuario,
                                                                                                                                           () => calreliaRegraTributariaVO.DataHoraHistorico,
                                                                                                                                           () => calreliaRegraTributariaVO.CpfCnpj,
                                                                                                                                           () => calreliaRegraTributariaVO.Uf,
                                                                                                                                           () => calreliaRegraTributariaVO.CodigoGrupo,
                                                                                                                                           () => calreliaRegraTributariaVO.Ncm,
                                                                                                                                           () => calreliaRegraTributariaVO.Cest,
                                                                                                                                           () => calreliaRegraTributariaVO.ListaMedicamento,
                                                                                                                                           () => calreliaRegraTributariaVO.TipoMedicamento,
                                                                                                                                           () => calreliaRegraTributariaVO.CodigoAnp,
                                                                                                                                           () => calreliaRegraTributariaVO.AliquotaIcmsPdv,
                                                                                                                                           () => calreliaRegraTributariaVO.SimbologiaIcmsPdv,
                                                                                                                                           () => calreliaRegraTributariaVO.CstIcms,
                                                                                                                                           () => calreliaRegraTributariaVO.Csosn,
                                                                                                                                           () => calreliaRegraTributariaVO.AliquotaIcms,
                                                                                                                                           () => calreliaRegraTributariaVO.ReducaoIcms,
                                                                                                                                           () => calreliaRegraTributariaVO.ReducaoIcmsSt,
                                                                                                                                           () => calreliaRegraTributariaVO.AliquotaIcmsSt,
                                                                                                                                           () => calreliaRegraTributariaVO.Iva,
                                                                                                                                           () => calreliaRegraTributariaVO.Fcp,
                                                                                                                                           () => calreliaRegraTributariaVO.CodigoBeneficio,
                                                                                                                                           () => calreliaRegraTributariaVO.PercentualDiferimentoIcms,
                                                                                                                                           () => calreliaRegraTributariaVO.Antecipado,
                                                                                                                                           () => calreliaRegraTributariaVO.CfopCompra,
                                                                                                                                           () => calreliaRegraTributariaVO.CfopVenda,
                                                                                                                                           () => calreliaRegraTributariaVO.Desonerado,
                                                                                                                                           () => calreliaRegraTributariaVO.PercentualIcmsDesonerado,
                                                                                                                                           () => calreliaRegraTributariaVO.ExcecaoIcms,
                                                                                                                                           () => calreliaRegraTributariaVO.DataVigenciaIcmsInicio,
                                                                                                                                           () => calreliaRegraTributariaVO.DataVigenciaIcmsFim,
                                                                                                                                           () => calreliaRegraTributariaVO.CstPisCofinsEntrada,
                                                                                                                                           () => calreliaRegraTributariaVO.CstPisCofinsSaida,
                                                                                                                                           () => calreliaRegraTributariaVO.AliquotaPis,
                                                                                                                                           () => calreliaRegraTributariaVO.AliquotaCofins,
                                                                                                                                           () => calreliaRegraTributariaVO.ClasseCbs,
                                                                                                                                           () => calreliaRegraTributariaVO.CstCbs,
                                                                                                                                           () => calreliaRegraTributariaVO.AliquotaCbs,
                                                                                                                                           () => calreliaRegraTributariaVO.ReducaoCbs,
                                                                                                                                           () => calreliaRegraTributariaVO.ReducaoBaseCalculoCbs,
                                                                                                                                           () => calreliaRegraTributariaVO.ClasseIbs,
                                                                                                                                           () => calreliaRegraTributariaVO.CstIbs,
                                                                                                                                           () => calreliaRegraTributariaVO.AliquotaIbsUf,
                                                                                                                                           () => calreliaRegraTributariaVO.AliquotaIbsMun,
                                                                                                                                           () => calreliaRegraTributariaVO.ReducaoIbs,
                                                                                                                                           () => calreliaRegraTributariaVO.ReducaoBaseCalculoIbs,
                                                                                                                                           () => calreliaRegraTributariaVO.Nri,
                                                                                                                                           () => calreliaRegraTributariaVO.DataVigenciaPisCofinsInicio,
                                                                                                                                           () => calreliaRegraTributariaVO.DataVigenciaPisCofinsFim,
                                                                                                                                           () => calreliaRegraTributariaVO.CstIpiEntrada,
                                                                                                                                           () => calreliaRegraTributariaVO.CstIpiSaida,
                                                                                                                                           () => calreliaRegraTributariaVO.AliquotaIpi,
                                                                                                                                           () => calreliaRegraTributariaVO.CodigoEnquadramento,
                                                                                                                                           () => calreliaRegraTributariaVO.ExcecaoIpi);
                return _expressionArrayCalreliaRegraTributariaToInsert;
            }
        }

        static System.Linq.Expressions.Expression<Func<object>>[] _expressionArrayCalreliaRegraTributariaToUpdate;
        /// <summary>
        /// Columns written when InsertOrUpdateCalreLiaRegraTributaria updates an existing rule. Id,
        /// Empresa, Usuario and DataHoraHistorico are omitted, so the creator and creation time
        /// written at insert stay untouched; the last-change user and time are added instead.
        /// </summary>
        static System.Linq.Expressions.Expression<Func<object>>[] ExpressionArrayCalreliaRegraTributariaToUpdate
        {
            get
            {
                CalreLiaRegraTributariaVO calreliaRegraTributariaVO = new CalreLiaRegraTributariaVO();
                _expressionArrayCalreliaRegraTributariaToUpdate = _expressionArrayCalreliaRegraTributariaToUpdate ?? ExpressionList.NewArray(() => calreliaRegraTributariaVO.CpfCnpj,
                                                                                                                                            () => calreliaRegraTributariaVO.Uf,
                                                                                                                                            () => calreliaRegraTributariaVO.CodigoGrupo,
                                                                                                                                            () => calreliaRegraTributariaVO.Ncm,
                                                                                                                                            () => calreliaRegraTributariaVO.Cest,
                                                                                                                                            () => calreliaRegraTributariaVO.ListaMedicamento,
                                                                                                                                            () => calreliaRegraTributariaVO.TipoMedicamento,
                                                                                                                                            () => calreliaRegraTributariaVO.CodigoAnp,
                                                                                                                                            () => calreliaRegraTributariaVO.AliquotaIcmsPdv,
                                                                                                                                            () => calreliaRegraTributariaVO.SimbologiaIcmsPdv,
                                                                                                                                            () => calreliaRegraTributariaVO.CstIcms,
                                                                                                                                            () => calreliaRegraTributariaVO.Csosn,
                                                                                                                                            () => calreliaRegraTributariaVO.AliquotaIcms,
                                                                                                                                            () => calreliaRegraTributariaVO.ReducaoIcms,
                                                                                                                                            () => calreliaRegraTributariaVO.ReducaoIcmsSt,
                                                                                                                                            () => calreliaRegraTributariaVO.AliquotaIcmsSt,
                                                                                                                                            () => calreliaRegraTributariaVO.Iva,
                                                                                                                                            () => calreliaRegraTributariaVO.Fcp,
                                                                                                                                            () => calreliaRegraTributariaVO.CodigoBeneficio,
                                                                                                                                            () => calreliaRegraTributariaVO.PercentualDiferimentoIcms,
                                                                                                                                            () => calreliaRegraTributariaVO.Antecipado,
                                                                                                                                            () => calreliaRegraTributariaVO.CfopCompra,
                                                                                                                                            () => calreliaRegraTributariaVO.CfopVenda,
                                                                                                                                            () => calreliaRegraTributariaVO.Desonerado,
                                                                                                                                            () => calreliaRegraTributariaVO.PercentualIcmsDesonerado,
                                                                                                                                            () => calreliaRegraTributariaVO.ExcecaoIcms,
                                                                                                                                            () => calreliaRegraTributariaVO.DataVigenciaIcmsInicio,
                                                                                                                                            () => calreliaRegraTributariaVO.DataVigenciaIcmsFim,
                                                                                                                                            () => calreliaRegraTributariaVO.CstPisCofinsEntrada,
                                                                                                                                            () => calreliaRegraTributariaVO.CstPisCofinsSaida,
                                                                                                                                            () => calreliaRegraTributariaVO.AliquotaPis,
                                                                                                                                            () => calreliaRegraTributariaVO.AliquotaCofins,
                                                                                                                                            () => calreliaRegraTributariaVO.ClasseCbs,
                                                                                                                                            () => calreliaRegraTributariaVO.CstCbs,
                                                                                                                                            () => calreliaRegraTributariaVO.AliquotaCbs,
                                                                                                                                            () => calreliaRegraTributariaVO.ReducaoCbs,
                                                                                                                                            () => calreliaRegraTributariaVO.ReducaoBaseCalculoCbs,
                                                                                                                                            () => calreliaRegraTributariaVO.ClasseIbs,
                                                                                                                                            () => calreliaRegraTributariaVO.CstIbs,
                                                                                                                                            () => calreliaRegraTributariaVO.AliquotaIbsUf,
                                                                                                                                            () => calreliaRegraTributariaVO.AliquotaIbsMun,
                                                                                                                                            () => calreliaRegraTributariaVO.ReducaoIbs,
                                                                                                                                            () => calreliaRegraTributariaVO.ReducaoBaseCalculoIbs,
                                                                                                                                            () => calreliaRegraTributariaVO.Nri,
                                                                                                                                            () => calreliaRegraTributariaVO.DataVigenciaPisCofinsInicio,
                                                                                                                                            () => calreliaRegraTributariaVO.DataVigenciaPisCofinsFim,
                                                                                                                                            () => calreliaRegraTributariaVO.CstIpiEntrada,
                                                                                                                                            () => calreliaRegraTributariaVO.CstIpiSaida,
                                                                                                                                            () => calreliaRegraTributariaVO.AliquotaIpi,
                                                                                                                                            () => calreliaRegraTributariaVO.CodigoEnquadramento,
                                                                                                                                            () => calreliaRegraTributariaVO.ExcecaoIpi,
                                                                                                                                            () => calreliaRegraTributariaVO.UsuarioAlteracaoUltimo,
                                                                                                                                            () => calreliaRegraTributariaVO.DataHoraAlteracaoUltimo);
                return _expressionArrayCalreliaRegraTributariaToUpdate;
            }
        }

        static System.Linq.Expressions.Expression<Func<object>>[] _expressionArrayRegraTributariaToSave;

        /// <summary>
        /// Columns saved by InsertAndUpdateRegraTributariaCalreLia for both insert and update of a
        /// local rule. It covers description, company, the ICMS, CFOP, IPI, PIS and COFINS fields
        /// with their Fora variants, the link and the four Is flags. The CBS and IBS fields that
        /// the builder sets are not in this list.
        /// </summary>
        static System.Linq.Expressions.Expression<Func<object>>[] ExpressionArrayRegraTributariaToSave
        {
            get
            {
                RegraTributariaVO regraTributaria = new RegraTributariaVO();
                _expressionArrayRegraTributariaToSave = _expressionArrayRegraTributariaToSave ?? ExpressionList.NewArray(() => regraTributaria.Descricao,
                                                                                                                         () => regraTributaria.Empresa,
                                                                                                                         () => regraTributaria.DataUltimaAlteracao,
                                                                                                                         () => regraTributaria.AliquotaIcmsEcfSaida,

                                                                                                                         () => regraTributaria.CstIcmsEntrada,
                                                                                                                         () => regraTributaria.CstIcmsSaida,
                                                                                                                         () => regraTributaria.CstIcmsSaidaFora,

                                                                                                                         () => regraTributaria.AliquotaIcmsSaida,
                                                                                                                         () => regraTributaria.AliquotaIcmsSaidaFora,

                                                                                                                         () => regraTributaria.AliquotaReducaoIcmsSaida,
                                                                                                                         () => regraTributaria.AliquotaReducaoIcmsStSaida,

                                                                                                                         () => regraTributaria.AliquotaIcmsStSaida,
                                                                                                                         () => regraTributaria.AliquotaIcmsStSaidaFora,

                                                                                                                         () => regraTributaria.MvaSaida,
                                                                                                                         () => regraTributaria.MvaSaidaFora,

                                                                                                                         () => regraTributaria.CfopEntrada,
                                                                                                                         () => regraTributaria.CfopEntradaFora,
                                                                                                                         () => regraTributaria.CfopSaida,
                                                                                                                         () => regraTributaria.CfopSaidaFora,

                                                                                                                         () => regraTributaria.CstIpiEntrada,
                                                                                                                         () => regraTributaria.CstIpiSaida,
                                                                                                                         () => regraTributaria.CstIpiSaidaFora,

                                                                                                                         () => regraTributaria.AliquotaIpiSaida,
                                                                                                                         () => regraTributaria.AliquotaIpiSaidaFora,

                                                                                                                         () => regraTributaria.CstPisEntrada,
                                                                                                                         () => regraTributaria.CstPisSaida,
                                                                                                                         () => regraTributaria.CstPisSaidaFora,

                                                                                                                         () => regraTributaria.AliquotaPisSaida,
                                                                                                                         () => regraTributaria.AliquotaPisSaidaFora,

                                                                                                                         () => regraTributaria.CstCofinsEntrada,
                                                                                                                         () => regraTributaria.CstCofinsSaida,
                                                                                                                         () => regraTributaria.CstCofinsSaidaFora,

                                                                                                                         () => regraTributaria.AliquotaCofinsSaida,
                                                                                                                         () => regraTributaria.AliquotaCofinsSaidaFora,

                                                                                                                         () => regraTributaria.CalreLiaRegraTributaria,

                                                                                                                         () => regraTributaria.IsImportarIpiNotaEntrada,
                                                                                                                         () => regraTributaria.IsSomaIpiOutrasDespesasEntrada,
                                                                                                                         () => regraTributaria.IsUsarIcmsNotaEntrada,
                                                                                                                         () => regraTributaria.IsUsarIcmsStNotaEntrada);
                return _expressionArrayRegraTributariaToSave;
            }
        }
        #endregion

        #region GetSaneamentoResultFromResponse Method
        /// <summary>
        /// Turns one service response into a CalreLiaSaneamentoResult. Each group with rules
        /// becomes one CalreLiaRegraTributariaVO, built by TratarGrupo and TratarCabecalho, wrapped
        /// in a CalreLiaRegraTributariaProcessada that holds the batch items whose EAN the group
        /// lists. The result also carries the header's sent and returned counts, a map from trimmed
        /// EAN to rule and a map from rule PrimaryKey to rule. Nothing is written to the database
        /// here; ProcessarSaneamentoResult and the product-code path persist from this result.
        /// </summary>
        public CalreLiaSaneamentoResult GetSaneamentoResultFromResponse(
            SaneamentoRet retorno,
            IDictionary<string, List<CalreLiaSaneamentoFiscalItemVO>> eanSanemaentoItemDictionary)
        {
            // A new result per response; it keeps the caller's batch map so that later steps can
            // tell which EANs were sent.
            CalreLiaSaneamentoResult saneamentoResult = new CalreLiaSaneamentoResult();
            // May be null: the product-code path passes null, in which case no items get linked
            // but the EAN-to-rule map is still filled from the response.
            saneamentoResult.EanSanemaentoItemDictionary = eanSanemaentoItemDictionary;

            // These two header counts drive UpdateSaneamentoItemAsNaoEncontrados: when they are
            // equal it marks nothing as not found.
            saneamentoResult.QtdProdutosEnviados = retorno.cabecalho.prodEnv;
            saneamentoResult.QtdProdutosEncontrados = retorno.cabecalho.prodRet;
            // The raw response is kept on the result alongside the parsed maps.
            saneamentoResult.SaneamentoRet = retorno;

            // Filled across all groups by GetEanListFromResponse; an EAN present here counts as
            // found for the whole batch.
            Dictionary<string, CalreLiaRegraTributariaVO> eanRegraDictionary = new Dictionary<string, CalreLiaRegraTributariaVO>();
            Dictionary<string, CalreLiaRegraTributariaVO> calreLiaRegraTributariaDictionary = new Dictionary<string, CalreLiaRegraTributariaVO>();
            List<CalreLiaRegraTributariaProcessada> regrasTributariasProcessadas = new List<CalreLiaRegraTributariaProcessada>();

            foreach (Veltatec.CalreLia.Model.Models.Grupo grupo in retorno.grupo)
            {
                // A group whose regra array is empty yields no rule, and its EANs never reach
                // eanRegraDictionary, so within the batch they are treated like EANs the service
                // did not return.
                if (grupo.regra?.Length == 0)
                {
                    continue;
                }

                // TratarGrupo builds the rule from the group body, and TratarCabecalho then stamps
                // the response header's CNPJ on it; both write into the same new object.
                CalreLiaRegraTributariaVO calreliaRegraTributaria = TratarGrupo(grupo);
                TratarCabecalho(calreliaRegraTributaria, retorno.cabecalho);

                // Besides returning the matched items, this sets CalreLiaRegraTributaria on the
                // caller's item objects and records each listed batch EAN in eanRegraDictionary.
                IDictionary<string, List<CalreLiaSaneamentoFiscalItemVO>> eanListDictioanry = GetEanListFromResponse(eanSanemaentoItemDictionary, eanRegraDictionary, calreliaRegraTributaria, grupo.produto);

                CalreLiaRegraTributariaProcessada regraTributariaProcessada = new CalreLiaRegraTributariaProcessada
                {
                    CalreLiaRegraTributaria = calreliaRegraTributaria,
                    EanRetornoValidoDictionary = eanListDictioanry
                };

                // Keyed by the rule's PrimaryKey through AddUnique.
                // EfetuarSaneamentoDeEmbalagensExistentesPorDescricao takes the first value of
                // this map as the product's rule.
                calreLiaRegraTributariaDictionary.AddUnique(calreliaRegraTributaria.PrimaryKey, calreliaRegraTributaria);

                // Every group that was not skipped is kept here, even when none of its EANs
                // matched a batch item; SaveCalreLiaRegrasTributariasResult saves all of them.
                regrasTributariasProcessadas.Add(regraTributariaProcessada);
            }

            saneamentoResult.RegrasTributariasProcessadas = regrasTributariasProcessadas;
            saneamentoResult.CalreLiaRegraTributariaDictionary = calreLiaRegraTributariaDictionary;
            saneamentoResult.EanRegraDicitonary = eanRegraDictionary;

            return saneamentoResult;
        }
        #endregion

        #region GetEanListFromResponse Method
        /// <summary>
        /// Links each EAN in a group to that group's rule. Returns only the batch items that were
        /// actually sent. As a side effect it sets CalreLiaRegraTributaria on those item objects.
        /// </summary>
        IDictionary<string, List<CalreLiaSaneamentoFiscalItemVO>> GetEanListFromResponse(
             IDictionary<string, List<CalreLiaSaneamentoFiscalItemVO>> eanSanemaentoItemDictionary,
             Dictionary<string, CalreLiaRegraTributariaVO> eanRegraDictionary,
             CalreLiaRegraTributariaVO calreliaRegraTributaria,
             IList<string> eanResponseList)
        {
            Dictionary<string, List<CalreLiaSaneamentoFiscalItemVO>> eanListDictionary = new Dictionary<string, List<CalreLiaSaneamentoFiscalItemVO>>();

            // A null or empty product list returns an empty dictionary, so the rule's
            // CalreLiaRegraTributariaProcessada has no items to mark Consultado.
            if (eanResponseList?.Count > 0)
            {
                foreach (string ean in eanResponseList)
                {
                    // Leading zeros are removed so response EANs match keys built with TratarEan
                    // on the request side; for example "0007891234" and "7891234" both become
                    // "7891234".
                    string eanTratado = TratarEan(ean);
                    // With no batch dictionary, as on the product-code path, item linking is
                    // skipped and every response EAN still goes to eanRegraDictionary.
                    if (eanSanemaentoItemDictionary != null)
                    {
                        // An EAN not in the batch is skipped before eanRegraDictionary is touched,
                        // so when a dictionary is given only batch EANs are recorded there.
                        if (!eanSanemaentoItemDictionary.ContainsKey(eanTratado))
                        {
                            continue;
                        }

                        List<CalreLiaSaneamentoFiscalItemVO> eanItemList = eanSanemaentoItemDictionary[eanTratado];

                        foreach (CalreLiaSaneamentoFiscalItemVO calreliaSanemaentoFiscalItemConsulta in eanItemList)
                        {
                            // Mutates the same item objects held in the caller's dictionary; they
                            // keep this rule reference after the call returns.
                            calreliaSanemaentoFiscalItemConsulta.CalreLiaRegraTributaria = calreliaRegraTributaria;
                        }

                        // The returned dictionary shares its lists with the batch dictionary
                        // rather than copying them.
                        eanListDictionary.AddUnique(eanTratado, eanItemList);
                    }

                    // Shared across all groups of one response;
                    // UpdateSaneamentoItemAsNaoEncontrados treats any batch EAN absent from it as
                    // not found.
                    eanRegraDictionary.AddUnique(eanTratado, calreliaRegraTributaria);
                }
            }

            return eanListDictionary;
        }
        #endregion

        /// <summary>
        /// Copies the response header's CNPJ onto the rule so it is stored with the parsed fields;
        /// every rule from one response gets the same value.
        /// </summary>
        void TratarCabecalho(CalreLiaRegraTributariaVO calreliaRegraTributaria, retCabecalho cabecalho)
        {
            calreliaRegraTributaria.CpfCnpj = cabecalho.cnpj;
        }

        CalreLiaRegraTributariaVO TratarGrupo(Grupo grupo)
        {
            CalreLiaRegraTributariaVO calreliaRegraTributaria = new CalreLiaRegraTributariaVO();
            // The group code is the rule's Id; existing stored rules are later matched on this
            // rule's PrimaryKey, and CodigoGrupo keeps the same code as a number.
            calreliaRegraTributaria.Id = grupo.codigo;
            calreliaRegraTributaria.Empresa = _empresa;

            calreliaRegraTributaria.CodigoGrupo = grupo.codigo.ToDouble();
            calreliaRegraTributaria.Ncm = grupo.ncm.GetNullIfEmpty();
            calreliaRegraTributaria.Cest = grupo.cest.GetNullIfEmpty();
            calreliaRegraTributaria.ListaMedicamento = grupo.lista;
            calreliaRegraTributaria.TipoMedicamento = grupo.tipo;

            // PIS/COFINS and ICMS receive the regime Id for the Simples Nacional overrides; IPI,
            // CBS and IBS are copied as given.
            TratarPisCofins(calreliaRegraTributaria, grupo.piscofins, _regimeFiscal.Id);
            TratarIpi(calreliaRegraTributaria, grupo.ipi);
            // ICMS comes from the first regra entry only. IBS is taken from that same first entry
            // and is read after CBS, which sits on the group itself.
            TratarRegraIcmsArray(calreliaRegraTributaria, grupo.regra, _regimeFiscal.Id);

            TratarCbs(calreliaRegraTributaria, grupo.cbs);

            TratarRegraIbsArray(calreliaRegraTributaria, grupo.regra);

            return calreliaRegraTributaria;
        }

        /// <summary>
        /// Take(1) limits processing to the first entry; any further regra entries in the group are
        /// ignored.
        /// </summary>
        static void TratarRegraIcmsArray(CalreLiaRegraTributariaVO calreliaRegraTributaria, Regra[] regraArray, double? regimeFiscalId)
        {
            foreach (Regra regra in regraArray.Take(1))
            {
                TratarRegraIcms(calreliaRegraTributaria, regra, regimeFiscalId);
            }
        }

        /// <summary>
        /// Copies one ICMS entry field by field; only pICMSPDV goes through ToDecimal, and the rest
        /// are assigned as they come from the response.
        /// </summary>
        static void TratarRegraIcms(CalreLiaRegraTributariaVO calreliaRegraTributaria, Regra regra, double? regimeFiscalId)
        {
            calreliaRegraTributaria.Uf = regra.uf;
            calreliaRegraTributaria.AliquotaIcmsPdv = regra.pICMSPDV.ToDecimal();
            calreliaRegraTributaria.SimbologiaIcmsPdv = regra.simbPDV;
            calreliaRegraTributaria.CstIcms = regra.cst;
            calreliaRegraTributaria.Csosn = regra.csosn;
            calreliaRegraTributaria.AliquotaIcms = regra.aliqicms;
            calreliaRegraTributaria.ReducaoIcms = regra.reducaobcicms;
            calreliaRegraTributaria.ReducaoIcmsSt = regra.reducaobcicmsst;
            calreliaRegraTributaria.AliquotaIcmsSt = regra.aliqicmsst;
            calreliaRegraTributaria.Iva = regra.iva;
            calreliaRegraTributaria.Fcp = regra.fcp;
            calreliaRegraTributaria.CodigoBeneficio = regra.codBenef;
            calreliaRegraTributaria.PercentualDiferimentoIcms = regra.pDifer;
            calreliaRegraTributaria.Antecipado = regra.antecipado;
            calreliaRegraTributaria.CfopCompra = regra.cfopCompra;
            calreliaRegraTributaria.CfopVenda = regra.cfopVenda;
            calreliaRegraTributaria.Desonerado = regra.desonerado;
            calreliaRegraTributaria.PercentualIcmsDesonerado = regra.icmsdeson;
            calreliaRegraTributaria.ExcecaoIcms = regra.excecao;
            calreliaRegraTributaria.DataVigenciaIcmsInicio = regra.dtVigIni;
            calreliaRegraTributaria.DataVigenciaIcmsFim = regra.dtVigFin;

            // Under Simples Nacional, CSOSN 101 or 102 zeroes both ICMS rates. Example: regime
            // Simples, csosn "102" and aliqicms 18 give AliquotaIcms 0 and AliquotaIcmsPdv 0,
            // while csosn "500" keeps 18. Other regimes keep the response rates whatever the
            // CSOSN.
            if (regimeFiscalId == (double)EfdRegimeFiscalEnum.SIMPLES_NACIONAL)
            {
                switch (calreliaRegraTributaria.Csosn)
                {
                    case "101":
                    case "102":
                        calreliaRegraTributaria.AliquotaIcmsPdv = 0m;
                        calreliaRegraTributaria.AliquotaIcms = 0m;
                        break;
                }
            }
        }

        /// <summary>
        /// IPI values are stored as received. The local-rule builder later maps the CST codes but
        /// sets both IPI output rates to zero, so AliquotaIpi reaches only the stored rule.
        /// </summary>
        static void TratarIpi(CalreLiaRegraTributariaVO calreliaRegraTributaria, Ipi ipi)
        {
            calreliaRegraTributaria.CstIpiEntrada = ipi.cstEnt;
            calreliaRegraTributaria.CstIpiSaida = ipi.cstSai;
            calreliaRegraTributaria.AliquotaIpi = ipi.aliqipi;
            calreliaRegraTributaria.CodigoEnquadramento = ipi.codenq;
            calreliaRegraTributaria.ExcecaoIpi = ipi.ex;
        }

        /// <summary>
        /// Copies the PIS/COFINS fields; PIS and COFINS share one entry and output CST pair, and
        /// each has its own rate.
        /// </summary>
        static void TratarPisCofins(CalreLiaRegraTributariaVO calreliaRegraTributaria, Piscofins piscofins, double? _regimeFiscalId)
        {
            calreliaRegraTributaria.CstPisCofinsEntrada = piscofins.cstEnt;
            calreliaRegraTributaria.CstPisCofinsSaida = piscofins.cstSai;
            calreliaRegraTributaria.AliquotaPis = piscofins.aliqPis;
            calreliaRegraTributaria.AliquotaCofins = piscofins.aliqCofins;
            calreliaRegraTributaria.Nri = piscofins.nri;
            calreliaRegraTributaria.DataVigenciaPisCofinsInicio = piscofins.dtVigIni;
            calreliaRegraTributaria.DataVigenciaPisCofinsFim = piscofins.dtVigFin;

            // Under Simples Nacional, output CST "01" or "06" is replaced by "49"; the entry CST
            // and both rates are left as received. Example: cstSai "01" with aliqPis 1.65 gives
            // CstPisCofinsSaida "49" and AliquotaPis still 1.65.
            if (_regimeFiscalId == (double)EfdRegimeFiscalEnum.SIMPLES_NACIONAL)
            {
                switch (piscofins.cstSai)
                {
                    case "01":
                    case "06":
                        calreliaRegraTributaria.CstPisCofinsSaida = "49";
                        break;
                }
            }
        }

        /// <summary>
        /// CBS is read from the group itself, not from a regra entry.
        /// </summary>
        static void TratarCbs(CalreLiaRegraTributariaVO calreliaRegraTributaria, Cbs cbs)
        {
            calreliaRegraTributaria.ClasseCbs = cbs.cClassTrib;
            calreliaRegraTributaria.CstCbs = cbs.cst;
            calreliaRegraTributaria.AliquotaCbs = cbs.aliquota;
            calreliaRegraTributaria.ReducaoCbs = cbs.reducao;
            calreliaRegraTributaria.ReducaoBaseCalculoCbs = cbs.reducaoBcCBS;
        }

        /// <summary>
        /// IBS is read from the first regra entry, the same one TratarRegraIcmsArray uses.
        /// </summary>
        static void TratarRegraIbsArray(CalreLiaRegraTributariaVO calreliaRegraTributaria, Regra[] regraArray)
        {
            foreach (Regra regra in regraArray.Take(1))
            {
                TratarIbs(calreliaRegraTributaria, regra.ibs);
            }
        }

        static void TratarIbs(CalreLiaRegraTributariaVO calreliaRegraTributaria, Ibs ibs)
        {
            calreliaRegraTributaria.ClasseIbs = ibs.cClassTrib;
            calreliaRegraTributaria.CstIbs = ibs.cst;
            calreliaRegraTributaria.AliquotaIbsUf = ibs.ibsUF;
            calreliaRegraTributaria.AliquotaIbsMun = ibs.ibsMun;
            calreliaRegraTributaria.ReducaoIbs = ibs.reducaoaliqIBS;
            calreliaRegraTributaria.ReducaoBaseCalculoIbs = ibs.reducaoBcIBS;
        }

        #region BuildSaneamentoEnv Method
        /// <summary>
        /// Builds the request body: a header from the company's stored data and regime, one product
        /// entry per argument, and the company's municipality Sigla as the single uf value.
        /// tipoCodigo decides which product field carries the code; EAN callers pass 0 and the
        /// product-code path passes 2.
        /// </summary>
        SaneamentoEnv BuildSaneamentoEnv(int tipoCodigo, IEnumerable<CalreLiaSaneamentoArgs> calreliaSaneamentoArgsList)
        {
            // The regime is fetched again here rather than read from _regimeFiscal; an unknown or
            // missing regime makes the crt mapping throw before any request is sent.
            EfdRegimeFiscalVO efdRegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(_empresa, false);

            EmpresaVW empresa = new EmpresaVW();
            // Loads only the CNPJ, IE indicator, main CNAE and municipality Sigla of the current
            // company; other members of the returned object are not filled.
            empresa = empresa.GetEntityByCriteria<EmpresaVW>(ExpressionList.New(() => empresa.PessoaJuridica.Pessoa.CpfCnpj,
                                                                                ()=> empresa.PessoaJuridica.Pessoa.IndicadorIe,
                                                                                ()=> empresa.PessoaJuridica.CnaePrincipal,
                                                                                ()=> empresa.Endereco.Municipio.Sigla),
                                                             DetachedCriteria.New(()=> empresa.Id == _empresa.Id));

            SaneamentoEnv saneamentoEnv = new SaneamentoEnv();
            // regimeEspecial, codFaixa and amb have the same value on every request, while crt,
            // regimeTrib and contribuinte are mapped by the helpers below. In the initializer crt
            // is evaluated before regimeTrib.
            saneamentoEnv.cabecalho = new envCabecalho
            {
                cnpj = empresa.PessoaJuridica.Pessoa.CpfCnpj,
                cnae = empresa.PessoaJuridica.CnaePrincipal,
                crt = GetSaneamentoEnvCrtFromRegimeFiscal(efdRegimeFiscal),
                regimeEspecial = "N",
                codFaixa = "99",
                regimeTrib = GetSaneamentoEnvRegimeTributarioFromRegimeFiscal(efdRegimeFiscal),
                contribuinte = GetSaneamentoEnvContribuinteFromIndicadorIe(empresa.PessoaJuridica.Pessoa.IndicadorIe),
                amb = GetSaneamentoEnvAmbiente()
            };

            // Each argument becomes one product with refeicao "N" and the caller's tipoCodigo;
            // ToArray builds the array at once.
            saneamentoEnv.produto = calreliaSaneamentoArgsList.Select(calreliaSaneamentoArgs =>
            {
                envProduto envProduto = new envProduto
                {
                    descricao = calreliaSaneamentoArgs.Descricao,
                    refeicao = "N",
                    tipoCodigo = tipoCodigo
                };
                // With code type 2 the code goes into codCalreLia. Every other type fills codigo.
                switch (tipoCodigo)
                {
                    case 2:
                        envProduto.codCalreLia = calreliaSaneamentoArgs.Codigo;
                        break;
                    default:
                        envProduto.codigo = calreliaSaneamentoArgs.Codigo;
                        break;
                }
                return envProduto;
            }).ToArray();
            // Only the company's own state is requested, as a one-element array.
            saneamentoEnv.uf = new[] { empresa.Endereco.Municipio.Sigla };

            return saneamentoEnv;
        }


        /// <summary>
        /// Returns the same value for every request; nothing here makes it configurable.
        /// </summary>
        int GetSaneamentoEnvAmbiente()
        {
            return 2;
        }

        /// <summary>
        /// Only ICMSPagamentoAVista maps to 1; any other indicator maps to 0.
        /// </summary>
        int GetSaneamentoEnvContribuinteFromIndicadorIe(PessoaIndicadorIeEnum indicadorIe)
        {
            switch (indicadorIe)
            {
                case PessoaIndicadorIeEnum.ICMSPagamentoAVista:
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Simples Nacional maps to 1, Lucro Presumido and Lucro Real to 3. A null regime, through
        /// ?., or any other Id throws CalreLiaException, which stops BuildSaneamentoEnv.
        /// </summary>
        int GetSaneamentoEnvCrtFromRegimeFiscal(EfdRegimeFiscalVO efdRegimeFiscal)
        {
            switch (efdRegimeFiscal?.Id)
            {
                case (double)EfdRegimeFiscalEnum.SIMPLES_NACIONAL:
                    return 1;
                case (double)EfdRegimeFiscalEnum.LUCRO_PRESUMIDO:
                case (double)EfdRegimeFiscalEnum.LUCRO_REAL:
                    return 3;
            }
            throw new CalreLiaException("Regime Fiscal inválido.");
        }


        /// <summary>
        /// Maps the three regimes to S, P and R, with R as fallback. Inside BuildSaneamentoEnv the
        /// crt mapping runs first and already throws for a null or unknown regime, so the fallback
        /// is not reached from there.
        /// </summary>
        string GetSaneamentoEnvRegimeTributarioFromRegimeFiscal(EfdRegimeFiscalVO efdRegimeFiscal)
        {
            switch (efdRegimeFiscal.Id)
            {
                case (double)EfdRegimeFiscalEnum.SIMPLES_NACIONAL:
                    return "S";
                case (double)EfdRegimeFiscalEnum.LUCRO_PRESUMIDO:
                    return "P";
                case (double)EfdRegimeFiscalEnum.LUCRO_REAL:
                    return "R";
            }
            return "R";
        }
        #endregion

        #region GetSaneamentoResultFromEanDictionary
        /// <summary>
        /// Sends one page of EANs and parses the reply. An empty page skips the service call and
        /// parses a fresh SaneamentoRet; the paging loop in
        /// UpdateRegrasCalreLiaRestantesPorEanFromApi never passes an empty page.
        /// </summary>
        CalreLiaSaneamentoResult GetSaneamentoResultFromEanDictionary(IDictionary<string, List<CalreLiaSaneamentoFiscalItemVO>> eanSaneamentoItemDictionary)
        {
            SaneamentoRet retorno = new SaneamentoRet();

            if (eanSaneamentoItemDictionary.Count > 0)
            {
                // Each EAN is sent once, with the description of its first item's package. Keys
                // already went through TratarEan, so the second trim leaves them unchanged; a null
                // first item or package yields a null description.
                CalreLiaSaneamentoArgs[] calreliaSaneamentoArgsArray = eanSaneamentoItemDictionary.Select(pair => new CalreLiaSaneamentoArgs(TratarEan(pair.Key), pair.Value[0]?.ProdutoEmbalagem?.Descricao))
                                                                                                 .ToArray();

                // Code type 0 puts each EAN in the product's codigo field.
                SaneamentoEnv saneamentoEnv = BuildSaneamentoEnv(0, calreliaSaneamentoArgsArray);

                retorno = _regrasFiscaisService.RequestRegrasFiscais(saneamentoEnv);
            }

            return GetSaneamentoResultFromResponse(retorno, eanSaneamentoItemDictionary);
        }


        #endregion

        #region GetSaneamentoResultFromProdutoEmbalagemList Method
        /// <summary>
        /// Queries the service for packages that belong to no run and returns the parsed result
        /// without writing to the database. Null or empty input returns null instead of a result.
        /// The item objects built here exist only in memory, and GetEanListFromResponse sets their
        /// rule reference.
        /// </summary>
        public CalreLiaSaneamentoResult GetSaneamentoResultFromProdutoEmbalagemList(IList<ProdutoEmbalagemVO> produtoEmbalagemList)
        {
            if (!(produtoEmbalagemList?.Count > 0))
            {
                return null;
            }

            Dictionary<string, List<CalreLiaSaneamentoFiscalItemVO>> calreliaSaneamentoFiscalItemDictionary = new Dictionary<string, List<CalreLiaSaneamentoFiscalItemVO>>();
            List<CalreLiaSaneamentoArgs> calreliaSanemaentoArgsList = new List<CalreLiaSaneamentoArgs>();
            foreach (ProdutoEmbalagemVO produtoEmbalagem in produtoEmbalagemList)
            {
                // Each package is sent as its own product entry, even when two share a trimmed
                // EAN; the item map is filled through AddUnique under that trimmed EAN.
                CalreLiaSaneamentoArgs calreliaSanemaentoArgs = new CalreLiaSaneamentoArgs(TratarEan(produtoEmbalagem.Ean), produtoEmbalagem.Descricao);
                calreliaSanemaentoArgsList.Add(calreliaSanemaentoArgs);

                CalreLiaSaneamentoFiscalItemVO calreliaSaneamentoFiscalItem = new CalreLiaSaneamentoFiscalItemVO
                {
                    ProdutoEmbalagem = produtoEmbalagem
                };

                calreliaSaneamentoFiscalItemDictionary.AddUnique(TratarEan(produtoEmbalagem.Ean), new List<CalreLiaSaneamentoFiscalItemVO> { calreliaSaneamentoFiscalItem });
            }

            SaneamentoEnv saneamentoEnv = BuildSaneamentoEnv(0, calreliaSanemaentoArgsList);
            SaneamentoRet retorno = _regrasFiscaisService.RequestRegrasFiscais(saneamentoEnv);
            return GetSaneamentoResultFromResponse(retorno, calreliaSaneamentoFiscalItemDictionary);
        }


        #endregion

        #region GetEanSaneamentoItemDicitonaryPendentes Method
        /// <summary>
        /// Groups the run's pending items by trimmed EAN, so packages sharing a barcode, or
        /// differing only in leading zeros, become one request entry whose list holds every such
        /// item. Example: items with EANs "0789" and "789" both land under key "789".
        /// </summary>
        IDictionary<string, List<CalreLiaSaneamentoFiscalItemVO>> GetEanSaneamentoItemDicitonaryPendentes(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            IEnumerable<CalreLiaSaneamentoFiscalItemVO> saneamentoItemPendentes = GetSaneamentoItemPendentes(calreliaSaneamentoFiscal);
            return saneamentoItemPendentes.GroupBy(x => TratarEan(x.ProdutoEmbalagem.Ean))
                                          .ToDictionary(key => key.Key,
                                                        value => value.ToList());
        }

        #endregion

        #region GetSaneamentoItemPendentes Method
        /// <summary>
        /// Loads the run's Pendente items for the run's company, leaving out barcodes that start
        /// with 999 or 888. Under SQL rules NOT LIKE on a NULL barcode is not true, so packages
        /// without an EAN are excluded too and TratarEan does not receive null from this list. Only
        /// Id, package Id, EAN and description are loaded.
        /// </summary>
        IEnumerable<CalreLiaSaneamentoFiscalItemVO> GetSaneamentoItemPendentes(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            CalreLiaSaneamentoFiscalItemVO calreliaSaneamentoFiscalItemVO = new CalreLiaSaneamentoFiscalItemVO();
            IEnumerable<CalreLiaSaneamentoFiscalItemVO> calreliaSaneamentoFiscalItemList = new List<CalreLiaSaneamentoFiscalItemVO>();
            DetachedCriteria calreliaSaneamentoFiscalItemPendenteCriteria = DetachedCriteria.New()
                                                                                            .Add(() => calreliaSaneamentoFiscalItemVO.CalreLiaSaneamentoFiscal.Id == calreliaSaneamentoFiscal.Id)
                                                                                            .Add(() => calreliaSaneamentoFiscalItemVO.CalreLiaSaneamentoFiscal.Empresa.Id == calreliaSaneamentoFiscal.Empresa.Id)
                                                                                            .Add(() => calreliaSaneamentoFiscalItemVO.Estado == CalreLiaSaneamentoItemEstadoEnum.Pendente)
                                                                                            .Add(() => calreliaSaneamentoFiscalItemVO.ProdutoEmbalagem.Ean.IsNotLike(EAN_INVALID_PREFIX_999))
                                                                                            .Add(() => calreliaSaneamentoFiscalItemVO.ProdutoEmbalagem.Ean.IsNotLike(EAN_INVALID_PREFIX_888));

            calreliaSaneamentoFiscalItemList = EntityUtils.GetAll(calreliaSaneamentoFiscalItemVO,
                                                                 ExpressionList.New(() => calreliaSaneamentoFiscalItemVO.Id,
                                                                                    () => calreliaSaneamentoFiscalItemVO.ProdutoEmbalagem.Id,
                                                                                    () => calreliaSaneamentoFiscalItemVO.ProdutoEmbalagem.Ean,
                                                                                    () => calreliaSaneamentoFiscalItemVO.ProdutoEmbalagem.Descricao),
                                                                 calreliaSaneamentoFiscalItemPendenteCriteria);
            return calreliaSaneamentoFiscalItemList;
        }

        #endregion

        #region GetSaneamentoItemEncontrados Method
        /// <summary>
        /// Same filter as GetSaneamentoItemPendentes but for items in state Consultado; it also
        /// loads the Ids of the package's current rule, that rule's link and the package's
        /// RegraTributariaModuloCalreLia.
        /// </summary>
        IEnumerable<CalreLiaSaneamentoFiscalItemVO> GetSaneamentoItemEncontrados(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            CalreLiaSaneamentoFiscalItemVO calreliaSaneamentoFiscalItemVO = new CalreLiaSaneamentoFiscalItemVO();
            IEnumerable<CalreLiaSaneamentoFiscalItemVO> calreliaSaneamentoFiscalItemList = new List<CalreLiaSaneamentoFiscalItemVO>();
            DetachedCriteria calreliaSaneamentoFiscalItemPendenteCriteria = DetachedCriteria.New()
                                                                                            .Add(() => calreliaSaneamentoFiscalItemVO.CalreLiaSaneamentoFiscal.Id == calreliaSaneamentoFiscal.Id)
                                                                                            .Add(() => calreliaSaneamentoFiscalItemVO.CalreLiaSaneamentoFiscal.Empresa.Id == calreliaSaneamentoFiscal.Empresa.Id)
                                                                                            .Add(() => calreliaSaneamentoFiscalItemVO.Estado == CalreLiaSaneamentoItemEstadoEnum.Consultado)
                                                                                            .Add(() => calreliaSaneamentoFiscalItemVO.ProdutoEmbalagem.Ean.IsNotLike(EAN_INVALID_PREFIX_999))
                                                                                            .Add(() => calreliaSaneamentoFiscalItemVO.ProdutoEmbalagem.Ean.IsNotLike(EAN_INVALID_PREFIX_888));

            calreliaSaneamentoFiscalItemList = EntityUtils.GetAll(calreliaSaneamentoFiscalItemVO,
                                                                 ExpressionList.New(() => calreliaSaneamentoFiscalItemVO.Id,
                                                                                    () => calreliaSaneamentoFiscalItemVO.ProdutoEmbalagem.Id,
                                                                                    () => calreliaSaneamentoFiscalItemVO.ProdutoEmbalagem.Ean,
                                                                                    () => calreliaSaneamentoFiscalItemVO.ProdutoEmbalagem.Descricao,
                                                                                    () => calreliaSaneamentoFiscalItemVO.ProdutoEmbalagem.RegraTributaria.Id,
                                                                                    () => calreliaSaneamentoFiscalItemVO.ProdutoEmbalagem.RegraTributaria.CalreLiaRegraTributaria.Id,
                                                                                    () => calreliaSaneamentoFiscalItemVO.ProdutoEmbalagem.RegraTributariaModuloCalreLia.Id),
                                                                 calreliaSaneamentoFiscalItemPendenteCriteria);
            return calreliaSaneamentoFiscalItemList;
        }

        #endregion

        #region AtualizarRegraTributariaVeltatec Method

        /// <summary>
        /// Converts every stored rule of the company, not only those tied to this run, into a local
        /// rule. For each one it updates local rules already linked to it or inserts a new one,
        /// then marks this run's Consultado items tied to it as Encontrado with RegraTributariaNova
        /// set. Last, AtualizarNcmsDeProdutosAPartirDasRegrasCalreLia copies codes onto packages
        /// and products. Each rule uses separate DoTransaction calls.
        /// </summary>
        void InsertOrUpdateAllRegraTributariasVeltatecFromCalreLiaRegraTributarias(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            CalreLiaRegraTributariaVO calreliaRegraTributariaVO = new CalreLiaRegraTributariaVO();
            IList<CalreLiaRegraTributariaVO> calreliaRegraTributariaList = EntityUtils.GetAll(calreliaRegraTributariaVO,
                                                                                            ExpressionArrayCalreliaRegraTributariaVO,
                                                                                            DetachedCriteria.New(() => calreliaRegraTributariaVO.Empresa.Id == _empresa.Id));

            foreach (CalreLiaRegraTributariaVO calreliaRegraTributaria in calreliaRegraTributariaList)
            {
                // A fresh local rule is built per stored rule; it has no Id, so it serves as
                // either the update template or the object to insert.
                RegraTributariaVO regraTributaria = BuildRegraTributariaVeltatecFromRegraTributariaCalreLia(calreliaRegraTributaria);

                // The update matches on both the linked rule Id and its company and writes only
                // the ExpressionArrayRegraTributariaVeltatecUpdateSet columns; the returned count
                // decides between insert and reload.
                int updatedEntityCount = typeof(PelnoDexEntity).DoTransaction(em =>
                {
                    UpdateCommand updateCommand = UpdateCommand.Update(em, regraTributaria, true)
                                                               .Set(ExpressionArrayRegraTributariaVeltatecUpdateSet)
                                                               .Where(() => regraTributaria.CalreLiaRegraTributaria.Id == calreliaRegraTributaria.Id,
                                                                      () => regraTributaria.CalreLiaRegraTributaria.Empresa.Id == calreliaRegraTributaria.Empresa.Id);

                    return updateCommand.Execute();
                });

                if (updatedEntityCount == 0)
                {
                    //Se nenhuma regra existente foi atualizada, então será feita uma nova inserção.
                    regraTributaria.MakeUnloaded();
                    regraTributaria.SaveSingleOperation();
                }
                else
                {
                    // After an update the built object still lacks an Id, so the Id of a matching
                    // stored rule is read back for the item update below. No order is given, so
                    // with several linked local rules this is whichever the query returns first.
                    regraTributaria = EntityUtils.GetAll(regraTributaria,
                                                         ExpressionList.New(() => regraTributaria.Id),
                                                         DetachedCriteria.New(() => regraTributaria.CalreLiaRegraTributaria.Id == calreliaRegraTributaria.Id,
                                                                              () => regraTributaria.CalreLiaRegraTributaria.Empresa.Id == calreliaRegraTributaria.Empresa.Id))
                                             .FirstOrDefault();
                }

                // Marks items of this run that point at the stored rule and are still Consultado.
                // Example: items A and B tied to rule X become Encontrado with RegraTributariaNova
                // set to X's local rule; a rule with no items in this run matches no rows but
                // still got its local rule.
                typeof(PelnoDexEntity).DoTransaction(em =>
                {
                    CalreLiaSaneamentoFiscalItemVO calreliaSaneamentoFiscalItemVO = new CalreLiaSaneamentoFiscalItemVO();
                    calreliaSaneamentoFiscalItemVO.RegraTributariaNova = regraTributaria;
                    calreliaSaneamentoFiscalItemVO.Estado = CalreLiaSaneamentoItemEstadoEnum.Encontrado;

                    UpdateCommand updateCmd = UpdateCommand.Update(em, calreliaSaneamentoFiscalItemVO, true)
                                                            .Set(() => calreliaSaneamentoFiscalItemVO.RegraTributariaNova,
                                                                 () => calreliaSaneamentoFiscalItemVO.Estado)
                                                            .Where(() => calreliaSaneamentoFiscalItemVO.CalreLiaSaneamentoFiscal.Id == calreliaSaneamentoFiscal.Id,
                                                                   () => calreliaSaneamentoFiscalItemVO.CalreLiaSaneamentoFiscal.Empresa.Id == calreliaSaneamentoFiscal.Empresa.Id,
                                                                   () => calreliaSaneamentoFiscalItemVO.CalreLiaRegraTributaria.Id == calreliaRegraTributaria.Id,
                                                                   () => calreliaSaneamentoFiscalItemVO.CalreLiaRegraTributaria.Empresa.Id == calreliaRegraTributaria.Empresa.Id,
                                                                   () => calreliaSaneamentoFiscalItemVO.Estado == CalreLiaSaneamentoItemEstadoEnum.Consultado);

                    return updateCmd.Execute();
                });
            }

            // Runs once after the loop, so it sees every item just marked Encontrado.
            AtualizarNcmsDeProdutosAPartirDasRegrasCalreLia(calreliaSaneamentoFiscal);
        }

        /// <summary>
        /// Four statements sent in one Dapper call inside one transaction, all limited to this
        /// run's Encontrado items: add missing CEST rows, add missing NCM rows, point each
        /// package's cRegraTributariaModuloCalreLia at the item's RegraTributariaNova, then copy
        /// NCM, CEST and benefit code from the stored rule onto the product. The catalog inserts
        /// come before the product update, so the codes written onto products are already present
        /// in TbCad_EFD_CEST and TbCad_EFD_NCM.
        /// </summary>
        void AtualizarNcmsDeProdutosAPartirDasRegrasCalreLia(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            typeof(PelnoDexEntity).DoTransaction(em =>
            {
                // Dapper binds these members by name to @cEmpresa, @cCalreLiaSaneamentoFiscal and
                // @Estado, and sends the enum as its underlying integer value.
                var data = new { cEmpresa = calreliaSaneamentoFiscal.Empresa.Id, cCalreLiaSaneamentoFiscal = calreliaSaneamentoFiscal.Id, Estado = CalreLiaSaneamentoItemEstadoEnum.Encontrado };

                // In both inserts DISTINCT collapses repeats within the run and NOT EXISTS skips
                // codes already in the catalog; new rows use the code as description, and NCM rows
                // get zero for both rates. In the product update an empty NCM, CEST or benefit
                // code becomes NULL.
                em.Connection.Execute(@"
                    INSERT INTO TbCad_EFD_CEST (cCest, Descricao, NCMs) (
	                    SELECT DISTINCT
		                    MRT.Cest AS cCest,
		                    MRT.Cest AS Descricao,
		                    MRT.Ncm
	                    FROM TbCad_Produto P
	                    INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProduto = P.cProduto
	                    INNER JOIN TbInt_CalreLiaSaneamentoFiscalItem MFI ON MFI.cProdutoEmbalagem = PE.cProdutoEmbalagem
	                    INNER JOIN TbInt_CalreLiaRegraTributaria MRT ON MRT.cCalreLiaRegraTributaria = MFI.cCalreLiaRegraTributaria
	                    WHERE
		                    MFI.cEmpresa = @cEmpresa
		                    AND MFI.cCalreLiaSaneamentoFiscal = @cCalreLiaSaneamentoFiscal
		                    AND MFI.Estado = @Estado
		                    AND MRT.Cest IS NOT NULL
		                    AND NOT EXISTS (SELECT 1 FROM TbCad_EFD_CEST N WHERE N.cCest = MRT.Cest)
                    );

                    INSERT INTO TbCad_EFD_NCM (cNCM, Descricao, cCest, AliquotaNacional, AliquotaImportado) (
	                    SELECT DISTINCT
		                    MRT.Ncm AS cNcm,
		                    MRT.Ncm AS Descricao,
		                    MRT.Cest AS cCest,
		                    0 AS AliquotaNacional,
		                    0 AliquotaImportado
	                    FROM TbCad_Produto P
	                    INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProduto = P.cProduto
	                    INNER JOIN TbInt_CalreLiaSaneamentoFiscalItem MFI ON MFI.cProdutoEmbalagem = PE.cProdutoEmbalagem
	                    INNER JOIN TbInt_CalreLiaRegraTributaria MRT ON MRT.cCalreLiaRegraTributaria = MFI.cCalreLiaRegraTributaria
	                    WHERE
		                    MFI.cEmpresa = @cEmpresa
		                    AND MFI.cCalreLiaSaneamentoFiscal = @cCalreLiaSaneamentoFiscal
		                    AND MFI.Estado = @Estado
		                    AND MRT.Ncm IS NOT NULL
		                    AND NOT EXISTS (SELECT 1 FROM TbCad_EFD_NCM N where N.cNCM = MRT.Ncm)
                    );
                    
                    UPDATE PE SET
	                    PE.cRegraTributariaModuloCalreLia = MFI.cRegraTributariaNova
                    FROM TbCad_ProdutoEmbalagem PE
                    INNER JOIN TbInt_CalreLiaSaneamentoFiscalItem MFI ON MFI.cProdutoEmbalagem = PE.cProdutoEmbalagem
                    WHERE
	                    MFI.cEmpresa = @cEmpresa
	                    AND MFI.cCalreLiaSaneamentoFiscal = @cCalreLiaSaneamentoFiscal
                        AND MFI.Estado = @Estado;

                    UPDATE P SET
	                    P.cNCM = IIF(MRT.Ncm = '', NULL, MRT.Ncm),
                        P.cCest = IIF(MRT.Cest = '', NULL, MRT.Cest),
                        P.cSpedIcmsTabela5_2 =  IIF(MRT.CodigoBeneficio = '', NULL, MRT.CodigoBeneficio)
                    FROM TbCad_Produto P
                    INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProduto = P.cProduto
                    INNER JOIN TbInt_CalreLiaSaneamentoFiscalItem MFI ON MFI.cProdutoEmbalagem = PE.cProdutoEmbalagem
                    INNER JOIN TbInt_CalreLiaRegraTributaria MRT ON MRT.cCalreLiaRegraTributaria = MFI.cCalreLiaRegraTributaria
                    WHERE
	                    MFI.cEmpresa = @cEmpresa
	                    AND MFI.cCalreLiaSaneamentoFiscal = @cCalreLiaSaneamentoFiscal
                        AND MFI.Estado = @Estado;", data, em.Transaction);
            });
        }
       
        #endregion

        #region BuildRegraTributariaVeltatecFromRegraTributariaCalreLia Method
        /// <summary>
        /// Builds into a new RegraTributariaVO; used where no existing local rule object is reused.
        /// </summary>
        RegraTributariaVO BuildRegraTributariaVeltatecFromRegraTributariaCalreLia(CalreLiaRegraTributariaVO calreliaRegraTributaria)
        {
            return BuildRegraTributariaVeltatecFromRegraTributariaCalreLia(calreliaRegraTributaria, new RegraTributariaVO());
        }

        /// <summary>
        /// Maps a stored rule onto a local rule, reusing the given object when it is not null so
        /// that an existing Id survives. Inside and outside-state fields get the same CST and rate
        /// values; only the CFOPs differ. The description is composed last from the values just
        /// set.
        /// </summary>
        RegraTributariaVO BuildRegraTributariaVeltatecFromRegraTributariaCalreLia(CalreLiaRegraTributariaVO calreliaRegraTributaria, RegraTributariaVO regraTributaria)
        {
            regraTributaria = regraTributaria ?? new RegraTributariaVO();
            regraTributaria.Empresa = _empresa;
            // The timestamp is refreshed on every build, whether the result is then inserted or
            // updated.
            regraTributaria.DataUltimaAlteracao = DateTime.Now;
            // The PDV rate, already zeroed by TratarRegraIcms for Simples CSOSN 101 and 102, feeds
            // the ECF output rate.
            regraTributaria.AliquotaIcmsEcfSaida = calreliaRegraTributaria.AliquotaIcmsPdv;

            //CST-ICMS
            if (_regimeFiscal.Id == (double)EfdRegimeFiscalEnum.SIMPLES_NACIONAL && !String.IsNullOrEmpty(calreliaRegraTributaria.Csosn))
            //Pedido pelo fiscal, sempre que regime for Simples irá utilizar CST da tabela CSOSN
            {
                // When the regime is Simples but Csosn is empty, the else branch uses CstIcms
                // instead. The same code fills the entry, output and outside-state output CSTs.
                regraTributaria.CstIcmsEntrada = EfdBusiness.BuildCstIcms(calreliaRegraTributaria.Csosn);
                regraTributaria.CstIcmsSaida = EfdBusiness.BuildCstIcms(calreliaRegraTributaria.Csosn);
                regraTributaria.CstIcmsSaidaFora = EfdBusiness.BuildCstIcms(calreliaRegraTributaria.Csosn);
            }
            else
            {
                regraTributaria.CstIcmsEntrada = EfdBusiness.BuildCstIcms(calreliaRegraTributaria.CstIcms);
                regraTributaria.CstIcmsSaida = EfdBusiness.BuildCstIcms(calreliaRegraTributaria.CstIcms);
                regraTributaria.CstIcmsSaidaFora = EfdBusiness.BuildCstIcms(calreliaRegraTributaria.CstIcms);
            }

            //Aliquotas ICMS
            regraTributaria.AliquotaIcmsSaida = calreliaRegraTributaria.AliquotaIcms;
            // Outside-state ICMS, ST and MVA fields reuse the inside-state values.
            regraTributaria.AliquotaIcmsSaidaFora = calreliaRegraTributaria.AliquotaIcms;
            regraTributaria.AliquotaReducaoIcmsSaida = calreliaRegraTributaria.ReducaoIcms;
            regraTributaria.AliquotaReducaoIcmsStSaida = calreliaRegraTributaria.ReducaoIcmsSt;
            regraTributaria.AliquotaIcmsStSaida = calreliaRegraTributaria.AliquotaIcmsSt;
            regraTributaria.AliquotaIcmsStSaidaFora = calreliaRegraTributaria.AliquotaIcmsSt;

            regraTributaria.MvaSaida = calreliaRegraTributaria.Iva;
            regraTributaria.MvaSaidaFora = calreliaRegraTributaria.Iva;

            //CFOP
            regraTributaria.CfopEntrada = NotaFiscalFornecedorBusiness.BuildCfop(calreliaRegraTributaria.CfopCompra);
            // Outside-state CFOPs add 1000 to the inside code; for example CfopCompra 1102 gives
            // CfopEntradaFora 2102.
            regraTributaria.CfopEntradaFora = NotaFiscalFornecedorBusiness.BuildCfop(calreliaRegraTributaria.CfopCompra + 1000);
            regraTributaria.CfopSaida = NotaFiscalFornecedorBusiness.BuildCfop(calreliaRegraTributaria.CfopVenda);
            // For example CfopVenda 5102 gives CfopSaidaFora 6102, while 5405 keeps 5405 for both
            // output CFOPs.
            if (calreliaRegraTributaria.CfopVenda == 5405) //Existe CFOP 5405. Não existe o CFOP seguinte(6405)
                regraTributaria.CfopSaidaFora = NotaFiscalFornecedorBusiness.BuildCfop(calreliaRegraTributaria.CfopVenda);
            else
                regraTributaria.CfopSaidaFora = NotaFiscalFornecedorBusiness.BuildCfop(calreliaRegraTributaria.CfopVenda + 1000);
            
            //CST IPI
            regraTributaria.CstIpiEntrada = EfdBusiness.BuildCstIpi(calreliaRegraTributaria.CstIpiEntrada);
            regraTributaria.CstIpiSaida = EfdBusiness.BuildCstIpi(calreliaRegraTributaria.CstIpiSaida);
            // The outside-state IPI CST reuses the output code.
            regraTributaria.CstIpiSaidaFora = EfdBusiness.BuildCstIpi(calreliaRegraTributaria.CstIpiSaida);

            //IPI
            regraTributaria.AliquotaIpiSaida = 0;
            // Both IPI output rates are fixed at zero rather than taken from AliquotaIpi.
            regraTributaria.AliquotaIpiSaidaFora = 0;

            //CST PIS
            regraTributaria.CstPisEntrada = EfdBusiness.BuildCstPis(calreliaRegraTributaria.CstPisCofinsEntrada);
            // PIS and COFINS CSTs both come from the shared CstPisCofins pair, so the Simples "49"
            // substitution made in TratarPisCofins reaches both.
            regraTributaria.CstPisSaida = EfdBusiness.BuildCstPis(calreliaRegraTributaria.CstPisCofinsSaida);
            regraTributaria.CstPisSaidaFora = EfdBusiness.BuildCstPis(calreliaRegraTributaria.CstPisCofinsSaida);

            //Aliquota PIS
            regraTributaria.AliquotaPisSaida = calreliaRegraTributaria.AliquotaPis;
            // The same PIS rate fills the inside and outside-state fields.
            regraTributaria.AliquotaPisSaidaFora = calreliaRegraTributaria.AliquotaPis;

            //CST COFINS
            regraTributaria.CstCofinsEntrada = EfdBusiness.BuildCstCofins(calreliaRegraTributaria.CstPisCofinsEntrada);
            regraTributaria.CstCofinsSaida = EfdBusiness.BuildCstCofins(calreliaRegraTributaria.CstPisCofinsSaida);
            regraTributaria.CstCofinsSaidaFora = EfdBusiness.BuildCstCofins(calreliaRegraTributaria.CstPisCofinsSaida);

            //Aliquota COFINS
            regraTributaria.AliquotaCofinsSaida = calreliaRegraTributaria.AliquotaCofins;
            regraTributaria.AliquotaCofinsSaidaFora = calreliaRegraTributaria.AliquotaCofins;

            //CBS
            regraTributaria.ClassificacaoTributariaCbs = EfdBusiness.BuildClassificacaoTributaria(calreliaRegraTributaria.ClasseCbs);
            // CBS and IBS values absent from the response become 0 through GetValueOrDefault.
            regraTributaria.AliquotaCbs = calreliaRegraTributaria.AliquotaCbs.GetValueOrDefault();
            regraTributaria.ReducaoCbs = calreliaRegraTributaria.ReducaoCbs.GetValueOrDefault();
            regraTributaria.ReducaoBaseCalculoCbs = calreliaRegraTributaria.ReducaoBaseCalculoCbs.GetValueOrDefault();

            //IBS
            regraTributaria.ClassificacaoTributariaIbs = EfdBusiness.BuildClassificacaoTributaria(calreliaRegraTributaria.ClasseIbs);
            regraTributaria.AliquotaIbsUf = calreliaRegraTributaria.AliquotaIbsUf.GetValueOrDefault();
            regraTributaria.AliquotaIbsMun = calreliaRegraTributaria.AliquotaIbsMun.GetValueOrDefault();
            regraTributaria.ReducaoIbs = calreliaRegraTributaria.ReducaoIbs.GetValueOrDefault();
            regraTributaria.ReducaoBaseCalculoIbs = calreliaRegraTributaria.ReducaoBaseCalculoIbs.GetValueOrDefault();

            // This link is what the update in
            // InsertOrUpdateAllRegraTributariasVeltatecFromCalreLiaRegraTributarias and the lookup
            // in GetRegraTributariaForCalreLiaIfExists match on.
            regraTributaria.CalreLiaRegraTributaria = calreliaRegraTributaria;

            // These four flags get the same values on every build and overwrite any stored choice
            // whenever the save includes them.
            regraTributaria.IsImportarIpiNotaEntrada = true;
            regraTributaria.IsSomaIpiOutrasDespesasEntrada = false;
            regraTributaria.IsUsarIcmsNotaEntrada = true;
            regraTributaria.IsUsarIcmsStNotaEntrada = true;

            // For example: "CALRELIA 123 - CFOP 5102 - ICMS 00 18.00% - PIS/COFINS 01 1.65% -
            // 7.60%". The ST part is added only when the ST rate is above zero. This needs
            // CfopSaida, CstIcmsSaida and CstPisSaida to be non-null.
            regraTributaria.Descricao = $"CALRELIA {calreliaRegraTributaria.Id:0} - CFOP {regraTributaria.CfopSaida.Id:0} - ICMS {regraTributaria.CstIcmsSaida.Id} {regraTributaria.AliquotaIcmsSaida:0.00}%";

            if (regraTributaria.AliquotaIcmsStSaida > 0)
            {
                regraTributaria.Descricao += $" - ST {regraTributaria.AliquotaIcmsStSaida:0.00}%";
            }

            // Rates use two decimals, so a COFINS rate of 7.6 prints as 7.60.
            regraTributaria.Descricao += $" - PIS/COFINS {regraTributaria.CstPisSaida.Id} {regraTributaria.AliquotaPisSaida:0.00}% - {regraTributaria.AliquotaCofinsSaida:0.00}%";

            return regraTributaria;
        }

        #endregion

        #region AdicionarSaneamentoFiscalItem Methods
        /// <summary>
        /// Opens a manager for the call; em.GetAllList returns an IList, so the packages are
        /// already loaded when the using block disposes the manager.
        /// </summary>
        IEnumerable<ProdutoEmbalagemVO> GetAllProdutoEmbalagemList(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetAllProdutoEmbalagemList(em, calreliaSaneamentoFiscal);
            }
        }

        /// <summary>
        /// Packages whose EAN can be sent: active packages of active products, barcodes not starting with 999 or 888.
        /// </summary>
        public void GetProdutoEmbalagemComEanValidoBuildDetachedCriteria(IEntityManager em, CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal, DetachedCriteria produtoEmbalagemCriteria)
        {
            // Appends the conditions to the caller's criteria in place. Nothing about the run is
            // part of the filter, so packages already in this run are not excluded.
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            produtoEmbalagemCriteria.Add(() => produtoEmbalagem.IsInativo == false,
                                         () => produtoEmbalagem.Produto.Ativo == true,
                                         () => produtoEmbalagem.Ean != null,
                                         () => produtoEmbalagem.Ean.IsNotLike(EAN_INVALID_PREFIX_999),
                                         () => produtoEmbalagem.Ean.IsNotLike(EAN_INVALID_PREFIX_888));
        }

        /// <summary>
        /// Delegates with a null key list, so only the valid-EAN conditions filter the packages;
        /// the company is not among them.
        /// </summary>
        IEnumerable<ProdutoEmbalagemVO> GetAllProdutoEmbalagemList(IEntityManager em, CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            //Passar null como parametros indicará que todas as embalagens serão retornadas.
            return GetProdutoEmbalagemListFromKeyList(em, calreliaSaneamentoFiscal, null);
        }

        /// <summary>
        /// Opens and disposes its own manager around the overload below.
        /// </summary>
        IEnumerable<ProdutoEmbalagemVO> GetProdutoEmbalagemListFromKeyList(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal,
                                                                           IEnumerable<String> selectedPrimaryKeyList)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetProdutoEmbalagemListFromKeyList(em, calreliaSaneamentoFiscal, selectedPrimaryKeyList);
            }
        }

        IEnumerable<ProdutoEmbalagemVO> GetProdutoEmbalagemListFromKeyList(IEntityManager em,
                                                                           CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal,
                                                                           IEnumerable<String> selectedPrimaryKeyList)
        {
            ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();
            DetachedCriteria produtoEmbalagemCriteria = DetachedCriteria.New();

            GetProdutoEmbalagemComEanValidoBuildDetachedCriteria(em, calreliaSaneamentoFiscal, produtoEmbalagemCriteria);

            // A non-null list adds a disjunction over the given primary keys, so the result is the
            // selected packages that also pass the valid-EAN filter; selected keys failing it are
            // dropped without notice.
            if (selectedPrimaryKeyList != null)
            {
                Disjunction primaryKeyListDisjunction = EntityUtils.GetPrimaryKeyListDisjunction(produtoEmbalagemVO, selectedPrimaryKeyList);
                produtoEmbalagemCriteria.Add(primaryKeyListDisjunction);
            }

            // Only Id and the current rule Id are loaded, which is all
            // BuildSaneamentoFiscalItemSelecionado uses.
            IList<ProdutoEmbalagemVO> selectedProdutoEmbalagemList = em.GetAllList(produtoEmbalagemVO,
                                                                                        ExpressionList.New(() => produtoEmbalagemVO.Id,
                                                                                                           () => produtoEmbalagemVO.RegraTributaria.Id),
                                                                                        produtoEmbalagemCriteria);

            return selectedProdutoEmbalagemList;
        }

        /// <summary>
        /// Creates an unsaved Pendente item for the package, snapshotting the package's current
        /// rule as RegraTributariaAnterior together with the inclusion user and time.
        /// </summary>
        CalreLiaSaneamentoFiscalItemVO BuildSaneamentoFiscalItemSelecionado(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal,
                                                                           ProdutoEmbalagemVO produtoEmbalagem)
        {
            CalreLiaSaneamentoFiscalItemVO calreliaSaneamentoFiscalItem = new CalreLiaSaneamentoFiscalItemVO();
            calreliaSaneamentoFiscalItem.RegraTributariaAnterior = produtoEmbalagem.RegraTributaria;
            calreliaSaneamentoFiscalItem.CalreLiaSaneamentoFiscal = calreliaSaneamentoFiscal;
            calreliaSaneamentoFiscalItem.UsuarioInclusao = _usuario;
            calreliaSaneamentoFiscalItem.DataHoraInclusao = DateTime.Now;
            calreliaSaneamentoFiscalItem.ProdutoEmbalagem = produtoEmbalagem;
            calreliaSaneamentoFiscalItem.Estado = CalreLiaSaneamentoItemEstadoEnum.Pendente;

            return calreliaSaneamentoFiscalItem;
        }

        #endregion

        #region GetEanSaneamenotItemDictionaryPaginado
        /// <summary>
        /// Returns one page as a new dictionary. Skip and Take walk the source's enumeration order,
        /// so the source has to stay unchanged between pages for pages not to overlap or miss keys.
        /// </summary>
        Dictionary<string, List<CalreLiaSaneamentoFiscalItemVO>> GetEanSaneamentoItemDictionaryPaginado(IDictionary<string, List<CalreLiaSaneamentoFiscalItemVO>> eanSaneamentoItemDictionary, int take, int skip)
        {
            return eanSaneamentoItemDictionary.Skip(skip)
                            .Take(take)
                            .ToDictionary(x => x.Key,
                                          x => x.Value);
        }

        #endregion

        #region TratarEan Method
        /// <summary>
        /// Removes leading zeros only; inner and trailing zeros stay. Request keys, item map keys
        /// and response EANs all pass through here so they compare equal. A null EAN throws
        /// NullReferenceException.
        /// </summary>
        string TratarEan(string ean)
        {
            return ean.TrimStart('0');
        }
        #endregion

        #region ProcessarSaneamentoResult Method
        /// <summary>
        /// Persists one page's result: the rules first, then the not-found items, then the found
        /// ones, so the found-item update that points items at the rules runs after they are saved.
        /// </summary>
        void ProcessarSaneamentoResult(CalreLiaSaneamentoResult saneamentoResult)
        {
            SaveCalreLiaRegrasTributariasResult(saneamentoResult);

            UpdateSaneamentoItemAsNaoEncontrados(saneamentoResult);

            UpdateSaneamentoItemsAsEncontrados(saneamentoResult);
        }

        /// <summary>
        /// GetCalreLiaRegraTributariaProcessadaForUpdateAndInsert prepares each rule's loaded state
        /// and audit fields; SaveEntityCollection then writes all rules in one call.
        /// </summary>
        void SaveCalreLiaRegrasTributariasResult(CalreLiaSaneamentoResult saneamentoResult)
        {
            IEnumerable<CalreLiaRegraTributariaProcessada> calreliaRegrasTributariasResult = GetCalreLiaRegraTributariaProcessadaForUpdateAndInsert(saneamentoResult.RegrasTributariasProcessadas);
            IEnumerable<CalreLiaRegraTributariaVO> calreliaRegrasTributariasResultToSave = calreliaRegrasTributariasResult.Select(x => x.CalreLiaRegraTributaria);

            EntityUtils.SaveEntityCollection(calreliaRegrasTributariasResultToSave);
        }
        #endregion

        #region GetCalreLiaRegraTributariaProcessadaForUpdateAndInsert Method

        /// <summary>
        /// Reads which of the response's rules already exist, by PrimaryKey, loading only their
        /// creator and creation time. Existing ones get MakeLoaded, keep that creator and time, and
        /// get the current user and time as last change; new ones get MakeUnloaded and the current
        /// user and time as creator. The same objects are returned, mutated in place.
        /// </summary>
        IEnumerable<CalreLiaRegraTributariaProcessada> GetCalreLiaRegraTributariaProcessadaForUpdateAndInsert(
        IEnumerable<CalreLiaRegraTributariaProcessada> calreliaRegraTributariaProcessadaResultList)
        {
            CalreLiaRegraTributariaVO calreliaRegraTributariaVO = new CalreLiaRegraTributariaVO();

            // Select is lazy; the key list is enumerated when the disjunction is built.
            IEnumerable<String> calreliaRegraTributariaProcessadaPrimaryKeyList = calreliaRegraTributariaProcessadaResultList.Select(x => x.CalreLiaRegraTributaria.PrimaryKey);
            var calreliaRegraTributariaByKeyCriteria = DetachedCriteria.New();

            Disjunction calreliaRegraTributariaPrimaryKeyListDisjunction =
                EntityUtils.GetPrimaryKeyListDisjunction(calreliaRegraTributariaVO, calreliaRegraTributariaProcessadaPrimaryKeyList);
            calreliaRegraTributariaByKeyCriteria.Add(calreliaRegraTributariaPrimaryKeyListDisjunction);

            var calreliaRegraTributariaDictionary = EntityUtils.GetAllDictionary(calreliaRegraTributariaVO,
                                                                                ExpressionList.New(() => calreliaRegraTributariaVO.Id,
                                                                                                    () => calreliaRegraTributariaVO.Empresa.Id,
                                                                                                    () => calreliaRegraTributariaVO.Usuario.Id,
                                                                                                    () => calreliaRegraTributariaVO.DataHoraHistorico),
                                                                                calreliaRegraTributariaByKeyCriteria);
            foreach (var calreliaRegraTributariaProcessadaResult in calreliaRegraTributariaProcessadaResultList)
            {
                CalreLiaRegraTributariaVO calreliaRegraTributaria = calreliaRegraTributariaProcessadaResult.CalreLiaRegraTributaria;

                // Example: a response with rules K1 and K2 where only K1 is stored. K1 keeps its
                // stored creator and gains a last-change stamp, and K2 gets the current user as
                // creator.
                if (calreliaRegraTributariaDictionary.ContainsKey(calreliaRegraTributaria.PrimaryKey))
                {
                    CalreLiaRegraTributariaVO calreliaRegraTributariaExistente = calreliaRegraTributariaDictionary[calreliaRegraTributaria.PrimaryKey];

                    calreliaRegraTributaria.MakeLoaded();

                    calreliaRegraTributaria.Usuario = calreliaRegraTributariaExistente.Usuario;
                    calreliaRegraTributaria.DataHoraHistorico = calreliaRegraTributariaExistente.DataHoraHistorico;

                    calreliaRegraTributaria.UsuarioAlteracaoUltimo = _usuario;
                    calreliaRegraTributaria.DataHoraAlteracaoUltimo = DateTime.Now;
                }
                else
                {
                    calreliaRegraTributaria.MakeUnloaded();

                    calreliaRegraTributaria.Usuario = _usuario;
                    calreliaRegraTributaria.DataHoraHistorico = DateTime.Now;
                }
            }

            return calreliaRegraTributariaProcessadaResultList;
        }
        #endregion

        #region UpdateSaneamentoItemAsNaoEncontrados
        /// <summary>
        /// Marks as NaoEncontrado the batch items whose trimmed EAN is missing from
        /// EanRegraDicitonary, clearing their rule and stamping last-search user and time. It acts
        /// only when the header's sent and returned counts differ. Example: with 500 sent and 497
        /// returned, the items of EANs not listed by any group are updated; with 500 and 500,
        /// nothing is updated even if some EAN was absent.
        /// </summary>
        void UpdateSaneamentoItemAsNaoEncontrados(CalreLiaSaneamentoResult saneamentoResult)
        {
            //para todos os ean que ainda não foram encontrados eu tenho que marcar como não encontrado
            if (saneamentoResult.QtdProdutosEnviados != saneamentoResult.QtdProdutosEncontrados)
            {
                // For each batch entry, All scans every key of EanRegraDicitonary; the paging loop
                // keeps each page at 500 entries or fewer.
                IEnumerable<KeyValuePair<string, List<CalreLiaSaneamentoFiscalItemVO>>> calreliaSaneamentoFiscalItemNaoEncontradosList =
                    saneamentoResult.EanSanemaentoItemDictionary.Where(p => saneamentoResult.EanRegraDicitonary.All(p2 => p2.Key != p.Key));

                // Flattens the lists so every item sharing a missing EAN is updated, not just the
                // first.
                IEnumerable<String> saneamentoItemListNaoEcontradosPrimaryKeyList = calreliaSaneamentoFiscalItemNaoEncontradosList.SelectMany(x => x.Value.Select(y => y.PrimaryKey));

                CalreLiaSaneamentoFiscalItemVO calreliaSaneamentoFiscalItemNaoEncontradoVO = new CalreLiaSaneamentoFiscalItemVO();

                typeof(PelnoDexEntity).DoTransaction(em =>
                {
                    // Null is assigned and the property is in the Set list, so the stored rule
                    // reference is cleared rather than left unchanged.
                    calreliaSaneamentoFiscalItemNaoEncontradoVO.CalreLiaRegraTributaria = null;
                    calreliaSaneamentoFiscalItemNaoEncontradoVO.UsuarioBuscaUltimo = _usuario;
                    calreliaSaneamentoFiscalItemNaoEncontradoVO.DataHoraBuscaUltimo = DateTime.Now;
                    calreliaSaneamentoFiscalItemNaoEncontradoVO.Estado = CalreLiaSaneamentoItemEstadoEnum.NaoEncontrado;

                    DetachedCriteria downdateCriteria = DetachedCriteria.New();
                    Disjunction primaryKeyDisjunction = EntityUtils.GetPrimaryKeyListDisjunction(calreliaSaneamentoFiscalItemNaoEncontradoVO, saneamentoItemListNaoEcontradosPrimaryKeyList);
                    // The key disjunction is the only condition, so the update touches exactly the
                    // listed items.
                    downdateCriteria.Conjunction.Add(primaryKeyDisjunction);

                    UpdateCommand calreliaSaneamentoFiscalItemUpdateCommand = UpdateCommand.Update(em, calreliaSaneamentoFiscalItemNaoEncontradoVO, true)
                        .Set(() => calreliaSaneamentoFiscalItemNaoEncontradoVO.CalreLiaRegraTributaria,
                            () => calreliaSaneamentoFiscalItemNaoEncontradoVO.UsuarioBuscaUltimo,
                            () => calreliaSaneamentoFiscalItemNaoEncontradoVO.DataHoraBuscaUltimo,
                            () => calreliaSaneamentoFiscalItemNaoEncontradoVO.Estado)
                        .Where(downdateCriteria);

                    calreliaSaneamentoFiscalItemUpdateCommand.Execute();
                });
            }
        }
        #endregion

        #region UpdateSaneamentoItemsAsEncontrados
        /// <summary>
        /// For each processed rule, updates in its own transaction the items matched to it: rule
        /// reference, last-search user and time, and state Consultado. A rule whose EANs matched no
        /// batch items yields an empty key list.
        /// </summary>
        void UpdateSaneamentoItemsAsEncontrados(CalreLiaSaneamentoResult saneamentoResult)
        {
            foreach (var calreliaRegraTributariaProcessada in saneamentoResult.RegrasTributariasProcessadas)
            {
                //Para todos os ean que foram encontrados eu tenho que marcar o retorno e o fato de estar encontrado                

                IEnumerable<String> calreliaSaneamentoFiscalItemPrimaryKeyList = calreliaRegraTributariaProcessada.EanRetornoValidoDictionary.SelectMany(x => x.Value.Select(y => y.PrimaryKey));
                CalreLiaRegraTributariaVO calreliaRegraTributaria = calreliaRegraTributariaProcessada.CalreLiaRegraTributaria;
                CalreLiaSaneamentoFiscalItemVO calreliaSaneamentoFiscalItemVO = new CalreLiaSaneamentoFiscalItemVO();

                typeof(PelnoDexEntity).DoTransaction(em =>
                {
                    calreliaSaneamentoFiscalItemVO.CalreLiaRegraTributaria = calreliaRegraTributaria;
                    calreliaSaneamentoFiscalItemVO.UsuarioBuscaUltimo = _usuario;
                    calreliaSaneamentoFiscalItemVO.DataHoraBuscaUltimo = DateTime.Now;
                    // Consultado, not Encontrado: items reach Encontrado only in
                    // ExecuteSaneamentoPorEan once a local rule exists.
                    calreliaSaneamentoFiscalItemVO.Estado = CalreLiaSaneamentoItemEstadoEnum.Consultado;

                    DetachedCriteria calreliaSaneamentoFiscalItemCriteria = DetachedCriteria.New();

                    Disjunction calreliaSaneamentoFiscalItemPrimaryKeyListDisjunction
                        = EntityUtils.GetPrimaryKeyListDisjunction(calreliaSaneamentoFiscalItemVO, calreliaSaneamentoFiscalItemPrimaryKeyList);

                    calreliaSaneamentoFiscalItemCriteria.Conjunction.Add(calreliaSaneamentoFiscalItemPrimaryKeyListDisjunction);

                    UpdateCommand calreliaSaneamentoFiscalItemUpdateCmd = UpdateCommand.Update(em, calreliaSaneamentoFiscalItemVO, true)
                        .Set(() => calreliaSaneamentoFiscalItemVO.CalreLiaRegraTributaria,
                            () => calreliaSaneamentoFiscalItemVO.UsuarioBuscaUltimo,
                            () => calreliaSaneamentoFiscalItemVO.DataHoraBuscaUltimo,
                            () => calreliaSaneamentoFiscalItemVO.Estado)
                        .Where(calreliaSaneamentoFiscalItemCriteria);

                    calreliaSaneamentoFiscalItemUpdateCmd.Execute();
                });
            }
        }
        #endregion

        #region Count Methods

        /// <summary>
        /// Counts active packages of active products whose barcode does not start with 999 or 888,
        /// with no company condition. NOT LIKE on a NULL barcode is not true, so packages without
        /// an EAN are not counted either, matching the selection criteria. The single cell is
        /// unboxed with (int), which needs the provider to return a 32-bit count.
        /// </summary>
        public int GetProdutoEmbalagemQtd()
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            ProdutoVO produto = new ProdutoVO();

            DBSelectQuery selectQuery = DBQuery.Select()
                        .Count()
                        .From(produtoEmbalagem)
                        .InnerJoin(produto.TableAttribute.Name,
                                    DBField.Field(() => produto.Id, produto.TableAttribute.Name),
                                    Veltatec.Data.SqlBuilder.Compare.Equal,
                                    DBField.Field(() => produtoEmbalagem.Produto.Id, produtoEmbalagem.TableAttribute.Name))

                        .WhereField(() => produtoEmbalagem.IsInativo, Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(false))
                        .AndWhere(() => produto.Ativo, Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(true))
                        .AndWhere(DBComparison.Not(DBComparison.Compare(DBField.Field(() => produtoEmbalagem.Ean), Veltatec.Data.SqlBuilder.Compare.Like, DBConst.String(EAN_INVALID_PREFIX_999))))
                        .AndWhere(DBComparison.Not(DBComparison.Compare(DBField.Field(() => produtoEmbalagem.Ean), Veltatec.Data.SqlBuilder.Compare.Like, DBConst.String(EAN_INVALID_PREFIX_888))));

            string selectStatement = selectQuery.ToSQLString(em.DatabaseSqlBuilder());
            return (int)em.ExecuteSelectStatement(selectStatement).Rows[0][0];
        }

        /// <summary>
        /// Counts the run's items whatever their state; each helper below adds one state condition
        /// to the same query.
        /// </summary>
        public int GetProdutoEmbalagemSelecionadosQtd(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            CalreLiaSaneamentoFiscalItemVO calreliaSaneamentoFiscalItem = new CalreLiaSaneamentoFiscalItemVO();

            DBSelectQuery selectQuery = DBQuery.Select()
                        .Count()
                        .From(calreliaSaneamentoFiscalItem)
                        .WhereField(DBField.Field(() => calreliaSaneamentoFiscalItem.CalreLiaSaneamentoFiscal.Id, calreliaSaneamentoFiscalItem), Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(calreliaSaneamentoFiscal.Id))
                        .AndWhere(DBField.Field(() => calreliaSaneamentoFiscalItem.CalreLiaSaneamentoFiscal.Empresa.Id, calreliaSaneamentoFiscalItem), Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(calreliaSaneamentoFiscal.Empresa.Id));

            string selectStatement = selectQuery.ToSQLString(em.DatabaseSqlBuilder());
            return (int)em.ExecuteSelectStatement(selectStatement).Rows[0][0];
        }

        /// <summary>
        /// Pendente count; ExecuteSaneamentoPorEan refuses to run while it is above zero.
        /// </summary>
        public int GetProdutoEmbalagemPendentesQtd(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            CalreLiaSaneamentoFiscalItemVO calreliaSaneamentoFiscalItem = new CalreLiaSaneamentoFiscalItemVO();

            DBSelectQuery selectQuery = DBQuery.Select()
                        .Count()
                        .From(calreliaSaneamentoFiscalItem)
                        .WhereField(DBField.Field(() => calreliaSaneamentoFiscalItem.CalreLiaSaneamentoFiscal.Id, calreliaSaneamentoFiscalItem), Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(calreliaSaneamentoFiscal.Id))
                        .AndWhere(DBField.Field(() => calreliaSaneamentoFiscalItem.CalreLiaSaneamentoFiscal.Empresa.Id, calreliaSaneamentoFiscalItem), Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(calreliaSaneamentoFiscal.Empresa.Id))
                        .AndWhere(() => calreliaSaneamentoFiscalItem.Estado, Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(CalreLiaSaneamentoItemEstadoEnum.Pendente));

            string selectStatement = selectQuery.ToSQLString(em.DatabaseSqlBuilder());
            return (int)em.ExecuteSelectStatement(selectStatement).Rows[0][0];
        }

        /// <summary>
        /// Counts items in state Consultado, the state UpdateSaneamentoItemsAsEncontrados sets once
        /// a query has matched them to a rule.
        /// </summary>
        public int GetProdutoEmbalagemEncontradosQtd(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            CalreLiaSaneamentoFiscalItemVO calreliaSaneamentoFiscalItem = new CalreLiaSaneamentoFiscalItemVO();

            DBSelectQuery selectQuery = DBQuery.Select()
                        .Count()
                        .From(calreliaSaneamentoFiscalItem)
                        .WhereField(DBField.Field(() => calreliaSaneamentoFiscalItem.CalreLiaSaneamentoFiscal.Id, calreliaSaneamentoFiscalItem), Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(calreliaSaneamentoFiscal.Id))
                        .AndWhere(DBField.Field(() => calreliaSaneamentoFiscalItem.CalreLiaSaneamentoFiscal.Empresa.Id, calreliaSaneamentoFiscalItem), Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(calreliaSaneamentoFiscal.Empresa.Id))
                        .AndWhere(() => calreliaSaneamentoFiscalItem.Estado, Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(CalreLiaSaneamentoItemEstadoEnum.Consultado));

            string selectStatement = selectQuery.ToSQLString(em.DatabaseSqlBuilder());
            return (int)em.ExecuteSelectStatement(selectStatement).Rows[0][0];
        }

        /// <summary>
        /// Counts items in state NaoEncontrado, set by UpdateSaneamentoItemAsNaoEncontrados.
        /// </summary>
        public int GetProdutoEmbalagemNaoEncontradosQtd(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            CalreLiaSaneamentoFiscalItemVO calreliaSaneamentoFiscalItem = new CalreLiaSaneamentoFiscalItemVO();

            DBSelectQuery selectQuery = DBQuery.Select()
                        .Count()
                        .From(calreliaSaneamentoFiscalItem)
                        .WhereField(DBField.Field(() => calreliaSaneamentoFiscalItem.CalreLiaSaneamentoFiscal.Id, calreliaSaneamentoFiscalItem), Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(calreliaSaneamentoFiscal.Id))
                        .AndWhere(DBField.Field(() => calreliaSaneamentoFiscalItem.CalreLiaSaneamentoFiscal.Empresa.Id, calreliaSaneamentoFiscalItem), Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(calreliaSaneamentoFiscal.Empresa.Id))
                        .AndWhere(() => calreliaSaneamentoFiscalItem.Estado, Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(CalreLiaSaneamentoItemEstadoEnum.NaoEncontrado));

            string selectStatement = selectQuery.ToSQLString(em.DatabaseSqlBuilder());
            return (int)em.ExecuteSelectStatement(selectStatement).Rows[0][0];
        }

        /// <summary>
        /// Counts items in state Encontrado, set during ExecuteSaneamentoPorEan once a local rule
        /// exists for them.
        /// </summary>
        public int GetProdutoEmbalagemSaneadosQtd(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            CalreLiaSaneamentoFiscalItemVO calreliaSaneamentoFiscalItem = new CalreLiaSaneamentoFiscalItemVO();

            DBSelectQuery selectQuery = DBQuery.Select()
                        .Count()
                        .From(calreliaSaneamentoFiscalItem)
                        .WhereField(DBField.Field(() => calreliaSaneamentoFiscalItem.CalreLiaSaneamentoFiscal.Id, calreliaSaneamentoFiscalItem), Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(calreliaSaneamentoFiscal.Id))
                        .AndWhere(DBField.Field(() => calreliaSaneamentoFiscalItem.CalreLiaSaneamentoFiscal.Empresa.Id, calreliaSaneamentoFiscalItem), Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(calreliaSaneamentoFiscal.Empresa.Id))
                        .AndWhere(() => calreliaSaneamentoFiscalItem.Estado, Veltatec.Data.SqlBuilder.Compare.Equal, DBConst.Int32(CalreLiaSaneamentoItemEstadoEnum.Encontrado));

            string selectStatement = selectQuery.ToSQLString(em.DatabaseSqlBuilder());
            return (int)em.ExecuteSelectStatement(selectStatement).Rows[0][0];
        }
        #endregion

        #region AdicionarSaneamentoFiscalItemProdutoEmbalagemList Method
        /// <summary>
        /// Adds the selected packages to the run as Pendente items; keys whose package fails the
        /// valid-EAN filter add nothing.
        /// </summary>
        public void AdicionarSaneamentoFiscalItemSelecionadoList(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal, IEnumerable<String> selectedPrimaryKeyList)
        {
            IEnumerable<ProdutoEmbalagemVO> produtoEmbalagemList = GetProdutoEmbalagemListFromKeyList(calreliaSaneamentoFiscal, selectedPrimaryKeyList);
            AdicionarSaneamentoFiscalItemProdutoEmbalagemList(calreliaSaneamentoFiscal, produtoEmbalagemList);
        }

        /// <summary>
        /// Adds every eligible package in the table to the run as a Pendente item.
        /// </summary>
        public void AdicionarSaneamentoFiscalItemProdutosEmbalagensAll(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            IEnumerable<ProdutoEmbalagemVO> produtoEmbalagemList = GetAllProdutoEmbalagemList(calreliaSaneamentoFiscal);
            AdicionarSaneamentoFiscalItemProdutoEmbalagemList(calreliaSaneamentoFiscal, produtoEmbalagemList);
        }

        /// <summary>
        /// Builds one Pendente item per package and saves them together. No check against items
        /// already in the run is made, so passing the same package twice gives two items.
        /// </summary>
        public void AdicionarSaneamentoFiscalItemProdutoEmbalagemList(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal, IEnumerable<ProdutoEmbalagemVO> produtoEmbalagemList)
        {
            List<CalreLiaSaneamentoFiscalItemVO> calreliaSaneamentoFiscalItemList = new List<CalreLiaSaneamentoFiscalItemVO>();
            foreach (var produtoEmbalagem in produtoEmbalagemList)
            {
                CalreLiaSaneamentoFiscalItemVO calreliaSaneamentoFiscalItem = BuildSaneamentoFiscalItemSelecionado(calreliaSaneamentoFiscal,
                                                                              produtoEmbalagem);


                calreliaSaneamentoFiscalItemList.Add(calreliaSaneamentoFiscalItem);
            }

            EntityUtils.SaveEntityCollection(calreliaSaneamentoFiscalItemList);
        }
        #endregion

        #region RemoveAllSaneamentoItemPendentes Method
        /// <summary>
        /// Deletes the run's Pendente items in one transaction and returns the count from Execute;
        /// items in other states stay.
        /// </summary>
        public int RemoveAllSaneamentoItemPendentes(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            return typeof(PelnoDexEntity).DoTransaction(em =>
            {
                CalreLiaSaneamentoFiscalItemVO calreliaSaneamentoFiscalItemVO = new CalreLiaSaneamentoFiscalItemVO();

                DeleteCommand calreliaSaneamentoFiscalItemresultHashRemoveCommand = DeleteCommand.Delete(em, calreliaSaneamentoFiscalItemVO)
                    .Where(DetachedCriteria.New()
                        .Add(() => calreliaSaneamentoFiscalItemVO.CalreLiaSaneamentoFiscal.Id == calreliaSaneamentoFiscal.Id)
                        .Add(() => calreliaSaneamentoFiscalItemVO.CalreLiaSaneamentoFiscal.Empresa.Id == calreliaSaneamentoFiscal.Empresa.Id)
                        .Add(() => calreliaSaneamentoFiscalItemVO.Estado == CalreLiaSaneamentoItemEstadoEnum.Pendente));

                return calreliaSaneamentoFiscalItemresultHashRemoveCommand.Execute();
            });
        }

        #endregion

        #region RemoveSaneamentoItemPedentesFromSelecionadoList Method

        /// <summary>
        /// Like RemoveAllSaneamentoItemPendentes but limited to the selected item keys; selected
        /// items that are no longer Pendente are kept.
        /// </summary>
        public int RemoveSaneamentoItemPedentesFromSelecionadoList(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal, IEnumerable<String> selectedPrimaryKeyList)
        {
            return typeof(PelnoDexEntity).DoTransaction(em =>
            {
                CalreLiaSaneamentoFiscalItemVO calreliaSaneamentoFiscalItemVO = new CalreLiaSaneamentoFiscalItemVO();

                DetachedCriteria calreliaSaneamentoFiscalItemCriteria = DetachedCriteria.New()
                        .Add(() => calreliaSaneamentoFiscalItemVO.CalreLiaSaneamentoFiscal.Id == calreliaSaneamentoFiscal.Id)
                        .Add(() => calreliaSaneamentoFiscalItemVO.CalreLiaSaneamentoFiscal.Empresa.Id == calreliaSaneamentoFiscal.Empresa.Id)
                        .Add(() => calreliaSaneamentoFiscalItemVO.Estado == CalreLiaSaneamentoItemEstadoEnum.Pendente);

                Disjunction calreliaSaneamentoFiscalPrimaryKeyListDisjunction = EntityUtils.GetPrimaryKeyListDisjunction(calreliaSaneamentoFiscalItemVO, selectedPrimaryKeyList);
                calreliaSaneamentoFiscalItemCriteria.Add(calreliaSaneamentoFiscalPrimaryKeyListDisjunction);


                DeleteCommand calreliaSaneamentoFiscalItemresultHashRemoveCommand = DeleteCommand.Delete(em, calreliaSaneamentoFiscalItemVO)
                    .Where(calreliaSaneamentoFiscalItemCriteria);

                return calreliaSaneamentoFiscalItemresultHashRemoveCommand.Execute();
            });
        }
        #endregion

        #region GetSaneamento Methods

        /// <summary>
        /// Loads a run by primary key with only Id and Estado filled; callers needing the company
        /// or other fields must load them separately.
        /// </summary>
        public CalreLiaSaneamentoFiscalVO GetSaneamentoFromBd(string primaryKey)
        {
            CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal = new CalreLiaSaneamentoFiscalVO();

            calreliaSaneamentoFiscal = calreliaSaneamentoFiscal.GetEntityByCriteria<CalreLiaSaneamentoFiscalVO>(ExpressionList.New(() => calreliaSaneamentoFiscal.Id,
                                                                                                                                () => calreliaSaneamentoFiscal.Estado),
                                                                                                             DetachedCriteria.NewFromKeys(calreliaSaneamentoFiscal, primaryKey));

            return calreliaSaneamentoFiscal;
        }

        /// <summary>
        /// Returns the first run in state Aberto or EmAndamento of any company, loading only Id. No
        /// order is given, so with several such runs the database decides which one comes back.
        /// </summary>
        public CalreLiaSaneamentoFiscalVO GetSaneamentoCompletoAberto()
        {
            return typeof(PelnoDexEntity).DoTransaction(em =>
            {
                CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal = new CalreLiaSaneamentoFiscalVO();

                DetachedCriteria saneamentoCriteria = DetachedCriteria.NewOr(() => calreliaSaneamentoFiscal.Estado == CalreLiaSaneamentoEstadoEnum.Aberto,
                                                                             () => calreliaSaneamentoFiscal.Estado == CalreLiaSaneamentoEstadoEnum.EmAndamento);

                calreliaSaneamentoFiscal = EntityUtils.GetFirst(em, calreliaSaneamentoFiscal, ExpressionList.New(() => calreliaSaneamentoFiscal.Id), saneamentoCriteria);
                return calreliaSaneamentoFiscal;
            });
        }
        #endregion

        #region UpdateRegrasCalreLiaRestantesPorEanFromApi Method
        /// <summary>
        /// Queries the service for the run's pending items in pages of 500 trimmed EANs and
        /// persists each page before requesting the next. The EAN map is built once up front. If a
        /// page fails, pages already processed keep their new states, so a later call works only on
        /// items still Pendente. A closed run is rejected.
        /// </summary>
        public void UpdateRegrasCalreLiaRestantesPorEanFromApi(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            if (calreliaSaneamentoFiscal.Estado == CalreLiaSaneamentoEstadoEnum.Encerrado)
                throw new CalreLiaException("Não é possível atualizar regras em um saneamento que já foi encerrado.");

            IDictionary<string, List<CalreLiaSaneamentoFiscalItemVO>> eanSaneamentoItemDictionary = GetEanSaneamentoItemDicitonaryPendentes(calreliaSaneamentoFiscal);

            int take = 500;//são quinhentos eans de cada vez apenas
            // Example: 1,234 EANs give pages at skip 0, 500 and 1000 holding 500, 500 and 234
            // entries.
            for (int skip = 0; skip < eanSaneamentoItemDictionary.Count;)
            {
                Dictionary<string, List<CalreLiaSaneamentoFiscalItemVO>> eanSaneamentoItemDictionaryPaginado = GetEanSaneamentoItemDictionaryPaginado(eanSaneamentoItemDictionary, take, skip);
                CalreLiaSaneamentoResult saneamentoResult = GetSaneamentoResultFromEanDictionary(eanSaneamentoItemDictionaryPaginado);

                ProcessarSaneamentoResult(saneamentoResult);
                // Skip advances by the real page size; each page is non-empty while skip is below
                // the count, so the loop ends.
                skip += eanSaneamentoItemDictionaryPaginado.Count;
            }
        }
        #endregion

        #region ExecuteSaneamentoPorEan Method
        /// <summary>
        /// Finishes a run, which must not be closed and must have no Pendente items. The state
        /// check uses the object as passed, while the pending count is read from the database. The
        /// run is set EmAndamento, local rules are written and codes copied, and then the run is
        /// closed.
        /// </summary>
        public void ExecuteSaneamentoPorEan(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            if (calreliaSaneamentoFiscal.Estado == CalreLiaSaneamentoEstadoEnum.Encerrado)
                throw new CalreLiaException("Não é possível executar um saneamento que já foi encerrado.");

            int count = GetProdutoEmbalagemPendentesQtd(calreliaSaneamentoFiscal);
            if (count > 0)
                throw new CalreLiaException("É necessário realizar a busca em todos os produtos antes de executar o saneamento.\n" +
                                                "Não é possível iniciar o saneamento com itens pendentes.");

            //Atualiza o status do saneamento, para que este seja exclusivo para a empresa que iniciou o processo
            SetSaneamentoEmAndamento(calreliaSaneamentoFiscal);

            //Inserir ou Atualizar as regras do Veltatec, com base nas regras encontradas
            InsertOrUpdateAllRegraTributariasVeltatecFromCalreLiaRegraTributarias(calreliaSaneamentoFiscal);

            //Depois de terminado o saneamento, o status eh alterado
            SetSaneamentoEncerrado(calreliaSaneamentoFiscal);
        }
        #endregion

        #region EfetuarSaneamentoDeEmbalagensExistentesPorDescricao Method
        /// <summary>
        /// Refreshes rules for packages already tied to an external product code. Every package
        /// with a non-empty CalreLiaProdutoId is loaded, with no company condition, and grouped by
        /// that code. Each group triggers one request by code; its first rule is saved as stored
        /// and local rule, and the group's packages and products are pointed at it. Example: five
        /// packages with code "A1" and two with "B7" make two requests.
        /// </summary>
        public void EfetuarSaneamentoDeEmbalagensExistentesPorDescricao()
        {
            ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();
            var produtoEmbalagemList = EntityUtils.GetAll(produtoEmbalagemVO, ExpressionList.New(() => produtoEmbalagemVO.CalreLiaProdutoId,
                                                                                                 () => produtoEmbalagemVO.Descricao),
                                                                              DetachedCriteria.New(() => produtoEmbalagemVO.CalreLiaProdutoId != null,
                                                                                                   () => produtoEmbalagemVO.CalreLiaProdutoId != String.Empty));

            // ToArray fixes the grouping before any request is made.
            var groupByCalreLiaId = produtoEmbalagemList.GroupBy(x => x.CalreLiaProdutoId).ToArray();

            foreach (var produtoEmbalagemGroupByCalreLiaId in groupByCalreLiaId)
            {
                string calreLiaProdutoId = produtoEmbalagemGroupByCalreLiaId.Key;
                // Ids are converted to double to match the parameter type of
                // UpdateRegraTributariaCalreLiaOfProdutosEmbalagens.
                List<Double> produtoEmbalagemIdList = produtoEmbalagemGroupByCalreLiaId.Select(x => x.Id.ToDouble()).ToList();
                // The request description comes from the first package of the group.
                string codigoProdutoCalreLiaSelecionadoDescricao = produtoEmbalagemGroupByCalreLiaId.FirstOrDefault()?.Descricao;
                SaneamentoRet saneamentoRetorno = GetSaneamentoRetornoPorCodigoCalreLia(calreLiaProdutoId, codigoProdutoCalreLiaSelecionadoDescricao);
                // No item map is passed, so only the rule and EAN maps of the result are filled.
                CalreLiaSaneamentoResult saneamentoResult = GetSaneamentoResultFromResponse(saneamentoRetorno, null);

                // Only the first rule returned is used. If there is none,
                // InsertAndUpdateRegraTributariaCalreLia throws, and the remaining groups are not
                // processed.
                var regraTributariaForCalreLia = saneamentoResult.CalreLiaRegraTributariaDictionary.Values.FirstOrDefault();

                //Inserir ou atualizar as regras do Veltatec, com base nas regras encontradas no CalreLia
                RegraTributariaVO regraTributaria = InsertAndUpdateRegraTributariaCalreLia(regraTributariaForCalreLia);

                //Atualizar regra tributaria do CalreLia de todos produtos embalagem, dentro do grupo
                UpdateRegraTributariaCalreLiaOfProdutosEmbalagens(produtoEmbalagemIdList, regraTributaria, calreLiaProdutoId);
            }
        }

        #endregion

        #region SetSaneamentoEmAndamento Method
        /// <summary>
        /// Saves only Estado; GetSaneamentoCompletoAberto also returns runs in this state.
        /// </summary>
        void SetSaneamentoEmAndamento(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            //Dessa maneira bloqueamos qualquer outra empresa de dar inicio em um processo de saneamento
            calreliaSaneamentoFiscal.Estado = CalreLiaSaneamentoEstadoEnum.EmAndamento;
            calreliaSaneamentoFiscal.SaveSingleOperation(() => calreliaSaneamentoFiscal.Estado);
        }

        #endregion

        #region SetSaneamentoEncerrado Method
        /// <summary>
        /// Saves state, closing time and user only. Afterwards
        /// UpdateRegrasCalreLiaRestantesPorEanFromApi and ExecuteSaneamentoPorEan reject this run,
        /// and GetAndPrepareSaneamentoForNotaFiscalFornecedor ignores it.
        /// </summary>
        void SetSaneamentoEncerrado(CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal)
        {
            calreliaSaneamentoFiscal.Estado = CalreLiaSaneamentoEstadoEnum.Encerrado;
            calreliaSaneamentoFiscal.DataHoraEncerramento = DateTime.Now;
            calreliaSaneamentoFiscal.UsuarioEncerramento = _usuario;

            calreliaSaneamentoFiscal.SaveSingleOperation(() => calreliaSaneamentoFiscal.Estado,
                                                        () => calreliaSaneamentoFiscal.DataHoraEncerramento,
                                                        () => calreliaSaneamentoFiscal.UsuarioEncerramento);
        }

        #endregion

        #region CreateAndSaveSaneamentoFiscal Methods
        /// <summary>
        /// Opens a Completo run with no source operation or invoice.
        /// </summary>
        public CalreLiaSaneamentoFiscalVO CreateAndSaveSaneamentoFiscal()
        {
            return CreateAndSaveSaneamentoFiscal(CalreLiaTipoOperacaoSaneamentoEnum.Completo,
                                                 null,
                                                 null);
        }

        /// <summary>
        /// Creates and saves an Aberto run for the current company and user, and returns the saved
        /// instance.
        /// </summary>
        public CalreLiaSaneamentoFiscalVO CreateAndSaveSaneamentoFiscal(CalreLiaTipoOperacaoSaneamentoEnum tipo,
                                                                       OperacaoVO operacaoOrigem,
                                                                       NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal = new CalreLiaSaneamentoFiscalVO();
            calreliaSaneamentoFiscal.Empresa = _empresa;
            calreliaSaneamentoFiscal.UsuarioAbertura = _usuario;
            calreliaSaneamentoFiscal.DataHoraAbertura = DateTime.Now;
            calreliaSaneamentoFiscal.Tipo = tipo;
            calreliaSaneamentoFiscal.Estado = CalreLiaSaneamentoEstadoEnum.Aberto;
            calreliaSaneamentoFiscal.OperacaoOrigem = operacaoOrigem;
            calreliaSaneamentoFiscal.NotaFiscalFornecedor = notaFiscalFornecedor;

            calreliaSaneamentoFiscal.SaveSingleOperation();
            return calreliaSaneamentoFiscal;
        }
        #endregion

        #region GetAndPrepareSaneamentoForNotaFiscalFornecedor Method
        /// <summary>
        /// Returns the open run for the same invoice, or creates one filled with the invoice's
        /// packages. An invoice is identified by company, supplier person, model, series and
        /// number, and runs in state Encerrado are ignored. An existing run is returned without
        /// adding items. A null invoice throws CalreLiaException, and a new run needs the invoice's
        /// Operacao loaded.
        /// </summary>
        public CalreLiaSaneamentoFiscalVO GetAndPrepareSaneamentoForNotaFiscalFornecedor(NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            if (notaFiscalFornecedor == null)
                throw new CalreLiaException("Nota Fiscal de Fornecedor inválida para realizar saneamento.");

            var selectedCalreLiaSaneamentoFiscal = new CalreLiaSaneamentoFiscalVO();

            // Ordering by Id descending with a limit of 1 picks the matching open run with the
            // highest Id.
            selectedCalreLiaSaneamentoFiscal = selectedCalreLiaSaneamentoFiscal.GetAll<CalreLiaSaneamentoFiscalVO>(ExpressionList.New(() => selectedCalreLiaSaneamentoFiscal.Id,
                                                                                                                                    () => selectedCalreLiaSaneamentoFiscal.Empresa.Id,
                                                                                                                                    () => selectedCalreLiaSaneamentoFiscal.Estado),
                                                                                                                DetachedCriteria.New(() => selectedCalreLiaSaneamentoFiscal.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedor.Empresa.Id,
                                                                                                                                        () => selectedCalreLiaSaneamentoFiscal.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedor.Pessoa.Id,
                                                                                                                                        () => selectedCalreLiaSaneamentoFiscal.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedor.Modelo.Id,
                                                                                                                                        () => selectedCalreLiaSaneamentoFiscal.NotaFiscalFornecedor.Serie == notaFiscalFornecedor.Serie,
                                                                                                                                        () => selectedCalreLiaSaneamentoFiscal.NotaFiscalFornecedor.Numero == notaFiscalFornecedor.Numero,
                                                                                                                                        () => (int)selectedCalreLiaSaneamentoFiscal.Estado != (int)CalreLiaSaneamentoEstadoEnum.Encerrado),
                                                                                                                OrderByDesc.NewArray(() => selectedCalreLiaSaneamentoFiscal.Id),
                                                                                                                1)
                                                                                                        .FirstOrDefault();
            if (selectedCalreLiaSaneamentoFiscal != null)
                return selectedCalreLiaSaneamentoFiscal;

            if (notaFiscalFornecedor.Operacao == null)
                throw new Exception("Operação da Nota Fiscal de Fornecedor não carregada.");

            // The new run records the invoice and its operation as its origin.
            CalreLiaSaneamentoFiscalVO calreliaSaneamentoFiscal = CreateAndSaveSaneamentoFiscal(CalreLiaTipoOperacaoSaneamentoEnum.NotaFiscalFornecedor,
                                                                                              notaFiscalFornecedor.Operacao,
                                                                                              notaFiscalFornecedor);

            NotaFiscalFornecedorItemVO notaFiscalFornecedorItemVO = new NotaFiscalFornecedorItemVO();
            // Loads the package and its current rule Id for each invoice line, skipping barcodes
            // that start with 999 or 888; two lines with the same package give two items.
            IList<NotaFiscalFornecedorItemVO> notaFiscalFornecedorItemList = EntityUtils.GetAll(notaFiscalFornecedorItemVO,
                                                                                                ExpressionList.New(() => notaFiscalFornecedorItemVO.ProdutoEmbalagem.Id,
                                                                                                                   () => notaFiscalFornecedorItemVO.ProdutoEmbalagem.RegraTributaria.Id),
                                                                                                DetachedCriteria.New(() => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedor.Empresa.Id,
                                                                                                                     () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedor.Pessoa.Id,
                                                                                                                     () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedor.Modelo.Id,
                                                                                                                     () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Serie == notaFiscalFornecedor.Serie,
                                                                                                                     () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Numero == notaFiscalFornecedor.Numero,
                                                                                                                     () => notaFiscalFornecedorItemVO.ProdutoEmbalagem.Ean.IsNotLike(EAN_INVALID_PREFIX_999),
                                                                                                                     () => notaFiscalFornecedorItemVO.ProdutoEmbalagem.Ean.IsNotLike(EAN_INVALID_PREFIX_888)));

            IEnumerable<ProdutoEmbalagemVO> produtoEmbalagemList = notaFiscalFornecedorItemList.Select(x => x.ProdutoEmbalagem);

            AdicionarSaneamentoFiscalItemProdutoEmbalagemList(calreliaSaneamentoFiscal, produtoEmbalagemList);
            return calreliaSaneamentoFiscal;
        }

        #endregion

        #region GetDescricaoProdutos
        /// <summary>
        /// Runs a description search through DescricaoProdutosService, created with the current
        /// company's CNPJ freshly loaded from the database.
        /// </summary>
        public DescricaoProdutosRetorno GetDescricaoProdutos(string textoBusca)
        {
            EmpresaVO empresa = new EmpresaVO();

            empresa = empresa.GetEntityByCriteria<EmpresaVO>(ExpressionList.New(() => empresa.PessoaJuridica.Pessoa.CpfCnpj),
                                                             DetachedCriteria.New(() => empresa.Id == _empresa.Id));

            DescricaoProdutosService descricaoProdutosService = new DescricaoProdutosService(empresa.PessoaJuridica.Pessoa.CpfCnpj);
            return descricaoProdutosService.RequestDescricaoProdutos(textoBusca);
        }
        #endregion

        #region GetConsultaProdutoPorDescricaoList Method
        /// <summary>
        /// Searches by description and stores the hits as CalreLiaConsultaProdutoPorDescricaoVO
        /// rows. A null response or product list returns an empty list without touching stored
        /// rows; otherwise DeleteAllSingleOperation runs before the new rows are saved.
        /// GetSaneamentoRetornoPorCodigoCalreLia later looks up a chosen hit among these stored
        /// rows by key.
        /// </summary>
        public IList<CalreLiaConsultaProdutoPorDescricaoVO> GetConsultaProdutoPorDescricaoList(string textoBusca)
        {
            DescricaoProdutosRetorno descricaoProdutosRetorno = GetDescricaoProdutos(textoBusca);

            List<CalreLiaConsultaProdutoPorDescricaoVO> calreLiaConsultaProdutoPorDescricaoVCList = new List<CalreLiaConsultaProdutoPorDescricaoVO>();
            if (descricaoProdutosRetorno?.produto == null)
                return calreLiaConsultaProdutoPorDescricaoVCList;

            EntityUtils.DeleteAllSingleOperation(new CalreLiaConsultaProdutoPorDescricaoVO());

            foreach (Veltatec.CalreLia.Model.Models.Produto produto in descricaoProdutosRetorno.produto)
            {
                CalreLiaConsultaProdutoPorDescricaoVO calreLiaConsultaProdutoPorDescricaoVC = new CalreLiaConsultaProdutoPorDescricaoVO();
                calreLiaConsultaProdutoPorDescricaoVC.Id = produto.id;
                calreLiaConsultaProdutoPorDescricaoVC.Descricao = produto.descricao;
                calreLiaConsultaProdutoPorDescricaoVC.Codigo = produto.codigo;
                calreLiaConsultaProdutoPorDescricaoVC.Ean = produto.ean;
                calreLiaConsultaProdutoPorDescricaoVC.DataUltimaConsulta = produto.dtultcons;
                calreLiaConsultaProdutoPorDescricaoVC.DataRevisao = produto.dtrev;
                calreLiaConsultaProdutoPorDescricaoVCList.Add(calreLiaConsultaProdutoPorDescricaoVC);
            }

            EntityUtils.SaveEntityCollection(calreLiaConsultaProdutoPorDescricaoVCList);
            return calreLiaConsultaProdutoPorDescricaoVCList;
        }

        #endregion

        #region GetSaneamentoRetornoPorCodigoCalreLia Methods

        /// <summary>
        /// Looks up a stored search hit by key, loading its Id and description, then requests rules
        /// by that product code. A key with no stored row throws, with a message showing only the
        /// key's digits.
        /// </summary>
        public SaneamentoRet GetSaneamentoRetornoPorCodigoCalreLia(string codigoProdutoCalreLiaSelecionadoPrimaryKey)
        {
            var calreLiaConsultaProdutoPorDescricaoVC = new CalreLiaConsultaProdutoPorDescricaoVO();
            calreLiaConsultaProdutoPorDescricaoVC = calreLiaConsultaProdutoPorDescricaoVC.GetEntityByCriteria<CalreLiaConsultaProdutoPorDescricaoVO>(ExpressionList.New(() => calreLiaConsultaProdutoPorDescricaoVC.Id,
                                                                                                                                                                    () => calreLiaConsultaProdutoPorDescricaoVC.Descricao),
                                                                                                                                                  DetachedCriteria.NewFromKeys(calreLiaConsultaProdutoPorDescricaoVC, codigoProdutoCalreLiaSelecionadoPrimaryKey));

            if (calreLiaConsultaProdutoPorDescricaoVC == null)
                throw new Exception($"Produto CalreLia '{codigoProdutoCalreLiaSelecionadoPrimaryKey?.OnlyNumericChars()}' inválido.");
            return GetSaneamentoRetornoPorCodigoCalreLia(calreLiaConsultaProdutoPorDescricaoVC.Id, calreLiaConsultaProdutoPorDescricaoVC.Descricao);
        }

        /// <summary>
        /// Requests rules for one product by code: type 2 places the code in codCalreLia instead of
        /// codigo.
        /// </summary>
        public SaneamentoRet GetSaneamentoRetornoPorCodigoCalreLia(string codigo, string descricao)
        {
            SaneamentoEnv saneamentoEnv = BuildSaneamentoEnv(2, new CalreLiaSaneamentoArgs[] { new CalreLiaSaneamentoArgs(codigo, descricao) });
            return _regrasFiscaisService.RequestRegrasFiscais(saneamentoEnv);
        }
        #endregion

        #region InsertOrUpdateCalreLiaRegraTributaria Method

        /// <summary>
        /// Chooses the column list by whether the stored rule exists: ToUpdate keeps creator and
        /// creation time and stamps the last change, while ToInsert writes the key, company,
        /// creator and creation time.
        /// </summary>
        void InsertOrUpdateCalreLiaRegraTributaria(CalreLiaRegraTributariaVO calreliaRegraTributaria)
        {
            //Verificar se já existe, pois em caso de update, não é possível atualizar o usuario e data do histórico
            var calreliaRegraTributariaExistente = new CalreLiaRegraTributariaVO();
            calreliaRegraTributariaExistente = calreliaRegraTributariaExistente.GetEntityByCriteria<CalreLiaRegraTributariaVO>(ExpressionList.New(() => calreliaRegraTributariaExistente.Id),
                                                                                                                              DetachedCriteria.NewFromKeys(calreliaRegraTributariaExistente, calreliaRegraTributaria.PrimaryKey));

            if (calreliaRegraTributariaExistente != null)
            {
                calreliaRegraTributaria.MakeLoaded();

                calreliaRegraTributaria.UsuarioAlteracaoUltimo = _usuario;
                calreliaRegraTributaria.DataHoraAlteracaoUltimo = DateTime.Now;

                calreliaRegraTributaria.Save(ExpressionArrayCalreliaRegraTributariaToUpdate);
            }
            else
            {
                calreliaRegraTributaria.Usuario = _usuario;
                calreliaRegraTributaria.DataHoraHistorico = DateTime.Now;

                //Nao atualiza os campos 'UsuarioAlteracaoUltimo' e 'DataHoraAlteracaoUltimo', assim nao precisa atribuir
                calreliaRegraTributaria.Save(ExpressionArrayCalreliaRegraTributariaToInsert);
            }
        }

        #endregion

        #region InsertAndUpdateRegraTributariaCalreLia Method

        /// <summary>
        /// Returns the lowest-Id local rule linked to the stored rule's Id, with only Id loaded.
        /// Unlike the update in
        /// InsertOrUpdateAllRegraTributariasVeltatecFromCalreLiaRegraTributarias, the link's
        /// company is not part of the match.
        /// </summary>
        RegraTributariaVO GetRegraTributariaForCalreLiaIfExists(CalreLiaRegraTributariaVO calreliaRegraTributaria)
        {
            var regraTributaria = new RegraTributariaVO();
            regraTributaria = EntityUtils.GetFirst<RegraTributariaVO>(regraTributaria, ExpressionList.New(() => regraTributaria.Id),
                                                                          DetachedCriteria.New(() => regraTributaria.CalreLiaRegraTributaria.Id == calreliaRegraTributaria.Id),
                                                                          OrderBy.NewArray(() => regraTributaria.Id));
            return regraTributaria;
        }
        /// <summary>
        /// Saves a stored rule and its local rule for the product-code path and returns the local
        /// rule. A null rule throws. An existing linked local rule is reused so its Id is kept;
        /// otherwise a new object is built. Both cases save the
        /// ExpressionArrayRegraTributariaToSave columns.
        /// </summary>
        public RegraTributariaVO InsertAndUpdateRegraTributariaCalreLia(CalreLiaRegraTributariaVO calreliaRegraTributaria)
        {
            if (calreliaRegraTributaria == null)
                throw new Exception("Regra tributária não encontrada.");

            //Insere ou atualiza a nova regra do CalreLia tratada(pois as regras do CalreLia não serão modificadas localmente)
            InsertOrUpdateCalreLiaRegraTributaria(calreliaRegraTributaria);

            //Tratar nova regra obtida pelo CalreLia em uma regra do Veltatec
            bool isLoaded = false;
            // IsLoaded is set true only when a linked local rule was found; the builder fills that
            // same object, which carries the stored Id.
            RegraTributariaVO regraTributaria = GetRegraTributariaForCalreLiaIfExists(calreliaRegraTributaria);
            if (regraTributaria != null)
            {
                isLoaded = true;
            }

            regraTributaria = BuildRegraTributariaVeltatecFromRegraTributariaCalreLia(calreliaRegraTributaria, regraTributaria);
            regraTributaria.IsLoaded = isLoaded;
            regraTributaria.Save(ExpressionArrayRegraTributariaToSave);

            return regraTributaria;
        }
        #endregion

        #region UpdateRegraTributariaCalreLiaOfProdutosEmbalagens
        /// <summary>
        /// Método que atualiza a regra tributária do CalreLia de todos produtos embalagem dentro do mesmo grupo
        /// </summary>
        /// <param name="produtoEmbalagemIdList">Id das embalagens que serão atualizadas em 'RegraTributariaModuloCalreLia'</param>
        /// <param name="regraTributariaForCalreLia">Regra do Veltatec tratada com base na regra da api do CalreLia(pode já ter sido inserida)</param>
        /// <param name="calreLiaProdutoId">Código do produto no CalreLia</param>
        public void UpdateRegraTributariaCalreLiaOfProdutosEmbalagens(IEnumerable<double> produtoEmbalagemIdList, RegraTributariaVO regraTributariaForCalreLia, string calreLiaProdutoId = null)
        {
            // A null rule throws before either update runs.
            if (regraTributariaForCalreLia == null)
                throw new Exception("Regra tributária inválida.");

            // ToArray fixes the Ids once, so both updates receive the same array.
            var produtoEmbalagemPrimaryKeyArray = produtoEmbalagemIdList.ToArray();
            // NCM, CEST and benefit code come from the linked stored rule; when the rule or a code
            // is missing, the product column is set to NULL, replacing its value.
            var ncm = regraTributariaForCalreLia.CalreLiaRegraTributaria?.Ncm?.GetNullIfEmpty();
            var cest = regraTributariaForCalreLia.CalreLiaRegraTributaria?.Cest?.GetNullIfEmpty();
            var codigoBeneficio = regraTributariaForCalreLia.CalreLiaRegraTributaria?.CodigoBeneficio?.GetNullIfEmpty();

            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            produtoEmbalagem.RegraTributariaModuloCalreLia = regraTributariaForCalreLia;
            // CalreLiaProdutoId is in the Set list too, so calling without a code writes null to
            // it on the updated packages.
            produtoEmbalagem.CalreLiaProdutoId = calreLiaProdutoId;

            // Package update: only listed packages that are active, belong to an active product
            // and have a barcode not starting with 999 or 888 are changed.
            typeof(PelnoDexEntity).DoTransaction(em =>
            {
                UpdateCommand updateCommand = UpdateCommand.Update(em, produtoEmbalagem, true)
                    .Set(() => produtoEmbalagem.RegraTributariaModuloCalreLia,
                         () => produtoEmbalagem.CalreLiaProdutoId)
                    .Where(DetachedCriteria.And()
                           .Add(() => RestrictionExtensions.In(produtoEmbalagem.Id, produtoEmbalagemPrimaryKeyArray))
                           .Concat(DetachedCriteria.And()
                                .Add(() => produtoEmbalagem.IsInativo == false)
                                .Add(() => produtoEmbalagem.Produto.Ativo == true)
                                .Add(() => produtoEmbalagem.Ean.IsNotLike(EAN_INVALID_PREFIX_999))
                                .Add(() => produtoEmbalagem.Ean.IsNotLike(EAN_INVALID_PREFIX_888))));

                updateCommand.Execute();
            });
            // Product update for every listed package, without the package update's filters.
            // Dapper expands IN @produtoEmbalagemPrimaryKeyArray into one parameter per Id, and
            // the two updates run in separate transactions.
            typeof(PelnoDexEntity).DoTransaction(em =>
            {
                em.Connection.Execute(@"
                    UPDATE P SET
	                    P.cNCM = @ncm,
                        P.cCest = @cest,
                        P.cSpedIcmsTabela5_2 = @codigoBeneficio
                    FROM TbCad_Produto P
                    INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProduto = P.cProduto
                    WHERE
	                    PE.cProdutoEmbalagem IN @produtoEmbalagemPrimaryKeyArray", new { ncm, cest, codigoBeneficio, produtoEmbalagemPrimaryKeyArray },
                    em.Transaction);
            });
        }
        #endregion
    }
}
