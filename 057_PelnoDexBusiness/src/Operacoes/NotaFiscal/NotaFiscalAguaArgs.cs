using System;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Agua;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// Plain input holder for issuing a water-supply invoice. Every property is settable and
    /// nothing is checked here, so any field may still be null, empty or zero when it reaches the
    /// code that uses it. The two dates are nullable, so null means no date was supplied rather
    /// than a default date.
    /// </summary>
    public class NotaFiscalAguaArgs
    {
        /// <summary>
        /// Usuário que está sendo usando para lançar essa nota
        /// </summary>
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// Destinatário da nota fiscal
        /// </summary>
        public PessoaVO Pessoa { get; set; }

        /// <summary>
        /// Modelo da nota fiscal
        /// </summary>
        public NotaFiscalModeloVO Modelo { get; set; }

        /// <summary>
        /// Empresa que está emitindo a nota fiscal
        /// </summary>
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// codigo Fiscal de operacoes e prestacoes
        /// </summary>
        public EfdCfopVO Cfop { get; set; }

        /// <summary>
        /// Codigo de Consumo de Agua
        /// </summary>
        public CodigoConsumoAguaVO CodigoConsumoAgua { get; set; }

        /// <summary>
        /// Serie que será usada na NFC-e.
        /// </summary>
        public string Serie { get; set; }

        /// <summary>
        /// Número da NFC-e.
        /// </summary>
        public double Numero { get; set; }

        /// <summary>
        /// Unidade De Consumo do Cliente
        /// </summary>
        public double UnidadeConsumidora { get; set; }

        /// <summary>
        /// Data de emissão da nota
        /// </summary>
        public DateTime? DataEmissao { get; set; }

        /// <summary>
        /// Data de lancamento
        /// </summary>
        public DateTime? DataLancamento { get; set; }

        /// <summary>
        /// Observações da nota. Guardada no campo INFCPL.
        /// </summary>
        public string Observacoes { get; set; }
        /// <summary>
        /// Customer number kept as text, unlike Numero and UnidadeConsumidora, so leading zeros and
        /// non-digit characters survive as given.
        /// </summary>
        public string NumeroCliente { get; set; }
    }
}
