/*
 * Groups the inputs for one gas invoice into a single mutable object with public get/set
 * properties and no logic, so callers can fill it field by field and pass it as one argument.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Gas;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// There is no constructor or validation, so reference properties start as null and numeric
    /// ones as zero until assigned.
    /// </summary>
    public class NotaFiscalGasArgs
    {
        public UsuarioVO Usuario { get; set; }
        public PessoaVO Pessoa { get; set; }
        public NotaFiscalModeloVO Modelo { get; set; }
        public EmpresaVO Empresa { get; set; }
        public EfdCfopVO Cfop { get; set; }
        public string Serie { get; set; }
        public double Numero { get; set; }
        public CodigoConsumoGasVO CodigoConsumoGas { get; set; }
        public double UnidadeConsumidora { get; set; }
        /// <summary>
        /// Nullable, so either date can be left unset; nothing here supplies a default.
        /// </summary>
        public DateTime? DataEmissao { get; set; }
        public DateTime? DataLancamento { get; set; }
        public string Observacoes { get; set; }
        public string NumeroCliente { get; set; }
    }
}
