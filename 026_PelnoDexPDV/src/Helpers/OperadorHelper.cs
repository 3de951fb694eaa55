/*
 * Guard checks on an OperadorVO that throw InvalidOperationException when it is null or its
 * Registradora is null; the empty partial NFeHelper adds nothing.
 */
using System;

namespace PelnoDex.PDV.Helpers
{
    public static partial class NFeHelper
    {
    }

    public static class OperadorHelper
    {
        public static void ChecarSeOperadorEstaNulo(PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento.OperadorVO operador)
        {
            if (operador == null)
            {
                throw new InvalidOperationException("Operador não pode ser nulo.");
            }
        }
        public static void ChecarSeOperadorPossuiRegistradora(PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento.OperadorVO operador)
        {
            // A null operator passes silently here, so a caller that must reject null should call
            // ChecarSeOperadorEstaNulo first.
            if (operador == null)
            {
                return;
            }
            if (operador.Registradora == null)
            {
                // The message names the operator by Id and DefaultText.
                throw new InvalidOperationException(string.Format("Registradora do Operador '{0}' ({1}) está inválida.",
                    operador.Id, operador.DefaultText));
            }
        }
    }
}
