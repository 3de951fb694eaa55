/*
 * Bundles user, person, model, company, subscriber type, Cfop and note fields into one mutable
 * object with no validation, so any property may stay null or zero.
 */
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Telecomunicacao;
using System;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public class NotaFiscalTelecomunicacaoArgs
    {
        public UsuarioVO Usuario { get; set; }

        public PessoaVO Pessoa { get; set; }

        public NotaFiscalModeloVO Modelo { get; set; }

        public EmpresaVO Empresa { get; set; }

        public TipoAssinanteTelecomunicacaoVO TipoAssinanteTelecomunicacao { get; set; }

        public EfdCfopVO Cfop { get; set; }

        public string Serie { get; set; }

        /// <summary>
        /// Stored as a double, so a number such as 1234 is held as 1234.0 and is 0 when never set.
        /// </summary>
        public double Numero { get; set; }

        public double UnidadeConsumidora { get; set; }

        /// <summary>
        /// Nullable, so an unset date stays null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? DataEmissao { get; set; }

        public DateTime? DataLancamento { get; set; }

        public string Observacoes { get; set; }

        public string NumeroCliente { get; set; }
    }
}
