namespace Veltatec.NFe.Url.Urls
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;
	using System.Text;
	using Veltatec.NFe.Model;
	using Veltatec.NFe.Model.Enums;
	using Veltatec.NFe.Model.InfNFe.Identificacao;

	/// <summary>
	/// Endereços da NFC-e impressos no DANFE: o QR-Code (versão 2) e a consulta pela chave.
	/// </summary>
	public static class EnderecadorDanfeNfce
	{
		/// <summary>
		/// Endereços por UF e ambiente: QR-Code e consulta pela chave.
		/// </summary>
		private static readonly Dictionary<(Estado, TipoAmbiente), (string qrCode, string consulta)> urls = new Dictionary<(Estado, TipoAmbiente), (string, string)>
		{
			{ (Estado.PR, TipoAmbiente.Homologacao), ("http://www.fazenda.pr.gov.br/nfce/qrcode", "http://www.fazenda.pr.gov.br/nfce/consulta") },
			{ (Estado.PR, TipoAmbiente.Producao), ("http://www.fazenda.pr.gov.br/nfce/qrcode", "http://www.fazenda.pr.gov.br/nfce/consulta") },
			{ (Estado.SP, TipoAmbiente.Homologacao), ("https://www.homologacao.nfce.fazenda.sp.gov.br/qrcode", "https://www.homologacao.nfce.fazenda.sp.gov.br/consulta") },
			{ (Estado.SP, TipoAmbiente.Producao), ("https://www.nfce.fazenda.sp.gov.br/qrcode", "https://www.nfce.fazenda.sp.gov.br/consulta") },
			{ (Estado.RS, TipoAmbiente.Homologacao), ("https://www.sefaz.rs.gov.br/NFCE/NFCE-COM.aspx", "http://www.sefaz.rs.gov.br/nfce/consulta") },
			{ (Estado.RS, TipoAmbiente.Producao), ("https://www.sefaz.rs.gov.br/NFCE/NFCE-COM.aspx", "http://www.sefaz.rs.gov.br/nfce/consulta") }
		};

		private static (string qrCode, string consulta) GetUrls(NFe nfe)
		{
			var ide = nfe.infNFe.ide;
			if (!urls.TryGetValue((ide.cUF, ide.tpAmb), out var url))
				throw new Exception($"Endereço da NFC-e não cadastrado para {ide.cUF} ({ide.tpAmb}).");
			return url;
		}

		/// <summary>
		/// Endereço de consulta da NFC-e pela chave de acesso (urlChave).
		/// </summary>
		public static string GetUrlConsulta(NFe nfe)
		{
			return GetUrls(nfe).consulta;
		}

		/// <summary>
		/// URL do QR-Code versão 2. Emissão normal: chave|2|tpAmb|cIdToken|hash; contingência
		/// off-line: chave|2|tpAmb|dia de emissão|vNF|digVal em hexa|cIdToken|hash. O hash é o SHA-1
		/// em hexa maiúsculo dos parâmetros seguidos do CSC.
		/// </summary>
		public static string GetUrlQrCode(NFe nfe, string cIdToken, string csc, X509Certificate2 certificado = null)
		{
			var infNFe = nfe.infNFe;
			var ide = infNFe.ide;
			var chave = infNFe.Id.Substring(3);
			var token = string.IsNullOrEmpty(cIdToken) ? "0" : long.Parse(cIdToken).ToString(CultureInfo.InvariantCulture);

			string parametros;
			if (ide.tpEmis == TipoEmissao.ContingenciaOffLine)
			{
				var dia = ide.dhEmi.Substring(8, 2);
				var vNF = infNFe.total.ICMSTot.vNF.ToString("0.00", CultureInfo.InvariantCulture);
				var digVal = ToHex(Encoding.UTF8.GetBytes(nfe.Signature?.SignedInfo?.Reference?.DigestValue ?? string.Empty));
				parametros = $"{chave}|2|{(int)ide.tpAmb}|{dia}|{vNF}|{digVal}|{token}";
			}
			else
			{
				parametros = $"{chave}|2|{(int)ide.tpAmb}|{token}";
			}

			string hash;
			using (var sha1 = SHA1.Create())
			{
				hash = ToHex(sha1.ComputeHash(Encoding.UTF8.GetBytes(parametros + csc)));
			}

			return $"{GetUrls(nfe).qrCode}?p={parametros}|{hash}";
		}

		private static string ToHex(byte[] bytes)
		{
			var sb = new StringBuilder(bytes.Length * 2);
			foreach (var b in bytes)
				sb.Append(b.ToString("X2"));
			return sb.ToString();
		}
	}
}
