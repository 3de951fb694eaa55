/*
 * Holds the inputs for a transport fiscal-note operation as plain settable properties with no
 * logic of its own. Related records come first, then scalar values.
 */
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Transporte;
using System;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// No property is validated or required here, so unset references stay null, numeric fields
    /// stay zero and the two dates stay null.
    /// </summary>
    public class NotaFiscalTransporteArgs
    {
        #region Registros Pertinentes

        public UsuarioVO Usuario { get; set; }
        public PessoaVO Pessoa { get; set; }
        public PessoaVO Consignatario { get; set; }
        public PessoaVO Redespacho { get; set; }
        public NotaFiscalModeloVO Modelo { get; set; }
        public EmpresaVO Empresa { get; set; }
        public TipoFreteTransporteVO TipoFreteTransporte { get; set; }
        public TipoCteTransporteVO TipoCteTransporte { get; set; }
        public TipoRedespachoTransporteVO TipoRedespacho { get; set; }
        public MunicipioVO MunicipioOrigem { get; set; }
        public MunicipioVO MunicipioDestino { get; set; }
        public EfdCfopVO Cfop { get; set; }
        public ContaContabilVO ContaContabil { get; set; }

        #endregion

        #region Propriedades

        public string Serie { get; set; }
        /// <summary>
        /// Stored as double, so whole numbers are exact only up to 2^53 (9,007,199,254,740,992).
        /// </summary>
        public double Numero { get; set; }
        public double UnidadeConsumidora { get; set; }
        /// <summary>
        /// Nullable, so a missing date is null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? DataEmissao { get; set; }
        public DateTime? DataLancamento { get; set; }
        public string Observacoes { get; set; }
        public string NumeroCliente { get; set; }
        public string PlacaVeiculo { get; set; }
        public string PlacaVeiculoUf { get; set; }
        /// <summary>
        /// These four amounts use decimal, so cent values add exactly, for example 0.10 + 0.20
        /// gives 0.30.
        /// </summary>
        public decimal DespachoValor { get; set; }
        public decimal ColetaValor { get; set; }
        public decimal PedagioValor { get; set; }
        public decimal OutrasDespesasValor { get; set; }
        /// <summary>
        /// Plain string with no length or format check in this class.
        /// </summary>
        public string Chave { get; set; }

        #endregion
    }
}
