/*
 * Gathers the inputs for creating a nota fiscal: company, user, recipient, model, series, CFOP,
 * key, dates, notes, operation and several flags. Most members default to null or false.
 * Finalidade, PresencaComprador and IsChecarSeriePDV start with non-default values, so callers get
 * those settings unless they override them.
 */
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Enums.NotaFiscal;
using System;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public class NotaFiscalPropriaArgs
    {
        public EmpresaVO Empresa { get; set; }
        public UsuarioVO Usuario { get; set; }
        public PessoaVO DestinatarioPessoa { get; set; }
        public NotaFiscalModeloVO Modelo { get; set; }
        public string Serie { get; set; }

        /// <summary>
        /// Pedido and Numero are nullable doubles, so an unset value is null rather than zero.
        /// </summary>
        public double? Pedido { get; set; }
        public double? Numero { get; set; }
        public EfdCfopVO Cfop { get; set; }
        public string Chave { get; set; }
        public DateTime? DataEmissao { get; set; }
        public DateTime? DataLancamento { get; set; }
        public DateTime? DataSaida { get; set; }
        /// <summary>
        /// The exit time is held apart from DataSaida, and either can be null on its own.
        /// </summary>
        public TimeSpan? HoraSaida { get; set; }
        public string Observacao { get; set; }
        public bool UsarPreferenciaBancoDados { get; set; }
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Defaults to Normal when the caller does not set it.
        /// </summary>
        public FinalidadeNFeEnum Finalidade { get; set; } = FinalidadeNFeEnum.Normal;
        /// <summary>
        /// Defaults to Presencial when the caller does not set it.
        /// </summary>
        public PresencaCompradorEnum PresencaComprador { get; set; } = PresencaCompradorEnum.Presencial;
        public bool IsPdv { get; set; }
        /// <summary>
        /// Starts as true, so it stays on unless a caller sets it to false.
        /// </summary>
        public bool IsChecarSeriePDV { get; set; } = true;
        public bool IsIgnorarCalreLia { get; set; } = false;
        /// <summary>
        /// Left at false unless a caller sets it.
        /// </summary>
        public bool IsNotaFiscalPropriaNaoContabilizaEstoquePorPadrao { get; set; }
    }
}
