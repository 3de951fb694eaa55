/*
 * Bundles the inputs of a service invoice operation into settable properties with no validation
 * and no defaults of its own, so each reference property stays null until a caller assigns it.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public class NotaFiscalServicoPropriaArgs
    {
        public UsuarioVO Usuario { get; set; }

        public PessoaVO Pessoa { get; set; }
        
        public NotaFiscalModeloVO Modelo { get; set; }

        public EmpresaVO Empresa { get; set; }

        public EfdCfopVO Cfop { get; set; }

        public string Serie { get; set; }

        public double Numero { get; set; }

        public double UnidadeConsumidora { get; set; }

        /// <summary>
        /// Both dates are nullable, so leaving them unset gives null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? DataEmissao { get; set; }

        public DateTime? DataLancamento { get; set; }

        public string Observacoes { get; set; }
    }
}
