/*
 * Decides whether a cash register may be opened. It runs the base check, takes the requested
 * opening from the base result, then loads the register and its opening that has not been closed.
 * The request is allowed when there is no such opening, or when that opening matches the request.
 * Any failure, including a base error, becomes an error result.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Serialization;
using PelnoDex.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;
using System;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class PelnoDexImporter : Importer
    {
        public override WsResult ChecarSePodeEfetuarAberturaRegistradora(int empresaId, byte[] zippedEntitySerializableObject)
        {
            var result = base.ChecarSePodeEfetuarAberturaRegistradora(empresaId, zippedEntitySerializableObject);
            try
            {
                // The base error is rethrown so the catch below reports it in the same way as any
                // other failure here.
                if (!string.IsNullOrEmpty(result.Erro)) {
                    throw new InvalidOperationException(result.Erro);
                }
                // The base result carries the requested opening; it is replaced below by a boolean
                // answer.
                var abertura = (FinanceiroRegistradoraAberturaVO)result.Result;
                using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    var registradora = GetRegistradora(entityManager, empresaId, abertura.Registradora.Id);
                    var aberturaNaoEncerrada = PelnoDexIntegratorBusiness.GetRegistradoraAberturaNaoEncerradaPorRegistradora(entityManager, registradora);
                    // Allowed by default: with no open opening, the register can simply be opened.
                    result.Result = true;

                    if (aberturaNaoEncerrada != null)
                    {
                        if (abertura.Operador?.Id == null)
                        {
                            throw new InvalidOperationException("Abertura com operador inválido.");
                        }

                        var aberturaDate = Veltatec.Base.Utils.FormaterUtils.FormatDate(abertura.DataHoraAbertura);
                        var aberturaTime = Veltatec.Base.Utils.FormaterUtils.FormatTime(abertura.DataHoraAbertura);
                        var operador = PelnoDexIntegratorBusiness.NewUsuarioLoaded(abertura.Operador);

                        // An open opening only permits this request if it is the same opening sent
                        // again. Date and time are compared as formatted strings, so any
                        // difference the formatting drops is ignored. Starting balance, operator,
                        // register and IP must also match.
                        var podeAbrir = Veltatec.Base.Utils.FormaterUtils.FormatDate(aberturaNaoEncerrada.DataAbertura) == aberturaDate &&
                            Veltatec.Base.Utils.FormaterUtils.FormatTime(aberturaNaoEncerrada.HoraAbertura) == aberturaTime &&
                            aberturaNaoEncerrada.SaldoInicial == abertura.SaldoInicial &&
                                aberturaNaoEncerrada.UsuarioAbertura.Id == operador.Id &&
                                aberturaNaoEncerrada.Registradora.Id == abertura.Registradora.Id &&
                                aberturaNaoEncerrada.IpAbertura == abertura.IpAbertura;

                        if (!podeAbrir)
                        {
                            result.Result = false;
                            // The caller gets false plus a message built from the opening that
                            // blocks this one.
                            result.Mensagem = GetExcecaoRegistradoraComAberturaNaoEncerrada(aberturaNaoEncerrada);
                        }
                    }
                }
            } catch (Exception e) {
                return ResultComErro("ChecarSePodeEfetuarAberturaRegistradora", e);
            }
            return result;
        }
    }
}
