/*
 * Decides whether a module may be used under a license contract. IsModuloLiberado first bypasses
 * all checks when IsCalsalio is true for the CPF/CNPJ. Otherwise it decrypts and deserializes the
 * stored contract text, validates the contract against the CPF/CNPJ, and then requires the module
 * name among the contract's module values. Failures come back as a false flag with a message
 * instead of an exception.
 */
using PelnoDex.Core.Utils;
using PelnoDex.Core.Schema;
using System.Linq;
using Veltatec.Base.Utils;
using System;

namespace PelnoDex.PDV.Shared.Helpers
{
    public static class ContratoHelper
    {

        public static bool IsCalsalio(string cpfCnpj)
        {
            return ContratoUtils.IsCalsalio(cpfCnpj);
        }


        public static (bool, string) ValidarContrato(string cpfCnpj, Contrato? contrato)
        {
            // A null here covers empty contract text and text that deserialized to null, so both
            // end up as this error.
            if (contrato == null)
            {
                return (false, "Contrato não informado. Contate o suporte técnico.");
            }

            return ContratoUtils.ValidarContrato(cpfCnpj, contrato);
        }

        public static (bool, string?) IsModuloLiberado(string cpfCnpj, string? contrato, string modulo)
        {
            // Checked before any decryption, so in this case the contract text is never read, even
            // when empty.
            if (ContratoHelper.IsCalsalio(cpfCnpj))
            {
                return (true, null);
            }

            var c = ContratoHelper.Deserialize(contrato);

            var (isValid, errorValidacaoContrato) = ContratoHelper.ValidarContrato(cpfCnpj, c);
            
            if (isValid == false)
            { 
                return (false, errorValidacaoContrato);
            }


            // ValidarModulo reports a missing module by throwing, so the catch turns its message
            // into the returned error.
            try
            {
                ContratoHelper.ValidarModulo(c, modulo);
            }
            catch (Exception e)
            {
                return (false, e.Message);
            }

            return (true, null);
        }

        public static void ValidarModulo(Contrato contrato, string modulo)
        {
            // An empty module name passes silently, which makes IsModuloLiberado return success
            // for it.
            if (contrato == null || string.IsNullOrEmpty(modulo))
            {
                return;
            }

            // The match is exact on Value. Duplicate entries do no harm, because only whether one
            // exists matters.
            var modulos = contrato.Modulos.Where(c => c.Value == modulo);

            if (modulos.Any() == false)
            {
                throw new InvalidOperationException($"Módulo '{modulo}' não liberado para uso. Contate o suporte técnico.");
            }
        }

        public static Contrato? Deserialize(string? contrato)
        {
            if (string.IsNullOrEmpty(contrato))
            {
                return null;
            }

            var c = Contrato.Deserialize(EncryptUtils.Decrypt(contrato));
            if (c == null)
            { 
                return null; 
            }

            // Keeps digits only, so "12.345.678/0001-90" becomes "12345678000190" before
            // validation compares it.
            if (string.IsNullOrEmpty(c.Empresa?.Cnpj) == false)
            {
                c.Empresa.Cnpj = StringUtils.OnlyNumericChars(c.Empresa.Cnpj);
            } 

            if (string.IsNullOrEmpty(c.HdSerialNumber) == false)
            {
                c.HdSerialNumber = StringUtils.OnlyNumericChars(c.HdSerialNumber);
            }

            return c;
        }
    }
}
