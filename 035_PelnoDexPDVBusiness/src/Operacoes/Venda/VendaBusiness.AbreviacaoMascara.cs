/*
 * Shortens a name and masks a CPF or CNPJ number into a labelled string.
 */
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using System;
using System.Text;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    public static partial class VendaBusiness
    {
		static internal string AbreviarNomeRazao(string nomeRazao)
		{
			if (String.IsNullOrEmpty(nomeRazao))
				return null;

			var palavrasNomeRazao = nomeRazao.Split(' ');

			// Only names with several words and more than 15 characters shrink, so "Alpha Beta
			// Gamma Delta" (22 characters) becomes "Alpha".
			if (palavrasNomeRazao.Length > 1 && nomeRazao.Length > 15)
				return palavrasNomeRazao[0];		
			return nomeRazao;
		}

		static internal string MascararCpfCnpj(string cpfCnpj)
		{
			if (!ValidatorHelper.ValidarCnpjCpf(cpfCnpj))
				return null;

			var tamanho = cpfCnpj.Length;

			string label = (tamanho == 11 ? "CPF" : "CNPJ");

			char mascaraChar = '*';

			var formatado = FormaterUtils.FormatCpfCnpj(cpfCnpj);

			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < formatado.Length; i++)
			{
				var currChar = formatado[i].ToString();

				// Keeps the first three (CPF) or two (CNPJ) characters, the last two, and all
				// punctuation, so 123.456.789-01 gives "CPF: 123.***.***-01".
				if ((i > (tamanho == 11 ? 2 : 1)) && (i < (formatado.Length - 2)) && currChar.HasOnlyNumericChars())
					sb.Append(mascaraChar);
				else
					sb.Append(currChar);
			}

			return label + ": " + sb.ToString();
		}
    }
}
