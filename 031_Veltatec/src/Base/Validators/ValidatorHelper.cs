/*
 * Extension entry points that build a validator and return its verdict. The CPF and CNPJ helpers
 * first reduce the input with OnlyNumericChars. ValidarCnpjCpf picks the validator by length: 11
 * digits means CPF and 14 means CNPJ. ValidarCpf and ValidarCnpj turn any exception into false,
 * while the other helpers let exceptions propagate.
 */
using Veltatec.Base.Utils;

namespace Veltatec.Base.Validators {
    public static class ValidatorHelper {
        public static bool IsCnpjCpfLength(string cnpjCpf) {
            // A null input counts as length 0 and so fails.
            var length = cnpjCpf?.Length ?? 0;

            return length == 11 || length == 14;
        }

        public static bool ValidarCnpjCpf(this string cnpjCpf)
        {
            cnpjCpf = cnpjCpf?.OnlyNumericChars()?.Trim();

            if (string.IsNullOrEmpty(cnpjCpf)) {
                return false;
            }

            switch (cnpjCpf.Length)
            {
                case 11:
                    // The constructor has already run Validate, so Valid holds the result; an
                    // empty Valid from an early exit reads as false.
                    return new CpfValidator(cnpjCpf).Valid;
                case 14:
                    return new CnpjValidator(cnpjCpf).Valid;
                default:
                    return false;
            }
        }

        public static bool ValidarCpf(this string cpf)
        {
            try
            {
                cpf = cpf?.OnlyNumericChars()?.Trim();

                if (string.IsNullOrEmpty(cpf)) {
                    return false;
                }

                var cpfValidator = new CpfValidator(cpf);
                // Validate runs a second time here, after the constructor; the result is the same.
                return cpfValidator.Validate();
            }
            catch
            {
                // Any exception, such as a FormatException from digit parsing, is reported as
                // invalid.
                return false;
            }
        }

        public static bool ValidarCnpj(this string cnpj)
        {
            try
            {
                cnpj = cnpj?.OnlyNumericChars()?.Trim();

                if (string.IsNullOrEmpty(cnpj))
                {
                    return false;
                }

                var cnpjValidator = new CnpjValidator(cnpj);
                return cnpjValidator.Validate();
            }
            catch
            {
                return false;
            }
        }

        public static bool ValidarEmail(this string email)
        {
            return new EmailValidator(email).Valid;
        }

        public static bool ValidarEan(string ean)
        {
            // Not an extension method, unlike its neighbors; call it as
            // ValidatorHelper.ValidarEan(ean).
            return new EanValidator(ean).Valid;
        }

        public static bool ValidarPhone(this string phone)
        {
            return new PhoneValidator(phone).Valid;
        }

        public static bool ValidarChaveAleatoriaPix(this string chaveAleatoriaPix)
        {
            return new ChaveAleatoriaPixValidator(chaveAleatoriaPix).Valid;
        }
    }
}
