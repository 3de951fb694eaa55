using System.Globalization;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Domain;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Business.Preferencias.Empresa.Financeiro
{
    /// <summary>
    /// Static, stateless readers of the financial preferences of one company. Each preference is
    /// stored as text under a fixed key and converted here to an entity, a flag or a number. Most
    /// readers come in pairs. One overload takes a caller's IEntityManager so the read joins that
    /// caller's session. The other opens its own manager for the single read and disposes it on
    /// return.
    /// </summary>
    public  static class PreferenciaEmpresaFinanceiroBusiness
    {
        #region Centro de Custo

        /// <summary>
        /// Obtem o Centro de Custo que será gerado o lançamento quando for emitido comprovante Fiscal e o recebimento for dinheiro
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoRegistradora(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
        {
            // The stored value is the key of the cost centre. A new empty instance tells
            // GetEntityByKeys which entity type to load, and the cast is needed because that call
            // returns a general entity type.
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoPadraoRegistradora", usarPreferenciaBancoDados);
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);           
        }

        /// <summary>
        /// Obtem o Centro de custo que será gerado o lançamento quando um transferência é feita de uma Registradro para a Tesouraria
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoTransferenciaRegistradoraTesouraria(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoTransferenciaRegistradoraTesouraria(em, empresa);

        }

        /// <summary>
        /// Obtem o Centro de custo que será gerado o lançamento quando um transferência é feita de uma Registradro para a Tesouraria
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoTransferenciaRegistradoraTesouraria(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
        {
            // The same lookup pattern applies here. The text preference is the key, and the entity
            // is loaded in the caller's manager.
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoTransferenciaRegistradoraTesouraria", usarPreferenciaBancoDados);
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);
        }

        /// <summary>
        /// Obtem o Centro de custo que será gerado o lançamento quando um transferência é feita de uma Registradro para a Tesouraria
        /// Mas a registradora vai ficar credora da tesouraria.
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoTransferenciaRegistradoraCreditoReceber(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
        {
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoTransferenciaRegistradoraCreditoReceber", usarPreferenciaBancoDados);
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);
        }

        /// <summary>
        /// Obtem o Centro de custo que será gerado o lançamento quando um transferência é feita de uma Registradro para a Tesouraria
        /// Mas a tesouraria vai ficar devedora da registradora.
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoTransferenciaRegistradoraCreditoPagar(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
        {
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoTransferenciaRegistradoraCreditoPagar", usarPreferenciaBancoDados);
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);
        }

        /// <summary>
        /// Obtem o Centro de Custo que será gerado o lançamento quando um transferência é feita de uma Tesouraria para uma Conta Bancária
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoTransferenciaTesourariaContaBancaria(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoTransferenciaTesourariaContaBancaria(em, empresa);

        }
        /// <summary>
        /// Obtem o Centro de Custo que será gerado o lançamento quando um transferência é feita de uma Tesouraria para uma Conta Bancária
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoTransferenciaTesourariaContaBancaria(IEntityManager em, EmpresaVO empresa)
        {
            // This overload has no usarPreferenciaBancoDados parameter, so the key is always read
            // with the default source.
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoTransferenciaTesourariaContaBancaria");
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);            
        }

        /// <summary>
        /// Obtem o Centro de custo que será gerado o lançamento quando um transferência é feita entre Tesourarias
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoTransferenciaTesourariaTesouraria(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoTransferenciaTesourariaTesouraria(em, empresa);

        }

        /// <summary>
        /// Obtem o Centro de custo que será gerado o lançamento quando um transferência é feita entre Tesourarias
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoTransferenciaTesourariaTesouraria(IEntityManager em, EmpresaVO empresa)
        {
            // The key is always read with the default source, because no flag parameter exists on
            // this overload.
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoTransferenciaTesourariaTesouraria");
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);            
        }

        /// <summary>
        /// Obtem o Centro de custo que será gerado o lançamento quando um transferência é feita de uma Tesouraria para uma Registradora
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoTransferenciaTesourariaRegistradora(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoTransferenciaTesourariaRegistradora(em, empresa);

        }

        /// <summary>
        /// Obtem o Centro de custo que será gerado o lançamento quando um transferência é feita de uma Tesouraria para uma Registradora
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoTransferenciaTesourariaRegistradora(IEntityManager em, EmpresaVO empresa
            ,bool usarPreferenciaBancoDados = false)
        {
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoTransferenciaTesourariaRegistradora", usarPreferenciaBancoDados);
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoTransferenciaContaBancariaTesouraria(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoTransferenciaContaBancariaTesouraria(em, empresa);

        }

        public static FinanceiroCentroCustoVO GetCentroCustoTransferenciaContaBancariaTesouraria(IEntityManager em, EmpresaVO empresa)
        {
            // The key is always read with the default source, because no flag parameter exists on
            // this overload.
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoTransferenciaContaBancariaTesouraria");
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);            
        }

        /// <summary>
        /// Obtem o Centro de custo que será gerado o lançamento quando um transferência é feita entre Contas Bancárias
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoTransferenciaContaBancariaContaBancaria(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoTransferenciaContaBancariaContaBancaria(em, empresa);

        }

        /// <summary>
        /// Obtem o Centro de custo que será gerado o lançamento quando um transferência é feita entre Contas Bancárias
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoTransferenciaContaBancariaContaBancaria(IEntityManager em, EmpresaVO empresa)
        {
            // The key is always read with the default source, because no flag parameter exists on
            // this overload.
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoTransferenciaContaBancariaContaBancaria");
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);            
        }

        /// <summary>
        /// Obtem o Centro de custo que será gerado o lançamento quando for ocorrer o pagamento de algum documento
        /// de conta a pagar
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoPagamentoDocumento(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoPagamentoDocumento(em, empresa);

        }

        /// <summary>
        /// Obtem o Centro de custo que será gerado o lançamento quando for ocorrer o pagamento de algum documento
        /// de conta a pagar
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoPagamentoDocumento(IEntityManager em, EmpresaVO empresa)
        {
            // The key is always read with the default source, because no flag parameter exists on
            // this overload.
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoPagamentoDocumento");
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);            
        }  

        /// <summary>
        /// Obtem o Centro de Custo que será utilizado na hora de gerar os lançamentos de troco
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoTroco(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoTroco(em, empresa);

        }

        /// <summary>
        /// Obtem o Centro de Custo que será utilizado na hora de gerar os lançamentos de troco
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoTroco(IEntityManager em, EmpresaVO empresa)
        {
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoTroco");
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);
        }
        
             
        /// <summary>
        /// Obtem o Centro de Custo que será utilizado na hora de gerar os lançamentos de juros
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoJuros(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoJuros(em, empresa);

        }

        /// <summary>
        /// Obtem o Centro de Custo que será utilizado na hora de gerar os lançamentos de juros
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCentroCustoVO GetCentroCustoJuros(IEntityManager em, EmpresaVO empresa)
        {
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoJuros");
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);
        }

        #endregion Centro de Custo

        #region Financeiro

        /// <summary>
        /// Obtém o Juros Composto
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static bool IsJurosComposto(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return IsJurosComposto(em, empresa);
        }

        /// <summary>
        /// Obtém o Juros Composto
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static bool IsJurosComposto(IEntityManager em, EmpresaVO empresa)
        {
            string isJurosComposto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "IsJurosComposto");
            // The stored text is converted by ConvertibleUtils, so the meaning of an empty or
            // unexpected value depends on that conversion.
            return ConvertibleUtils.ToBoolean(isJurosComposto);
        }

        /// <summary>
        /// Obtém se irá ser impresso o recibo na baixa de pagamentos
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static bool IsImprimirReciboNaBaixa(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return IsImprimirReciboNaBaixa(em, empresa);
        }

        /// <summary>
        /// Obtém se irá ser impresso o recibo na baixa de pagamentos
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static bool IsImprimirReciboNaBaixa(IEntityManager em, EmpresaVO empresa)
        {
            string isImprimirPrintReciboNaBaixa = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "ImprimirReciboNaBaixa");
            return ConvertibleUtils.ToBoolean(isImprimirPrintReciboNaBaixa);
        }

        /// <summary>
        /// Obtém a taxa de juros diária
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static decimal GetTaxaJurosDiaria(EmpresaVO empresa)
        {
            // The wrapper cannot pass usarPreferenciaBancoDados, so it always reads with the
            // default of false.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetTaxaJurosDiaria(em, empresa);
        }

        /// <summary>
        /// Obtém a taxa de juros diária
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static decimal GetTaxaJurosDiaria(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
        {
            string TaxaJurosDiaria = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "TaxaJurosDiaria", usarPreferenciaBancoDados);
            // The rate is parsed with the invariant culture, so the stored text must use a dot as
            // the decimal separator whatever the thread culture is. For example, "0.033" reads as
            // 0.033, and "0,033" is not read as that number.
            return ConvertibleUtils.ToDecimal(TaxaJurosDiaria, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Obtém o valor de multa
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static decimal GetTaxaMulta(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
        {
            string taxaMulta = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "TaxaMulta", usarPreferenciaBancoDados);
            // The rate is parsed with the invariant culture, so a stored "2.5" means 2.5
            // regardless of the regional settings.
            return ConvertibleUtils.ToDecimal(taxaMulta, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Obtém o valor de multa
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static decimal GetTaxaMulta(EmpresaVO empresa)
        {
            // This calls the two-argument GetTaxaMulta(em, empresa), so the read never passes the
            // database-preference flag.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetTaxaMulta(em, empresa);
        }

        /// <summary>
        /// Obtém o valor de multa
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static decimal GetTaxaMulta(IEntityManager em, EmpresaVO empresa)
        {
            string taxaMulta = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "TaxaMulta");
            // The rate is read with the invariant culture, the same as in the flagged overload
            // above.
            return ConvertibleUtils.ToDecimal(taxaMulta, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Obtém o cedente padrão do repositório cedente padrão
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCedenteVO GetCedentePadrao(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCedentePadrao(em, empresa);
        }

        /// <summary>
        /// Obtém o cedente padrão do repositório cedente padrão
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCedenteVO GetCedentePadrao(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
        {
            string cdCedente = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CedentePadrao", usarPreferenciaBancoDados);
            FinanceiroCedenteVO cedente = new FinanceiroCedenteVO();
            return (FinanceiroCedenteVO)EntityUtils.GetEntityByKeys(em, cedente, cdCedente);
        }

        /// <summary>
        /// Obtém o cedente padrão do repositório cedente padrão
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static FinanceiroCedenteVO GetCedentePadraoDoRepository(EmpresaVO empresa)
        {
            // This reader does not use an entity manager and does not query the cedente. It only
            // wraps the stored code in an entity object, so the object carries its key but none of
            // its other fields.
            string cdCedente = PreferenciaEmpresaBusiness.GetParametroConfig(empresa, "CedentePadrao");
            FinanceiroCedenteVO cedente = null;
            // An empty code means no default assignor is configured. In that case the method
            // returns null rather than an object with an empty key.
            if (!StringUtils.IsEmpty(cdCedente))
            {
                cedente = new FinanceiroCedenteVO();
                // The key is set by hand and the object is then marked as loaded. Later code will
                // treat it as already read and will not fetch it by this call.
                ManagedEntityUtils.SetPrimaryKey(cedente, cdCedente);
                cedente.MakeLoaded();
            }
            return cedente;
        }

        /// <summary>
        /// Obtém se no cancelamento  do recebimento cobrança será usado a data do sistema ou do próprio recebimento
        /// </summary>
        public static bool IsDataCancelamentoRecebimento(EmpresaVO empresa)
        {
            using(IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return IsDataCancelamentoRecebimento(em, empresa);
        }

        /// <summary>
        /// Obtém se no cancelamento  do recebimento cobrança será usado a data do sistema ou do próprio recebimento
        /// </summary>
        public static bool IsDataCancelamentoRecebimento(IEntityManager em, EmpresaVO empresa)
        {
            string preferencia = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "DataCancelamentoRecebimento");
            return ConvertibleUtils.ToBoolean(preferencia);
        }

        /// <summary>
        /// Obtém se no pagamento de conta a pagar um empresa tem a opção de gerar um lançamento de recebimento para cada emprestador
        /// </summary>
        public static bool IsPagarContasLancamentoSeparados(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return IsPagarContasLancamentoSeparados(em, empresa);
        }

        /// <summary>
        /// Obtém se no pagamento de conta a pagar um empresa tem a opção de gerar um lançamento de recebimento para cada emprestador
        /// </summary>
        public static bool IsPagarContasLancamentoSeparados(IEntityManager em, EmpresaVO empresa)
        {
            string preferencia = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "PagarContasLancamentoSeparados");
            return ConvertibleUtils.ToBoolean(preferencia);
        }

        /// <summary>
        /// Obtém se ao dar baixa sera possivel baixar documentos de empresas diferentes
        /// </summary>
        public static bool IsBaixaPessoasDiferentes(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return IsBaixaPessoasDiferentes(em, empresa);
        }

        /// <summary>
        /// Obtém se ao dar baixa sera possivel baixar documentos de empresas diferentes
        /// </summary>
        public static bool IsBaixaPessoasDiferentes(IEntityManager em, EmpresaVO empresa)
        {
            string preferencia = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "BaixaPessoasDiferentes");
            return ConvertibleUtils.ToBoolean(preferencia);
        }

        /// <summary>
        /// Obtém se no baixar documentos em uma conta a pagar e a empresa tem a opção de gerar um lançamento de despesa para cada emprestador
        /// </summary>
        public static bool IsBaixarDocumentosLancamentosSeparados(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return IsBaixarDocumentosLancamentosSeparados(em, empresa);
        }

        /// <summary>
        /// Obtém se no baixar documentos em uma conta a pagar e a empresa tem a opção de gerar um lançamento de despesa para cada emprestador
        /// </summary>
        public static bool IsBaixarDocumentosLancamentosSeparados(IEntityManager em, EmpresaVO empresa)
        {
            string preferencia = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "BaixarDocumentosLancamentosSeparados");
            return ConvertibleUtils.ToBoolean(preferencia);
        }

        /// <summary>
        /// Obtém se no Contas a Receber Avulsa possui a opção de escolher data de emissão. No caso de alugueis geradas manualmente
        /// </summary>
        public static bool IsContasReceberEscolherDataEmissao(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return IsContasReceberEscolherDataEmissao(em, empresa);
        }

        /// <summary>
        /// Obtém se no Contas a Receber Avulsa possui a opção de escolher data de emissão. No caso de alugueis geradas manualmente
        /// </summary>
        public static bool IsContasReceberEscolherDataEmissao(IEntityManager em, EmpresaVO empresa)
        {
            string preferencia = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "ContasReceberEscolherDataEmissao");
            return ConvertibleUtils.ToBoolean(preferencia);
        }

        /// <summary>
        /// Obtém se no refaturamento de contas contém a opção de refaturar mantendo a mesma data de emissão e vencimento do documento refaturado
        /// </summary>
        public static bool IsContasPagarRefaturarMesmaDataEmissaoVencimento(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return IsContasPagarRefaturarMesmaDataEmissaoVencimento(em, empresa);
        }

        /// <summary>
        /// Obtém se no refaturamento de contas contém a opção de refaturar mantendo a mesma data de emissão e vencimento do documento refaturado
        /// </summary>
        public static bool IsContasPagarRefaturarMesmaDataEmissaoVencimento(IEntityManager em, EmpresaVO empresa)
        {
            string preferencia = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "ContasPagarRefaturarMesmaDataEmissaoVencimento");
            return ConvertibleUtils.ToBoolean(preferencia);
        }

        /// <summary>
        /// Obtém se no refaturamento de contas contém a opção de refaturar mantendo a mesma data de emissão e vencimento do documento refaturado
        /// </summary>
        public static bool IsContasReceberRefaturarMesmaDataEmissaoVencimento(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return IsContasReceberRefaturarMesmaDataEmissaoVencimento(em, empresa);
        }

        /// <summary>
        /// Obtém se no refaturamento de contas contém a opção de refaturar mantendo a mesma data de emissão e vencimento do documento refaturado
        /// </summary>
        public static bool IsContasReceberRefaturarMesmaDataEmissaoVencimento(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
        {
            string preferencia = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "ContasReceberRefaturarMesmaDataEmissaoVencimento", usarPreferenciaBancoDados);
            return ConvertibleUtils.ToBoolean(preferencia);
        }

        /// <summary>
        /// Obtém o número de dias que será contado após o documento se tornar inadimplente e acrescimos irão ser aplicados
        /// </summary>
        public static int GetCarenciaJurosMulta(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCarenciaJurosMulta(em, empresa);
        }

        /// <summary>
        /// Obtém o número de dias que será contado após o documento se tornar inadimplente e acrescimos irão ser aplicados
        /// </summary>
        public static int GetCarenciaJurosMulta(IEntityManager em, EmpresaVO empresa)
        {
            string preferencia = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CarenciaJurosMulta");
            // The grace period in days is stored as text and converted to an integer. An empty or
            // non-numeric value is handled by ConvertibleUtils.ToInteger.
            return ConvertibleUtils.ToInteger(preferencia);
        }

        #endregion Financeiro

        #region Centro de Custo Recebimento

        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoDinheiro(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoRecebimentoDinheiro(em, empresa);
        }

        /// <summary>
        /// Obtem o Centro de custo que será aperecido na tela de recebimento de equipamento como sugestão quando
        /// receber dinheiro.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoDinheiro(IEntityManager em, EmpresaVO empresa)
        {
            // The value is looked up under the key "CentroCustoRecebimentoDocumento", and that key
            // string is what ties this method to the stored setting.
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoRecebimentoDocumento");
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoCredito(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoRecebimentoCredito(em, empresa);
        }
        /// <summary>
        /// Obtem o Centro de custo que será aperecido na tela de recebimento de equipamento como sugestão quando
        /// receber crédito.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoCredito(IEntityManager em, EmpresaVO empresa)
        {
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoRecebimentoCredito");
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);
        }

        /// <summary>
        /// Obtem o Centro de custo que será aperecido na tela de recebimento de equipamento como sugestão quando
        /// receber Cheque.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoCheque(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoRecebimentoCheque(em, empresa);
        }

        /// <summary>
        /// Obtem o Centro de custo que será aperecido na tela de recebimento de equipamento como sugestão quando
        /// receber Cheque.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoCheque(IEntityManager em, EmpresaVO empresa)
        {
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoRecebimentoCheque");
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoDuplicata(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoRecebimentoDuplicata(em, empresa);
        }
        /// <summary>
        /// Obtem o Centro de custo que será aperecido na tela de recebimento de equipamento como sugestão quando
        /// receber duplicata.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoDuplicata(IEntityManager em, EmpresaVO empresa)
        {
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoRecebimentoDuplicata");
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);
        }

        /// <summary>
        /// tem o Centro de custo que será aperecido na tela de recebimento de equipamento como sugestão quando
        /// receber cartão de crédito.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoCartao(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoRecebimentoCartao(em, empresa);
        }

        /// <summary>
        /// Obtem o Centro de custo que será aperecido na tela de recebimento de equipamento como sugestão quando
        /// receber cartão de crédito.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoCartao(IEntityManager em, EmpresaVO empresa)
        {
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoRecebimentoCartao");
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);
        }

        /// <summary>
        /// tem o Centro de custo que será aperecido na tela de recebimento de equipamento como sugestão quando
        /// receber vale.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoVale(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoRecebimentoVale(em, empresa);
        }

        /// <summary>
        /// Obtem o Centro de custo que será aperecido na tela de recebimento de equipamento como sugestão quando
        /// receber vale.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoVale(IEntityManager em, EmpresaVO empresa)
        {
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoRecebimentoVale");
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);
        }


        /// <summary>
        /// tem o Centro de custo que será aperecido na tela de recebimento de equipamento como sugestão quando
        /// receber boleto.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoBoleto(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoRecebimentoBoleto(em, empresa);
        }

        /// <summary>
        /// Obtem o Centro de custo que será aperecido na tela de recebimento de equipamento como sugestão quando
        /// receber boleto.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoBoleto(IEntityManager em, EmpresaVO empresa)
        {
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoRecebimentoBoleto");
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);
        }

        /// <summary>
        /// Obtem o Centro de custo que será gerado o lançamento quando receber um PIX
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoPix(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoRecebimentoPix(em, empresa);
        }

        /// <summary>
        /// Obtem o Centro de custo que será gerado o lançamento quando receber um PIX
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoRecebimentoPix(IEntityManager em, EmpresaVO empresa)
        {
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoRecebimentoPix");
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);
        }
        #endregion Centro de Custo Recebimento

        #region Forma de Pagamento

        public static FinanceiroFormaPagamentoVO GetFormaPagamentoCartao(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetFormaPagamentoCartao(em, empresa);
        }

        public static FinanceiroFormaPagamentoVO GetFormaPagamentoCartao(IEntityManager em, EmpresaVO empresa)
        {
            // The stored text is the key of the payment method, and a new instance gives
            // GetEntityByKeys the type to load.
            string cdformaPagamento = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "FormaPagamentoCartao");
            FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
            return (FinanceiroFormaPagamentoVO)EntityUtils.GetEntityByKeys(em, formaPagamento, cdformaPagamento);
        }

        public static FinanceiroFormaPagamentoVO GetFormaPagamentoDuplicata(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetFormaPagamentoDuplicata(em, empresa);
        }

        public static FinanceiroFormaPagamentoVO GetFormaPagamentoDuplicata(IEntityManager em, EmpresaVO empresa)
        {
            string cdformaPagamento = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "FormaPagamentoDuplicata");
            FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
            return (FinanceiroFormaPagamentoVO)EntityUtils.GetEntityByKeys(em, formaPagamento, cdformaPagamento);
        }

        public static FinanceiroFormaPagamentoVO GetFormaPagamentoCheque(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetFormaPagamentoCheque(em, empresa);
        }

        public static FinanceiroFormaPagamentoVO GetFormaPagamentoCheque(IEntityManager em, EmpresaVO empresa)
        {
            string cdformaPagamento = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "FormaPagamentoCheque");
            FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
            return (FinanceiroFormaPagamentoVO)EntityUtils.GetEntityByKeys(em, formaPagamento, cdformaPagamento);
        }

        public static FinanceiroFormaPagamentoVO GetFormaPagamentoBoleto(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetFormaPagamentoBoleto(em, empresa);
        }

        public static FinanceiroFormaPagamentoVO GetFormaPagamentoBoleto(IEntityManager em, EmpresaVO empresa)
        {
            string cdformaPagamento = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "FormaPagamentoBoleto");
            FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
            return (FinanceiroFormaPagamentoVO)EntityUtils.GetEntityByKeys(em, formaPagamento, cdformaPagamento);
        }

        #endregion Forma de Pagamento

        #region Financeiro - Recebimento

        /// <summary>
        /// Obtém se irá ser exibidas as opções de imprimir ou não no recibo as contas em aberto
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static bool IsContasReceberReciboImprimirAbertas(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return IsContasReceberReciboImprimirAbertas(em, empresa);
        }

        /// <summary>
        /// Obtém se irá ser exibidas as opções de imprimir ou não no recibo as contas em aberto
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public static bool IsContasReceberReciboImprimirAbertas(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
        {
            string preferencia = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "ContasReceberReciboImprimirAbertas", usarPreferenciaBancoDados);
            return ConvertibleUtils.ToBoolean(preferencia);
        }

        /// <summary>
        /// Obtém se no recebimento um empresa tem a opção de considerar o dia de vencimento do cliente na hora de aplicar os acrescimos
        /// </summary>
        public static bool IsConsiderarDiaVencimentoCliente(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return IsConsiderarDiaVencimentoCliente(em, empresa);
        }

        /// <summary>
        /// Obtém se no recebimento um empresa tem a opção de considerar o dia de vencimento do cliente na hora de aplicar os acrescimos
        /// </summary>
        public static bool IsConsiderarDiaVencimentoCliente(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
        {
            string preferencia = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "ConsiderarDiaVencimentoCliente", usarPreferenciaBancoDados);
            return ConvertibleUtils.ToBoolean(preferencia);
        }

        #endregion Financeiro - Recebimento

        #region Centro de Custo CancelamentoGeral


        public static FinanceiroCentroCustoVO GetCentroCustoCancelamentoGeral(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
        {
            // This is the only cancellation cost-centre reader that accepts the
            // database-preference flag. The wrapper below always uses false.
            string cdCentroCusto = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "CentroCustoCancelamentoGeral", usarPreferenciaBancoDados);
            FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
            return (FinanceiroCentroCustoVO)EntityUtils.GetEntityByKeys(em, centroCusto, cdCentroCusto);
        }

        public static FinanceiroCentroCustoVO GetCentroCustoCancelamentoGeral(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCentroCustoCancelamentoGeral(em, empresa);

        }

        #endregion Centro de Custo CancelamentoGeral

        #region RALBETO

        /// <summary>
        /// Obtém se ao abrir uma registradora se será enviado RALBETO para o cliente
        /// </summary>
        public static bool IsEnviarRalbetoAberturaRegistradora(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
        {
            // Only an overload that takes a caller's entity manager exists for this flag, so
            // callers must supply a session.
            string preferenciaEmpresa = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "EnviarRalbetoAberturaRegistradora", usarPreferenciaBancoDados);
            return ConvertibleUtils.ToBoolean(preferenciaEmpresa);
        }

        /// <summary>
        /// Obtém se ao fechar uma registradora se será enviado RALBETO para o cliente
        /// </summary>
        public static bool IsEnviarRalbetoEncerramentoRegistradora(EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
        {
            // This is the only wrapper in the class that forwards usarPreferenciaBancoDados to the
            // overload it calls. The other wrappers leave it at its default.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return IsEnviarRalbetoEncerramentoRegistradora(em, empresa, usarPreferenciaBancoDados);
        }

        /// <summary>
        /// Obtém se ao fechar uma registradora se será enviado RALBETO para o cliente
        /// </summary>
        public static bool IsEnviarRalbetoEncerramentoRegistradora(IEntityManager em, EmpresaVO empresa, bool usarPreferenciaBancoDados = false)
        {
            string preferenciaEmpresa = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, "EnviarRalbetoEncerramentoRegistradora", usarPreferenciaBancoDados);
            return ConvertibleUtils.ToBoolean(preferenciaEmpresa);
        }
        #endregion RALBETO
    }
}
