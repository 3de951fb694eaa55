/*
 * Builds numeric identifiers that carry two mod-11 check digits: an 11-digit one from a nine-digit
 * seed or a zero-padded code, and a 14-digit one from twelve digits. Each check digit is a
 * weighted digit sum mod 11. It becomes 0 when the remainder is below 2 and 11 minus the remainder
 * otherwise. The second digit's weights also cover the first check digit.
 */
using System;

namespace Veltatec.Base.Utils
{
    public static class DocumentoUtils
    {
        public static string GerarCpf(string semente = null)
        {
            var total = 0;
            var fatorVerificador1 = new[] { 10, 9, 8, 7, 6, 5, 4, 3, 2 };
            var fatorVerificador2 = new[] { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 };

            var rnd = new Random();
            // The seed must supply at least nine digit characters. In the random fallback the
            // upper bound is exclusive and the lower bound keeps the first digit non-zero.
            semente = semente ?? Convert.ToString(rnd.Next(100000000, 999999999));

            for (var i = 0; i < 9; i++)
                total += int.Parse(Convert.ToString(semente[i])) * fatorVerificador1[i];

            // Worked example: seed 111444777 sums to 162, remainder 8, so the first digit is 3.
            // The second pass sums to 204, remainder 6, so the digit is 5, and the method returns
            // 11144477735.
            var resto = total % 11;
            if (resto < 2) resto = 0;
            else resto = 11 - resto;

            semente += resto;

            total = 0;
            for (var i = 0; i < 10; i++)
                total += int.Parse(Convert.ToString(semente[i])) * fatorVerificador2[i];

            resto = total % 11;
            if (resto < 2) resto = 0;
            else resto = 11 - resto;

            return semente + resto;
        }

        public static string GerarCpf(int codigo, string inicio = "000")
        {
            // inicio becomes literal text ahead of six zero placeholders. With the default, 42
            // formats as 000000042; with 123 it formats as 123000042. Only the first nine
            // characters are read afterwards.
            var mask = "{0:" + inicio + "000000}";
            var cpf = string.Format(mask, codigo);

            var c1 = cpf[0] - '0';
            var c2 = cpf[1] - '0';
            var c3 = cpf[2] - '0';
            var c4 = cpf[3] - '0';
            var c5 = cpf[4] - '0';
            var c6 = cpf[5] - '0';
            var c7 = cpf[6] - '0';
            var c8 = cpf[7] - '0';
            var c9 = cpf[8] - '0';

            var r1 = c1 * 10;
            var r2 = c2 * 9;
            var r3 = c3 * 8;
            var r4 = c4 * 7;
            var r5 = c5 * 6;
            var r6 = c6 * 5;
            var r7 = c7 * 4;
            var r8 = c8 * 3;
            var r9 = c9 * 2;

            var soma = r1 + r2 + r3 + r4 + r5 + r6 + r7 + r8 + r9;

            var rst = soma % 11;
            var d1 = rst >= 2 ? 11 - rst : 0;

            r1 = c1 * 11;
            r2 = c2 * 10;
            r3 = c3 * 9;
            r4 = c4 * 8;
            r5 = c5 * 7;
            r6 = c6 * 6;
            r7 = c7 * 5;
            r8 = c8 * 4;
            r9 = c9 * 3;
            var r10 = d1 * 2;

            var soma1 = r1 + r2 + r3 + r4 + r5 + r6 + r7 + r8 + r9 + r10;

            var rst1 = soma1 % 11;
            // For 42 with the default, d1 is 11 minus 16 % 11, which is 6. The second sum is 34,
            // leaving remainder 1, so d2 is 0 and the result is 00000004260.
            var d2 = rst1 >= 2 ? 11 - rst1 : 0;
            return $"{c1}{c2}{c3}{c4}{c5}{c6}{c7}{c8}{c9}{d1}{d2}";
        }

        public static string GerarCnpj()
        {
            var rnd = new Random();
            // The first two digits are always 9; the other ten are random.
            var n1 = 9;
            var n2 = 9;
            var n3 = rnd.Next(10);
            var n4 = rnd.Next(10);
            var n5 = rnd.Next(10);
            var n6 = rnd.Next(10);
            var n7 = rnd.Next(10);
            var n8 = rnd.Next(10);
            var n9 = rnd.Next(10);
            var n10 = rnd.Next(10);
            var n11 = rnd.Next(10);
            var n12 = rnd.Next(10);
            var d1 = n1 * 5 + n2 * 4 + n3 * 3 + n4 * 2 + n5 * 9 + n6 * 8 + n7 * 7 + n8 * 6 + n9 * 5 + n10 * 4 + n11 * 3 + n12 * 2;
            d1 = d1 % 11;
            if (d1 < 2)
            {
                d1 = 0;
            } else
            {
                d1 = 11 - d1;
            }

            var d2 = n1 * 6 + n2 * 5 + n3 * 4 + n4 * 3 + n5 * 2 + n6 * 9 + n7 * 8 + n8 * 7 + n9 * 6 + n10 * 5 + n11 * 4 + n12 * 3 + d1 * 2;
            d2 = d2 % 11;
            if (d2 < 2)
            {
                d2 = 0;
            } else
            {
                d2 = 11 - d2;
            }
            return $"{n1}{n2}{n3}{n4}{n5}{n6}{n7}{n8}{n9}{n10}{n11}{n12}{d1}{d2}";
        }
    }
}
