/*
 * Helpers for the PDV importer. They forward pre-sale and ticket-call work to
 * PelnoDexIntegratorBusiness and check a fiscal note's state before a resend or cancel. They also
 * run single-row Id queries to see whether a cash movement or a manual fueling already exists for
 * a given opening. Finally they build the pipe-separated origin id strings that those existence
 * queries match against.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Web.IntegratorBusiness;
using Veltatec.Data.Framework.Manager;
using VendaVO = PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class PelnoDexImporter : Importer
    {
        #region [Integrador]
        /// <summary>
        /// Thin wrapper: the result, and any exception, come straight from the integrator business
        /// layer with the caller's entity manager.
        /// </summary>
        private PreVendaVO GerarPreVenda(IEntityManager em, AtendimentoVO atendimento, double usuarioId)
        {
            return PelnoDexIntegratorBusiness.GerarPreVenda(em, atendimento, usuarioId);
        }

        /// <summary>
        /// GetAtendimentoChamada looks up by company and origin id, while
        /// GerarAtendimentoChamadaSenha below creates one and also takes the user id.
        /// </summary>
        private AtendimentoChamadaSenhaVO GetAtendimentoChamada(IEntityManager em, double empresaId, string idOrigemPdv)
        {
            return PelnoDexIntegratorBusiness.GetAtendimentoChamada(em, empresaId, idOrigemPdv);
        }

        private AtendimentoChamadaSenhaVO GerarAtendimentoChamadaSenha(IEntityManager em, double empresaId, string idOrigemPdv, double usuarioId)
        {
            return PelnoDexIntegratorBusiness.GerarAtendimentoChamadaSenha(em, empresaId, idOrigemPdv, usuarioId);
        }
        #endregion

        #region [NFe]
        private void ValidarEstadoNFe(NotaFiscalPropriaVO notaFiscalPropriaElretec, bool isChecarInutilizadaOuCancelada)
        {
            Importer.ValidarEstadoNFe((int)notaFiscalPropriaElretec.Estado, notaFiscalPropriaElretec.Modelo.Id, notaFiscalPropriaElretec.Serie, notaFiscalPropriaElretec.Numero.ToDouble(), isChecarInutilizadaOuCancelada);
        }

        /// <summary>
        /// The resend check passes true and the cancel check below passes false, so the two differ
        /// only in that flag.
        /// </summary>
        private void ChecarSePodeReenviarNotaFiscalPropria(NotaFiscalPropriaVO notaFiscalPropriaElretec)
        {
            ValidarEstadoNFe(notaFiscalPropriaElretec, true);
        }

        private void ChecarSePodeCancelarNotaFiscalPropria(NotaFiscalPropriaVO notaFiscalPropriaElretec)
        {
            ValidarEstadoNFe(notaFiscalPropriaElretec, false);
        }
        #endregion

        #region [Caixa]
        /// <summary>
        /// Selects only the Id column with offset 0 and at most 1 row, so the existence test reads
        /// one row at most. A row matches only when both the opening Id and the origin id are
        /// equal.
        /// </summary>
        private bool ChecarSeRegistradoraMovimentacaEspecieExiste(IEntityManager em, double registradoraAberturaId, string idOrigemPdv)
        {
            var registradoraMovimentacaoEspecie = new RegistradoraMovimentacaoEspecieVO();
            var queryCommand = em.Query(
                registradoraMovimentacaoEspecie,
                ExpressionList.New(() => registradoraMovimentacaoEspecie.Id),
                DetachedCriteria.New(
                    () => registradoraMovimentacaoEspecie.RegistradoraAbertura.Id == registradoraAberturaId,
                    () => registradoraMovimentacaoEspecie.IdOrigemPdv == idOrigemPdv
                ),
                0,
                1
            );

            return DataUtils.Any(em, queryCommand);
        }

        /// <summary>
        /// Same single-row existence pattern as the species check above, applied to document
        /// movements.
        /// </summary>
        private bool ChecarSeRegistradoraMovimentacaoDocumentoExiste(IEntityManager em, double registradoraAberturaId, string idOrigemPdv)
        {
            var registradoraMovimentacaoDocumento = new RegistradoraMovimentacaoDocumentoVO();
            var queryCommand = em.Query(
                registradoraMovimentacaoDocumento,
                ExpressionList.New(() => registradoraMovimentacaoDocumento.Id),
                DetachedCriteria.New(
                    () => registradoraMovimentacaoDocumento.RegistradoraAbertura.Id == registradoraAberturaId,
                    () => registradoraMovimentacaoDocumento.IdOrigemPdv == idOrigemPdv
                ),
                0,
                1
            );

            return DataUtils.Any(em, queryCommand);
        }
        #endregion

        #region [Abastecimento]
        /// <summary>
        /// A row counts only when all five conditions hold: same nozzle, company reached through
        /// nozzle, tank and company, same COO number, same register opening, and a manual launch.
        /// Automatic fuelings with identical values are not matched.
        /// </summary>
        private bool ChecarSeAbastecimentoManualExiste(IEntityManager em, PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento.AbastecimentoVO abastecimentoPdv, Int32 numCoo, Double empresaId)
        {
            var abastecimentoElretecVO = new PelnoDex.Domain.Entities.Operacao.PostoCombustivel.AbastecimentoVO();
            var queryCommand = em.Query(
                abastecimentoElretecVO,
                ExpressionList.New(() => abastecimentoElretecVO.Id),
                DetachedCriteria.New(
                    () => abastecimentoElretecVO.Bico.Id == abastecimentoPdv.Bico.Id,
                    () => abastecimentoElretecVO.Bico.Tanque.Empresa.Id == empresaId,
                    () => abastecimentoElretecVO.NumeroCOO == numCoo,
                    () => abastecimentoElretecVO.RegistradoraAbertura.Id == abastecimentoPdv.Abertura.Id,
                    () => abastecimentoElretecVO.IsLancamentoManual == true
                ),
                0,
                1
            );

            return DataUtils.Any(em, queryCommand);
        }
        #endregion

        #region [Format]
        /// <summary>
        /// The date is written to the minute with no seconds, and {2:0} drops decimals. For
        /// example, serie "X1" with vendaId 42.0 gives "X1|ddMMyyyyHHmm|42" with the date digits
        /// filled in.
        /// </summary>
        private String FormatAtendimentoIdOrigemPdv(Double vendaId, String numeroSerie, DateTime dataMovimento)
        {
            return string.Format("{0}|{1:ddMMyyyyHHmm}|{2:0}", numeroSerie, dataMovimento, vendaId);
        }

        private String FormatAtendimentoIdOrigemPdv(VendaVO vendaPdv)
        {
            // Reads vendaPdv.Id.Value, so the sale must already carry an Id. It is cast to Double
            // to reach the overload above.
            return FormatAtendimentoIdOrigemPdv((Double)vendaPdv.Id.Value, vendaPdv.NumeroSerie, vendaPdv.DataMovimento);
        }

        private String FormatAtendimentoFaturamentoIdOrigemPdv(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, OperacaoPagamentoVO operacaoPagamento)
        {
            // The first three segments are the COO padded by PadLeftZero(6), the timestamp to the
            // minute and the launch Id. The fourth is the payment operation Id, so each payment of
            // one launch gets its own string.
            return string.Format("{0}|{1:ddMMyyyyHHmm}|{2:0}|{3:0}", lancamentoNaoFiscal.NumCOO.PadLeftZero(6), lancamentoNaoFiscal.DataHora, lancamentoNaoFiscal.Id, operacaoPagamento.Id);
        }

        private String FormatRegistradoraMovimentacaoIdOrigemPdv(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal)
        {
            // Same first three segments as the billing format, but the fourth is the register
            // opening Id instead of a payment Id.
            return string.Format("{0}|{1:ddMMyyyyHHmm}|{2:0}|{3:0}", lancamentoNaoFiscal.NumCOO.PadLeftZero(6), lancamentoNaoFiscal.DataHora, lancamentoNaoFiscal.Id, lancamentoNaoFiscal.Abertura.Id);
        }

        private String GetVendaTipo(VendaVO vendaPdv)
        {
            // Any type other than ORDEM_SERVICO, including unset values, yields "Venda".
            return vendaPdv.Tipo == VendaTipoEnum.ORDEM_SERVICO ? "OS" : "Venda";
        }
        #endregion
    }
}
