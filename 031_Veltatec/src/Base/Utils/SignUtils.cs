/*
 * Finds X.509 certificates in the personal (My) store or loads them from a file or from Base64
 * data, checks their validity dates, and signs data with their RSA private key. Direct store
 * lookups open the store read-only and match by exact subject or by index. The serial-number and
 * name searches go through CertificateCollection, which picks the current-user or local-machine
 * store and can drop certificates outside their date window. SetPinPrivateKey attaches a PIN to
 * the key container of hardware-backed keys. The string signing overload encodes its text and
 * defers to the byte overload, which returns the signature as Base64.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace Veltatec.Base.Utils
{
	public static class SignUtils
	{
		/// <summary>
		/// Hash used by the signing overload; changing it changes every signature produced here.
		/// </summary>
		private static readonly HashAlgorithmName Algorithm = HashAlgorithmName.SHA1;

		/// <summary>
		/// Matches on an exact, case-sensitive subject string, so the first store certificate with
		/// that subject is returned, which is not necessarily the instance passed in; the result is
		/// null if none matches.
		/// </summary>
		public static X509Certificate2 FindCertificateOnStore(X509Certificate2 certificate, StoreLocation location)
		{
			using (X509Store store = new X509Store(StoreName.My, location))
			{
				store.Open(OpenFlags.ReadOnly);
				return store.Certificates
					.Cast<X509Certificate2>()
					.FirstOrDefault(c => c.Subject.Equals(certificate.Subject));
			}
		}

		public static X509Certificate2 FindCertificateOnStore(string subject, StoreLocation location)
		{
			using (X509Store store = new X509Store(StoreName.My, location))
			{
				store.Open(OpenFlags.ReadOnly);
				return store.Certificates
					.Cast<X509Certificate2>()
					.FirstOrDefault(c => c.Subject.Equals(subject));
			}
		}

		/// <summary>
		/// index is a zero-based position in the store's collection, and an out-of-range value
		/// throws.
		/// </summary>
		public static X509Certificate2 FindCertificateOnStore(int index, StoreLocation location)
		{
			using (X509Store store = new X509Store(StoreName.My, location))
			{
				store.Open(OpenFlags.ReadOnly);
				return store.Certificates[index];
			}
		}

		/// <summary>
		/// service selects LocalMachine instead of CurrentUser, and OpenExistingOnly keeps a
		/// missing store from being created. validOnly keeps only certificates whose NotBefore to
		/// NotAfter window contains the current local time.
		/// </summary>
		public static X509Certificate2Collection CertificateCollection(bool service = false, bool validOnly = true)
		{
			StoreLocation location = service ? StoreLocation.LocalMachine : StoreLocation.CurrentUser;

			using (X509Store store = new X509Store(StoreName.My, location))
			{
				store.Open(OpenFlags.OpenExistingOnly);

				X509Certificate2Collection certificates = store.Certificates;

				var collection = validOnly
					? new X509Certificate2Collection(certificates
						.OfType<X509Certificate2>()
						.Where(x => x.NotAfter >= DateTime.Now && x.NotBefore <= DateTime.Now)
						.ToArray())
					: new X509Certificate2Collection(certificates
						.OfType<X509Certificate2>()
						.ToArray());

				return collection;
			}
		}
		
		/// <summary>
		/// Any exception, such as a missing store, yields null. validOnly is applied twice: as the
		/// date filter in CertificateCollection, and as Find's own validOnly argument.
		/// </summary>
		public static X509Certificate2 FindCertificateBySerialNumber(string serialNumer, bool service = false, bool validOnly = true)
		{
			try
			{
				var certificadoCollection = CertificateCollection(service, validOnly);

				var certificateCollection = certificadoCollection.Find(X509FindType.FindBySerialNumber, serialNumer, validOnly);

				return certificateCollection.Count == 0 ? null : certificateCollection[0];
			}
			catch
			{
				return null;
			}
		}
		
		/// <summary>
		/// Loads the store without the date filter and relies on Find's validOnly alone; unlike the
		/// serial-number search, exceptions here reach the caller.
		/// </summary>
		public static X509Certificate2 FindCertificateByName(string name, bool service = false, bool validOnly = true)
		{
			var certificadoCollection = CertificateCollection(service, false);

			var certificateCollection = certificadoCollection.Find(X509FindType.FindBySubjectDistinguishedName, name, validOnly);

			return certificateCollection.Count == 0 ? null : certificateCollection[0];
		}
		
		/// <summary>
		/// Reads the whole file in one Read call, throws IOException on a short read, and passes
		/// certPass to the certificate constructor as the password.
		/// </summary>
		public static X509Certificate2 GetCertificateFromFile(string certFile, string certPass)
		{
			using (FileStream fileStream = new FileStream(certFile, FileMode.Open, FileAccess.Read))
			{
				byte[] bytesInStream = new byte[fileStream.Length];

				int read = fileStream.Read(bytesInStream, 0, bytesInStream.Length);

				if (read != bytesInStream.Length)
				{
					throw new IOException();
				}

				return new X509Certificate2(bytesInStream, certPass);
			}
		}

		/// <summary>
		/// An empty password selects the constructor without one. Malformed Base64 makes
		/// Convert.FromBase64String throw FormatException before the length check is reached.
		/// </summary>
		public static X509Certificate2 GetCertificateFromBase64String(string base64String, string certPass)
		{
			if (string.IsNullOrEmpty(base64String))
				throw new ArgumentException("Base64 do certificado não informada.");

			byte[] bytesInStream = Convert.FromBase64String(base64String);

			if (bytesInStream == null || bytesInStream.Length == 0)
				throw new ArgumentException("Base64 do certificado inválida.");

			if (string.IsNullOrEmpty(certPass))
				return new X509Certificate2(bytesInStream);

			return new X509Certificate2(bytesInStream, certPass);
		}
		
		/// <summary>
		/// Returns true with an empty builder only if the certificate is already in force and not
		/// expired; otherwise builder holds one line per failed check, and both lines can appear. A
		/// null serialNumber falls back to the certificate's own serial number. An expiry equal to
		/// the current time counts as expired, because the test is &lt;=, while a start equal to
		/// the current time passes.
		/// </summary>
		public static bool ValidateDates(X509Certificate2 certificado, string serialNumber, out StringBuilder builder)
		{
			if (certificado == null) throw new ArgumentException("Certificado não informado.");
			serialNumber = serialNumber ?? certificado.SerialNumber;
			builder = new StringBuilder();
			DateTime systemDateTime = DateTime.Now;
			// The date string is parsed back using the current thread culture.
			DateTime effectiveDateTime = Convert.ToDateTime(certificado.GetEffectiveDateString(), Thread.CurrentThread.CurrentCulture);
			if (effectiveDateTime > systemDateTime)
			{
				builder.AppendLine("Certificado '" + serialNumber + "' inválido. Data de início de validade: " + FormaterUtils.FormatDateTime(effectiveDateTime));
			}
			DateTime expirationDateTime = Convert.ToDateTime(certificado.GetExpirationDateString(), Thread.CurrentThread.CurrentCulture);
			if (expirationDateTime <= systemDateTime)
			{
				builder.AppendLine("Certificado '" + serialNumber + "' expirado. Data de expiração: " + FormaterUtils.FormatDateTime(expirationDateTime));
			}
			return builder.Length == 0;
		}

		/// <summary>
		/// Reads the hardware flag from the CSP container information of the private key; a null
		/// PrivateKey gives false.
		/// </summary>
		public static bool HardwareDevice(this X509Certificate2 certificado)
		{
			var rsaCryptoServiceProvider = (RSACryptoServiceProvider)certificado.PrivateKey;

			if (rsaCryptoServiceProvider == null)
				return false;

			return rsaCryptoServiceProvider.CspKeyContainerInfo.HardwareDevice;
		}
		
		public static void SetPinPrivateKey(this X509Certificate2 certificate, string pinPassword)
		{
			// Does nothing for a null certificate, an empty PIN, or a key that is not on a
			// hardware device.
			if (certificate == null || StringUtils.IsEmpty(pinPassword) || !certificate.HardwareDevice())
				return;

			// The PIN is copied one character at a time, because CspParameters.KeyPassword takes a
			// SecureString.
			SecureString pin = new SecureString();

			foreach (char c in pinPassword)
			{
				pin.AppendChar(c);
			}

			var rsaPrivateKey = (RSACryptoServiceProvider)certificate.PrivateKey;

			// KeyNumber 1 picks the exchange key and NoPrompt stops the provider from asking for
			// the PIN itself; the container name comes from the certificate's private key.
			CspParameters csp =
				new CspParameters(rsaPrivateKey.CspKeyContainerInfo.ProviderType,
				                  rsaPrivateKey.CspKeyContainerInfo.ProviderName,
				                  rsaPrivateKey.CspKeyContainerInfo.KeyContainerName)
				{
					KeyNumber = 1,
					Flags = CspProviderFlags.NoPrompt,
					KeyPassword = pin
				};

			// The new provider opens the same container with the PIN attached, and PersistKeyInCsp
			// keeps that container after disposal. The import writes back the public parameters
			// exported from the same provider.
			using (rsaPrivateKey = new RSACryptoServiceProvider(csp))
			{
				rsaPrivateKey.PersistKeyInCsp = true;
				rsaPrivateKey.ImportParameters(rsaPrivateKey.ExportParameters(false));
			}
		}
		
		/// <summary>
		/// Text is encoded before signing, UTF-8 by default; a verifier must encode with the same
		/// encoding, or the bytes, and so the signature, will differ.
		/// </summary>
		public static string SignDataPkcs1Sha1(this X509Certificate2 certificate, string data, Encoding encoding = null)
		{
			if (encoding == null)
			{
				encoding = Encoding.UTF8;
			}

			byte[] bytes = encoding.GetBytes(data);

			return SignDataPkcs1Sha1(certificate, bytes);
		}
		
		/// <summary>
		/// Signs with the SHA-1 hash and PKCS#1 v1.5 padding and returns the signature as Base64. A
		/// certificate without a private key throws before any key is opened.
		/// </summary>
		public static string SignDataPkcs1Sha1(this X509Certificate2 certificate, byte[] data)
		{
			if (!certificate.HasPrivateKey)
			{
				throw new Exception("Certificado '" + certificate.SerialNumber + "' não contém chave privada.");
			}

			using (RSA rsaPrivateKey = certificate.GetRSAPrivateKey())
			{
				byte[] signature = rsaPrivateKey.SignData(data, Algorithm, RSASignaturePadding.Pkcs1);

				return Convert.ToBase64String(signature);
			}
		}
	}
}
