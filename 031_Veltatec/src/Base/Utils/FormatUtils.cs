/*
 * Turns raw strings into display forms: date-format tokens are rewritten into single-letter
 * tokens, and Brazilian document and postal numbers get their punctuation. Each document formatter
 * first reduces its input with StringUtils.OnlyNumericChars and then slices fixed positions, so
 * the length of that digit string is the only precondition.
 */
using System;

namespace Veltatec.Base.Utils
{
    public static class FormatUtils
    {
        public static String ToJavaScriptDateFormat(this String serverDateFormat) {
            //http://www.w3schools.com/jsref/jsref_obj_date.asp
            //http://php.net/manual/en/datetime.format.php        

            serverDateFormat = serverDateFormat.Replace("DDDD", "D");

            serverDateFormat = serverDateFormat.Replace("DDD", "D");

            serverDateFormat = serverDateFormat.Replace("DD", "d");

            serverDateFormat = serverDateFormat.Replace("dddd", "D");

            serverDateFormat = serverDateFormat.Replace("ddd", "D");

            serverDateFormat = serverDateFormat.Replace("dd", "d");

            serverDateFormat = serverDateFormat.Replace("MMMM", "M");

            serverDateFormat = serverDateFormat.Replace("MM", "m");

            serverDateFormat = serverDateFormat.Replace("yyyy", "Y");

            serverDateFormat = serverDateFormat.Replace("yy", "y");

            serverDateFormat = serverDateFormat.Replace("HH", "H");

            serverDateFormat = serverDateFormat.Replace("mm", "i");

            serverDateFormat = serverDateFormat.Replace("ss", "s");

            return serverDateFormat;
        }
        public static String FormataCnpj(String cnpj) {
            // Needs at least 14 digits, or Substring throws ArgumentOutOfRangeException; digits
            // past the fourteenth are dropped. 12345678000199 gives 12.345.678/0001-99.
            cnpj = StringUtils.OnlyNumericChars(cnpj);
            String parte1 = cnpj.Substring(0, 2);
            String parte2 = cnpj.Substring(2, 3);
            String parte3 = cnpj.Substring(5, 3);
            String parte4 = cnpj.Substring(8, 4);
            String parte5 = cnpj.Substring(12, 2);

            cnpj = parte1 + "." + parte2 + "." + parte3 + "/" + parte4 + "-" + parte5;

            return cnpj;
        }
        public static String FormataCpf(String cpf) {
            // Needs at least 11 digits: 12345678901 gives 123.456.789-01.
            cpf = StringUtils.OnlyNumericChars(cpf);
            String parte1 = cpf.Substring(0, 3);
            String parte2 = cpf.Substring(3, 3);
            String parte3 = cpf.Substring(6, 3);
            String parte4 = cpf.Substring(9, 2);

            cpf = parte1 + "." + parte2 + "." + parte3 + "-" + parte4;

            return cpf;
        }
        public static String FormataCnpjCpf(String cnpjCpf) {
            cnpjCpf = StringUtils.OnlyNumericChars(cnpjCpf);

            // Exactly 11 digits picks the CPF layout; every other length goes to the CNPJ layout,
            // which throws below 14 digits.
            return (cnpjCpf.Length == 11) ? FormataCpf(cnpjCpf) : FormataCnpj(cnpjCpf);
        }
        public static String FormataCep(String cep) {
            // Needs at least 8 digits: 12345678 gives 12.345-678.
            cep = StringUtils.OnlyNumericChars(cep);

            String parte1 = cep.Substring(0, 2);
            String parte2 = cep.Substring(2, 3);
            String parte3 = cep.Substring(5, 3);

            cep = parte1 + "." + parte2 + "-" + parte3;

            return cep;

        }
    }
}
