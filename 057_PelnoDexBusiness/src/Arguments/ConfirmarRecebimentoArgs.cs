/*
 * Adds the DocumentoRecebimentoVO, a nullable receipt date, a renegotiation flag defaulting to
 * false and a RegistradoraAberturaVO to the inherited settlement amounts.
 */
using System;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;

namespace PelnoDex.Business.Arguments
{
    public class ConfirmarRecebimentoArgs : ConfirmarBaixaArgs
    {
        public DocumentoRecebimentoVO Recebimento { get; set; }
        public DateTime? DataRecebimento { get; set; }
        public bool IsRenegociacao { get; set; }
        public RegistradoraAberturaVO RegistradoraAbertura { get; set; }
    }
}
