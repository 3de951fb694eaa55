/*
 * Groups static helpers for the point-of-sale UI. CertificadoUtils loads a digital certificate
 * from a PFX file or from the Windows store by serial number, and caches it in a static field that
 * later calls reuse until a check on it fails. PdvControlUtils positions and sizes dialogs
 * relative to Global.FrmMain, shows and closes a backdrop form, checks text inputs, completes
 * phone numbers and renders QR codes with ZXing. PdvFormatUtils derives unit-price formats from
 * the configured decimal places, and PdvJsonUtils gathers exception messages from nested JSON.
 * SistemaUtils covers network lookups, caching images on disk, the environment's lock state and an
 * audible alert.
 */
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Utils;
using Newtonsoft.Json.Linq;
using PelnoDex.PDV.Business.Operacoes.Sistema;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Resources.Utils;
using PelnoDex.PDV.Sistema;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace PelnoDex.PDV.Utils
{
    public static class CertificadoUtils
    {
        #region Propriedades

        /// <summary>
        /// Holds the certificate between calls to the four-argument GetCertificadoDigital. It is
        /// set to null whenever a check on it fails, which forces a fresh load.
        /// </summary>
        private static X509Certificate2 certificado;
        #endregion

        #region Métodos estáticos

        /// <summary>
        /// A value with an extension is treated as a file path, so the file must exist and a
        /// password must be given. If the value names no existing file, it is looked up as a serial
        /// number in the certificate store. For example, "loja.pfx" is loaded from disk, while a
        /// value with no extension is searched in the store. An existing file without an extension
        /// is also loaded from disk, but without the password check.
        /// </summary>
        public static X509Certificate2 GetCertificadoDigital(string certSerialOuArquivo, string certSenha)
        {
            //Valida se o serial do certificado năo foi informado
            if (string.IsNullOrEmpty(certSerialOuArquivo))
            {
                throw new InvalidOperationException("Serial ou caminho do certificado digital não informado.");
            }

            var fileInfo = new FileInfo(certSerialOuArquivo);
            if (!string.IsNullOrEmpty(fileInfo.Extension))
            {
                if (!fileInfo.Exists)
                {
                    throw new InvalidOperationException($"Certificado '{fileInfo.FullName}' não encontrado.");
                }

                if (string.IsNullOrEmpty(certSenha))
                {
                    throw new InvalidOperationException("Senha do certificado digital não informada.");
                }
            }

            //Seleciona o certificado digital A1 e/ou A3 válido e instalado em arquivo ou no repositório do windows
            return fileInfo.Exists
                ? SignUtils.GetCertificateFromFile(certSerialOuArquivo, certSenha)
                : SignUtils.FindCertificateBySerialNumber(certSerialOuArquivo, false, false);
        }

        /// <summary>
        /// Reuses the cached certificate while it still passes its checks. isResetar resets it
        /// first, a hardware-backed certificate that fails Verify is dropped, a certificate without
        /// a private key is dropped, and any exception during these checks also drops it. Only then
        /// is a fresh one loaded through the two-argument overload. The password is then applied as
        /// the key PIN, and the expiry date is optionally checked.
        /// </summary>
        public static X509Certificate2 GetCertificadoDigital(string certSerialOuArquivo, string certSenha, bool isValidarDataExpiracao, bool isResetar)
        {
            try
            {
                if (certificado != null & isResetar)
                {
                    certificado.Reset();
                }

                if (certificado?.HardwareDevice() == true)
                {
                    if (!certificado.Verify())
                    {
                        certificado = null;
                    }
                }

                if (certificado?.PrivateKey == null)
                {
                    certificado = null;
                }
            }
            catch
            {
                certificado = null;
            }

            // The new certificate is cached before the expiry check runs, so it stays cached even
            // when ValidarExpiracao throws.
            certificado = certificado ?? GetCertificadoDigital(certSerialOuArquivo, certSenha);

            if (certificado != null)
            {
                certificado.SetPinPrivateKey(certSenha);
                if (isValidarDataExpiracao)
                {
                    ValidarExpiracao(certificado, certSerialOuArquivo);
                }
            }

            // Reached when the lookup returned null instead of throwing.
            if (certificado == null)
            {
                throw new InvalidOperationException($"O certificado '{certSerialOuArquivo}' não é válido ou não está instalado.");
            }

            return certificado;
        }

        /// <summary>
        /// SignUtils.ValidateDates fills msg with the reason, and that text becomes the exception
        /// message.
        /// </summary>
        public static void ValidarExpiracao(X509Certificate2 certificado, string certSerialOuArquivo = null)
        {
            if (!SignUtils.ValidateDates(certificado, certSerialOuArquivo, out StringBuilder msg))
                throw new InvalidOperationException(msg.ToString());
        }

        /// <summary>
        /// <remarks>Verifica se as AC's do certificado digital estăo instaladas no sistema</remarks>
        /// </summary>
        /// <param name="certificado">Certificado</param>
        /// <param name="certSerialOuArquivo">Serial do certificado, ou caminho do arquivo PFX com o certificado digital</param>
        /// <exception cref="InvalidOperationException"></exception>
        public static void ValidarCadeias(X509Certificate2 certificado, string certSerialOuArquivo = null)
        {
            // A false result from Verify throws the chain exception. That
            // InvalidOperationException is rethrown unchanged by the first catch, and any other
            // exception is wrapped as the inner exception. The message names certSerialOuArquivo,
            // or the certificate's serial number when none is passed.
            try
            {
                if (!certificado.Verify())
                {
                    throw ValidarCadeiasException();
                }
            }
            catch (InvalidOperationException) { throw; }
            catch (Exception ex)
            {
                throw ValidarCadeiasException(ex);
            }

            InvalidOperationException ValidarCadeiasException(Exception ex = null)
                => new InvalidOperationException($"O certificado '{certSerialOuArquivo ?? certificado.SerialNumber}' não é válido.{NewLine()}Verifique as cadeias.", ex);
        }

        private static string NewLine(int total = 1) => StringUtils.NewLine(total);
        #endregion
    }

    public static class PdvControlUtils
    {
        /// <summary>
        /// Centres the form horizontally on FrmMain. Vertically it centres the form, then moves it
        /// down by the tab panel's top when the form fits below the panel. For example, with the
        /// main form 1024x768 at (0,0), a panel top of 100 and a 400x300 form, left = 312 and top =
        /// 234; since 300 &lt; 668, top becomes 334. StartPosition is set to Manual so that Show
        /// keeps these coordinates. Nothing happens when there is no main form.
        /// </summary>
        public static void CenterForm(this Form form)
        {
            var frm = Global.FrmMain;
            if (frm == null) return;

            var top = frm.PnlTabControl?.Top ?? 0;
            var left = frm.Left + (frm.Width - form.Width) / 2;
            var newTop = frm.Top + (frm.Height - form.Height) / 2;
            if (form.Height < (frm.Height - top))
            {
                // Soma o desolocamento da pnlTabControl
                newTop += top;
            }

            form.StartPosition = FormStartPosition.Manual;
            form.Left = left;
            form.Top = newTop;
        }

        /// <summary>
        /// Matches the tab content panel's width, with the height plus one pixel. Nothing happens
        /// when the form or the panel is null.
        /// </summary>
        public static void SetSizeFromTabContentPanel(this Form form)
        {
            var panel = Global.FrmMain?.TabContentPanel;
            if (form == null || panel == null) return;

            form.Width = panel.Width;
            form.Height = panel.Height + 1;
        }

        /// <summary>
        /// Uses the form's own Owner as the reference.
        /// </summary>
        public static void SetSizeFromOwner(this Form form) => SetSizeFromOwner(form, form?.Owner);

        public static void SetSizeFromOwner(this Form form, Form owner)
        {
            if (form == null || owner == null) return;

            // Subtracts the owner's total padding. For example, an 800x600 owner with padding 10
            // on every side has a Padding.Size of 20x20, giving 780x580.
            form.Size = new Size(owner.Width - owner.Padding.Size.Width, owner.Height - owner.Padding.Size.Height);
        }

        public static void SetSizeFromFrmMain(this Form form)
        {
            SetSizeFromOwner(form, Global.FrmMain);
        }

        /// <summary>
        /// Shows FrmFundo over the exact bounds of FrmMain, owned by FrmMain, with ParentForm set
        /// to the given form. The "!= false" test returns when the backdrop is null or already
        /// visible, so only a hidden existing backdrop is shown.
        /// </summary>
        public static void HideParentPanel(this Form form, bool isHideParentPanel)
        {
            if (!isHideParentPanel) return;

            var frmMain = Global.FrmMain;
            var frmFundo = frmMain?.GetFrmFundo();
            if (frmFundo?.Visible != false) return;

            frmFundo.StartPosition = FormStartPosition.Manual;
            frmFundo.Left = frmMain.Left;
            frmFundo.Top = frmMain.Top;
            frmFundo.Height = frmMain.Height;
            frmFundo.Width = frmMain.Width;
            frmFundo.ParentForm = form;
            frmFundo.Show(frmMain);
        }

        /// <summary>
        /// Closes the backdrop when the flag is set. The extension overload below ignores its form
        /// argument.
        /// </summary>
        public static void ShowParentPanel(bool isHideParentPanel)
        {
            if (isHideParentPanel)
            {
                Global.FrmMain?.GetFrmFundo()?.Close();
            }
        }

        public static void ShowParentPanel(this Form form, bool isHideParentPanel) => ShowParentPanel(isHideParentPanel);

        /// <summary>
        /// The message is trimmed and cut to 300 characters plus "...". For example, a
        /// 350-character text keeps its first 300 characters. The application version is then
        /// appended after two line breaks.
        /// </summary>
        public static void ShowError(Form form, string msg)
        {
            var newMsg = msg.Trim();
            const int total = 300;
            if (newMsg.Length > total)
            {
                // Abrevia a mensagem muito longa
                newMsg = newMsg.Substring(0, total) + "...";
            }

            ControlUtils.ShowError(form, $"{newMsg}{StringUtils.NewLine(2)}Versão: {AssemblyUtils.GetVersion(Assembly.GetExecutingAssembly(), true)}.");
        }

        /// <summary>
        /// Remove os "dois pontos" do texto do label.
        /// </summary>
        /// <param name="label">Instância do objeto System.Windows.Forms.Label usado na tela.</param>
        /// <returns>O texto do label sem os "dois pontos".</returns>
        private static string NormalizeLabelText(Label label)
        {
            // Removes every colon, not just a trailing one. For example, "Nome:" becomes "Nome".
            var pattern = new Regex(":");
            return pattern.Replace(label.Text, string.Empty);
        }

        public static bool IsEmpty(this TextBoxBase control, Label label) => IsEmpty(control, NormalizeLabelText(label));

        /// <summary>
        /// A PTextBox typed as Decimal or Integer is checked with the numeric rule; every other
        /// control goes through FieldIsNull. In both cases controlName is passed on to
        /// ControlUtils.
        /// </summary>
        public static bool IsEmpty(this TextBoxBase control, string controlName)
        {
            if (control is Veltatec.Util.Lib.Windows.Controls.PTextBox textBox &&
                textBox.DataType.In(Veltatec.Base.Enums.DataType.Decimal, Veltatec.Base.Enums.DataType.Integer))
            {
                return ControlUtils.NumericFieldIsNull(textBox, controlName, true);
            }
            return ControlUtils.FieldIsNull(control, controlName);
        }
        #region Extensions
        /// <summary>
        /// Acts only when the text has 8 or 9 digits. It prefixes the first two digits of the
        /// company phone when that phone has 10 or 11 digits, and "00" otherwise. For example,
        /// "91234567" with a company phone of "(11) 3333-4444" becomes "1191234567". Any existing
        /// mask is cleared before the text is set, and the phone mask is then applied again. Other
        /// lengths are left untouched.
        /// </summary>
        public static void CompletaFone(this Veltatec.Util.Lib.Windows.Controls.PTextBox textBox)
        {
            var s = StringUtils.OnlyNumericChars(textBox.Text);

            if (s.Length.In(8, 9))
            {
                string EmpFone = StringUtils.OnlyNumericChars(AppConfig.Empresa.Fone);
                if (EmpFone.Length.In(10, 11))
                {
                    s = EmpFone.Substring(0, 2) + s;
                }
                else
                {
                    s = "00" + s;
                }

                if (textBox.ContemMascara()) { textBox.LimparMascara(); }
                textBox.Text = s;
                textBox.MascararFone();
            }

        }

        /// <summary>
        /// When isBase64 is true, the text holds encoded image bytes that are decoded and scaled to
        /// the given size, and the writer is not used. Otherwise the text is encoded as a QR code
        /// with zero margin.
        /// </summary>
        public static Bitmap GerarQRCode(int width, int height, string text, bool isBase64 = false)
        {
            var wr = new ZXing.BarcodeWriter();
            if (isBase64)
            {
                var bytes = Convert.FromBase64String(text);
                using (var ms = new MemoryStream(bytes))
                {
                    return new Bitmap(Image.FromStream(ms), new Size(width, height));
                }
            }

            wr.Options = new ZXing.Common.EncodingOptions { Width = width, Height = height, Margin = 0 };
            wr.Format = ZXing.BarcodeFormat.QR_CODE;
            return new Bitmap(wr.Write(text));
        }

        #endregion Extensions
    }

    public static class PdvFormatUtils
    {
        /// <summary>
        /// Builds the pattern from the configured decimal places. For example, 3 places gives
        /// "#,##0.000".
        /// </summary>
        public static string GetPrecoUnitarioFormat() => $"#,##0.{StringUtils.Replicate("0", AppConfig.Ambiente.CasasDecimaisPrecoUnitario)}";

        public static string FormatPrecoUnitario(decimal precoUnitario)
            => FormaterUtils.FormatDecimal(precoUnitario, AppConfig.Ambiente.CasasDecimaisPrecoUnitario);
    }

    public static class PdvJsonUtils
    {
        /// <summary>
        /// Walks the properties in order and appends each "ExceptionMessage" value as its own line.
        /// It recurses into nested objects and skips arrays and plain values, so messages from
        /// every depth are gathered.
        /// </summary>
        public static string GetMessages(this JObject json)
        {
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, JToken> item in json)
            {
                if (item.Key == "ExceptionMessage")
                {
                    sb.AppendLine(item.Value.ToString());
                    continue;
                }
                if (item.Value is JObject message)
                {
                    sb.Append(message.GetMessages());
                }
            }
            return sb.ToString();
        }
    }

    public static class SistemaUtils
    {
        #region Métodos estáticos

        public static System.Drawing.Icon GetDefaultIcon()
        {
            return ControlUtils.ExtractAssociatedIcon(typeof(FrmMain));
        }

        public static void ProdutoNaoLocalizaPlay(Control control)
        {
            // BeginInvoke queues the sound on the control's UI thread and returns immediately, so
            // the caller is not delayed.
            control.BeginInvoke((MethodInvoker)PlayProdutoNaoLocalizado);
        }

        /// <summary>
        /// Resolves the host and takes the first address that is not IPv6, then tests it against
        /// the loopback range.
        /// </summary>
        public static bool IsLoopback(string hostNameOrAddress)
        {
            //Procura por um endereço IPV4
            IPAddress ipAddress = Array.Find(Dns.GetHostAddresses(hostNameOrAddress), ip => ip.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6);
            //Ip de loopback 127.* ou 0.0.0.0
            return IPAddress.IsLoopback(ipAddress);
        }

        public static bool IsLoopback()
        {
            // The host checked is the database server name held by DatabaseHelper.
            var serverName = DatabaseHelper.ServerName;
            return IsLoopback(serverName);
        }

        public static string GetHostName() => Dns.GetHostName();

        public static string GetIpAdress()
        {
            var ips = Dns.GetHostAddresses(Dns.GetHostName());
            // Picks the first local address that is neither loopback nor IPv6, and returns an
            // empty string when there is none.
            var ipAdress = Array.Find(ips, ip => !IPAddress.IsLoopback(ip) && ip.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6);
            return ipAdress != null ? ipAdress.ToString() : String.Empty;
        }

        public static string GetMacAdressFromIpAdress(string ipAddress)
        {
            var mac = String.Empty;
            // Loopback, tunnel and unknown adapters are excluded. The loop stops at the first
            // adapter that has a matching IPv4 unicast address and yields a non-empty physical
            // address. The bytes are written as uppercase two-digit hex joined by hyphens, for
            // example "00-1A-2B-3C-4D-5E". The result is empty when nothing matches.
            var adapters = NetworkInterface.GetAllNetworkInterfaces().Where(adapter => adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback && adapter.NetworkInterfaceType != NetworkInterfaceType.Tunnel && adapter.NetworkInterfaceType != NetworkInterfaceType.Unknown).ToArray();
            foreach (NetworkInterface adapter in adapters)
            {
                //Para quando encontrar o Mac Adress
                if (!String.IsNullOrEmpty(mac)) break;

                var properties = adapter.GetIPProperties();
                var exists = properties.UnicastAddresses.Any(p => p.Address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6 && p.Address.ToString() == ipAddress);
                //Netword năo pertence ao ipMaquina
                if (!exists) continue;

                var sb = new StringBuilder();
                Byte[] bytes = adapter.GetPhysicalAddress().GetAddressBytes();
                for (int i = 0; i < bytes.Length; i++)
                {
                    sb.AppendFormat("{0}", bytes[i].ToString("X2"));
                    if (i != bytes.Length - 1)
                    {
                        sb.Append("-");
                    }
                }
                // An adapter with no physical address leaves mac empty, so the search goes on to
                // the next adapter.
                if (sb.Length > 0)
                {
                    mac = sb.ToString();
                }
            }
            return mac;
        }

        public static string GetFriendlyName()
        {
            return AssemblyUtils.GetFriendlyName(Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Opens a modal calculator owned by FrmMain and centred on it, then converts its result to
        /// decimal after the dialog closes. FrmMain must exist, because its font is read.
        /// </summary>
        public static decimal ShowCalculadora()
        {
            using (var calculadora = new Veltatec.Util.Lib.Windows.Gui.PCalcPanel())
            {
                calculadora.ShowInTaskbar = false;
                calculadora.FormBorderStyle = FormBorderStyle.FixedDialog;
                calculadora.Icon = GetDefaultIcon();
                calculadora.Text = "Calculadora";
                calculadora.MinimizeBox = false;
                calculadora.MaximizeBox = false;
                calculadora.Font = new System.Drawing.Font(Global.FrmMain.Font, FontStyle.Regular);
                calculadora.CenterForm();
                calculadora.ShowDialog(Global.FrmMain);
                return Convert.ToDecimal(calculadora.Result);
            }
        }

        /// <summary>
        /// The path is &lt;working dir&gt;\Imagens\&lt;dir&gt;\&lt;checksum&gt;.jpg, and the folder
        /// is created if it is missing. For example, dir "Produtos" with checksum "abc" gives
        /// ...\Imagens\Produtos\abc.jpg. An empty checksum returns an empty string and creates
        /// nothing.
        /// </summary>
        public static String GetImagemFileName(String dir, String checksum)
        {
            if (String.IsNullOrEmpty(checksum))
            {
                return String.Empty;
            }

            String workingFolder = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "Imagens"), dir);

            if (!Directory.Exists(workingFolder))
            {
                Directory.CreateDirectory(workingFolder);
            }
            return Path.Combine(workingFolder, $"{checksum}.jpg");
        }

        /// <summary>
        /// The incoming bytes are compressed, so they are unzipped before being decoded and saved.
        /// Null or empty data, before or after unzipping, deletes any existing file so that no old
        /// image stays cached. Failures are logged and not rethrown.
        /// </summary>
        public static void SalvarImagem(String fileName, Byte[] imagem)
        {
            try
            {
                if (String.IsNullOrEmpty(fileName))
                {
                    return;
                }
                if (!ValidarBytePreenchido(imagem))
                {
                    return;
                }

                var imgDescompactada = CompressUtils.UnZipToBytes(imagem);
                if (!ValidarBytePreenchido(imgDescompactada))
                {
                    return;
                }

                using (MemoryStream mStream = new MemoryStream(imgDescompactada))
                {
                    using (System.Drawing.Image image = System.Drawing.Image.FromStream(mStream))
                    {
                        image.Save(fileName);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.GravarLogTask(ex, $"Falha ao gravar imagem {fileName} no disco");
            }

            // The local function captures fileName, which is why an empty input can delete the
            // target file.
            bool ValidarBytePreenchido(byte[] pBytes)
            {
                if (pBytes == null || pBytes.Length == 0)
                {
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Reads the whole file into memory and copies it into a new Bitmap. Returns null when the
        /// name is empty, the file is missing or reading fails, and logs the failure in that last
        /// case.
        /// </summary>
        public static System.Drawing.Image GetImagem(String fileName)
        {
            try
            {
                if (String.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                {
                    return null;
                }

                byte[] img;
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        img = br.ReadBytes((Int32)fs.Length);
                    }
                }

                using (MemoryStream mStream = new MemoryStream(img))
                {
                    return new Bitmap(System.Drawing.Image.FromStream(mStream));
                }
            }
            catch (Exception ex)
            {
                LogHelper.GravarLogTask(ex, $"Falha ao obter imagem {fileName} no disco");
                return null;
            }
        }

        /// <summary>
        /// Método para forçar liberar ou bloquear o ambiente
        /// Quando for enviar bloqueio tem que passar <paramref name="isBloqueado"/> igual a <c>true</c> e mandar uma menssagem passando no parametro <paramref name="mensagem"/>;
        /// Quando for enviar para liberar o sistema tem que passar <paramref name="isBloqueado"/> igual a <c>false</c> e o parametro <paramref name="mensagem"/>
        /// poserá ficar como null.
        /// </summary>
        /// <param name="isBloqueado">booleano se é para bloquear o ambiente</param>
        /// <param name="mensagem">qual será a menssagem</param>
        /// <param name="contrato">o contrato pricipal</param>
        public static void BloquearDesbloquearAmbiente(Boolean isBloqueado, String mensagem, String contrato)
        {
            //Ativa/Desativa do ambiente
            AppConfig.Ambiente.IsModoInoperante = isBloqueado;
            // The reason is kept only while locked and is cleared when the environment is
            // unlocked.
            AppConfig.Ambiente.ModoInoperanteMotivo = isBloqueado ? mensagem : null;
            // Saves the new state with the current operator's name.
            LibercaoSistemaBusiness.GravarSistemaLiberacao(isBloqueado, mensagem, contrato, OperadorNome());
        }

        /// <summary>
        /// Returns an empty string when there is no valid operator or when reading the operator
        /// throws.
        /// </summary>
        private static string OperadorNome()
        {
            try
            {
                return AppConfig.Ambiente.IsOperadorValido ? AppConfig.Ambiente.Operador?.DefaultText : String.Empty;
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Parses the value as the enum name. An empty or null string leaves the current setting
        /// unchanged.
        /// </summary>
        public static void SetSistemaGestor(String sistemaGestor)
        {
            if (!String.IsNullOrEmpty(sistemaGestor))
            {
                AppConfig.Ambiente.SistemaGestor = EnumUtils.GetEnumByName<Veltatec.Integrator.Lib.Enums.ApplicationType>(sistemaGestor);
            }
        }

        /// <summary>
        /// A null value leaves the current setting unchanged.
        /// </summary>
        public static void SetSistemaGestor(Veltatec.Integrator.Lib.Enums.ApplicationType? sistemaGestor)
        {
            if (sistemaGestor.HasValue)
            {
                AppConfig.Ambiente.SistemaGestor = sistemaGestor.Value;
            }
        }
        #endregion
        /// <summary>
        /// Plays the embedded "product not found" sound. Any failure loading or playing it falls
        /// back to the system beep.
        /// </summary>
        private static void PlayProdutoNaoLocalizado()
        {
            try
            {
                using (Stream stream = PdvResourceUtils.GetProdutoNaoLocalizado())
                using (SoundPlayer player = new SoundPlayer(stream))
                {
                    player.Play();
                }
            }
            catch
            {
                //Fallback to system beep
                ControlUtils.Beep();
            }
        }

    }
}
