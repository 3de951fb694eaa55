/*
 * Two-tab page that produces release codes and logs each one. The month tab checks the user and
 * the chosen client, then builds two counter-passwords from a typed password and the last digit of
 * the client's CPF/CNPJ. It saves an encrypted record and shows both values. The serial tab runs
 * the same client checks, derives a code from a serial, logs it and shows it. Both handlers repeat
 * the GetActLikeAChampz gate that Page_Load runs, and the GetIfYouJustCould flag decides whether
 * several failed checks only warn or stop the release.
 */
using System;

using Ext.Net;

using PelnoDex.Web.Gui.Master.Pages;

using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Operacoes.Cliente;

using PelnoDex.Business.Preferencias.Usuario.Cadastro.Cliente;
using PelnoDex.Business.Preferencias.Sistema.Liberacao;

using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Calsalio;

using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;

using PelnoDex.Web.UI.Utils;

using Veltatec.Base.Utils;
using Veltatec.Data.Utils;

using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Sistema.Liberacao
{
    public partial class FrmLiberacaoSafe : Gui.Web.Pages.WPGenerica
    {
        override protected void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // A single ClienteVW instance serves as the data column for both search fields.
                // This setup sits outside the IsPostBack test, so the DirectEvent handlers are
                // attached again on every request, which server-side event handlers need before
                // events are dispatched.
                ClienteVW clienteVw = new ClienteVW();
                txtClienteLiberacao.SetDataColumn(() => clienteVw);
                txtClienteLiberacao.DefaultTextControl = txtClienteLiberacaoDescricao;
                txtClienteLiberacao.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
                txtClienteLiberacao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtClienteLiberacao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtClienteSerial.SetDataColumn(() => clienteVw);
                txtClienteSerial.DefaultTextControl = txtClienteSerialDescricao;
                txtClienteSerial.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
                txtClienteSerial.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtClienteSerial.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                if (!IsPostBack)
                {
                    mesPanel.Title = "Liberação Mês";
                    serialPanel.Title = "Liberação Serial";

                    UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
                    // When this returns false the page shows "Negado" and destroys its parent
                    // container. Each button handler runs the same test again, so removing this
                    // check alone does not open the actions.
                    bool hasphoto = PreferenciaUsuarioLiberacaoBusiness.GetActLikeAChampz(PageUtils.GetEmpresaLogada(Page), usuario);

                    if (!hasphoto)
                    {
                        ControlUtils.ShowMessageBox("Negado");
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                    }
                }
            }
            catch (Exception exception)
            {
                // Setup errors are shown as an application error instead of escaping the page.
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Runs the permission gate, resolves the client or a typed document, applies the client
        /// checks, then derives, saves and displays the counter-passwords. Any exception in these
        /// steps ends in the catch, and no code is shown.
        /// </summary>
        protected void btnConfirmarLiberacao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
                // liber turns the region, blocked and debt checks into warnings. When no client is
                // picked it also allows a release from a typed document alone.
                bool liber = PreferenciaUsuarioLiberacaoBusiness.GetIfYouJustCould(PageUtils.GetEmpresaLogada(Page), usuario);

                bool hasphoto = PreferenciaUsuarioLiberacaoBusiness.GetActLikeAChampz(PageUtils.GetEmpresaLogada(Page), usuario);

                if (!hasphoto)
                {
                    ControlUtils.ShowApplicationError("Sem permissão para liberar.");
                    ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                    return;
                }

                // Only digits of the typed CPF/CNPJ are kept. This value is used only when no
                // client is picked, because a picked client's own document replaces it.
                string cpfCnpj = StringUtils.OnlyNumericChars(txtCnpj.Text);

                ClienteVO cliente = txtClienteLiberacao.GetEntity<ClienteVO>();

                // With no client, the release goes ahead only when liber is true and a document
                // was typed.
                if (cliente == null)
                {
                    if (!liber)
                    {
                        ControlUtils.ShowMessageBox("Cliente inválido.");
                        return;
                    }

                    if (StringUtils.IsEmpty(cpfCnpj))
                    {
                        ControlUtils.ShowMessageBox("Escolha um cliente válido ou insira um CNPJ.");
                        return;
                    }
                }
                else
                {
                    cpfCnpj = cliente.Pessoa.CpfCnpj;

                    // The route restriction stops the release even when liber is true, whenever
                    // either route is missing or the two route IDs differ.
                    if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRota(PageUtils.GetEmpresaLogada(Page), usuario))
                    {
                        ClienteRotaVO rota = PreferenciaUsuarioClienteBusiness.GetUsuarioRota(PageUtils.GetEmpresaLogada(Page), usuario);

                        if (cliente.Rota == null || rota == null || !cliente.Rota.Id.Equals(rota.Id))
                        {
                            ControlUtils.ShowMessageBox("Cliente fora dos limites da Rota deste Usuário.");
                            return;
                        }
                    }

                    // From here each failed check shows its message but continues when liber is
                    // true, so several messages can appear before the codes are produced.
                    if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRegiao(PageUtils.GetEmpresaLogada(Page), usuario))
                    {
                        ClienteRegiaoVO regiao = PreferenciaUsuarioClienteBusiness.GetUsuarioRegiao(PageUtils.GetEmpresaLogada(Page), usuario);

                        if (cliente.Regiao == null || regiao == null || !cliente.Regiao.Id.Equals(regiao.Id))
                        {
                            ControlUtils.ShowMessageBox("Cliente fora dos limites da Região deste Usuário.");

                            if (!liber)
                            {
                                return;
                            }
                        }
                    }

                    if (ClienteOperacaoBusiness.IsBloqueado(cliente))
                    {
                        ControlUtils.ShowMessageBox("Cliente bloqueado.");

                        if (!liber)
                        {
                            return;
                        }
                    }

                    // Any positive balance counts as an open debt, and zero passes.
                    if (ClienteBusiness.GetSaldoDevedor(cliente) > 0)
                    {
                        ControlUtils.ShowMessageBox("Cliente não pode ser liberado, verifique suas pendências.");

                        if (!liber)
                        {
                            return;
                        }
                    }
                }

                // The last character of the trimmed document becomes the multiplier digit: a
                // document ending in 5 gives 5.
                int ultimoDigito = ConvertibleUtils.ToInteger(StringUtils.Right(cpfCnpj.Trim(), 1));
                string senha = StringUtils.OnlyNumericChars(txtSenha.Text.Trim());
                // Both variants come from the same password and digit, but only the first is
                // stored in the record, as its ContraSenha.
                string senhaClienteEncrypt = FormaterUtils.FormatString(ContraSenhaSafe(senha, ultimoDigito));
                string senhaClienteEncrypt2017 = FormaterUtils.FormatString(ContraSenhaSafe2017(senha, ultimoDigito));

                var dataHoraAgora = DateTime.Now;

                // usuario is replaced by the FillEntity result before it is attached to the
                // record.
                usuario = usuario.FillEntity();

                LiberacaoSafeVO liberacaoSafe = new LiberacaoSafeVO();
                // The password, counter-password and login are stored encrypted. CpfCnpj is stored
                // as is, and Cliente may be null when liber allowed a release without a client.
                liberacaoSafe.Senha = EncryptUtils.Encrypt(senha);
                liberacaoSafe.ContraSenha = EncryptUtils.Encrypt(senhaClienteEncrypt);
                liberacaoSafe.Data = dataHoraAgora;
                liberacaoSafe.Usuario = usuario;
                liberacaoSafe.UsuarioLogin = EncryptUtils.Encrypt(usuario.Login);
                liberacaoSafe.Cliente = cliente;
                liberacaoSafe.CpfCnpj = cpfCnpj;

                // The record is saved before the codes reach the text boxes, so a failed save
                // shows an error and no code.
                EntityUtils.SaveSingleOperation(liberacaoSafe);

                txtContraSenha.Text = senhaClienteEncrypt;
                txtContraSenha2017.Text = senhaClienteEncrypt2017;
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Uses the same gate and client checks as the month release, with two differences: there
        /// is no document field, and a missing client needs only liber to be true.
        /// </summary>
        protected void btnConfirmarSerial_Click(object sender, DirectEventArgs e)
        {
            try
            {
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
                bool liber = PreferenciaUsuarioLiberacaoBusiness.GetIfYouJustCould(PageUtils.GetEmpresaLogada(Page), usuario);

                bool hasphoto = PreferenciaUsuarioLiberacaoBusiness.GetActLikeAChampz(PageUtils.GetEmpresaLogada(Page), usuario);

                if (!hasphoto)
                {
                    ControlUtils.ShowApplicationError("Nope.");
                    ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                    return;
                }

                ClienteVO cliente = txtClienteSerial.GetEntity<ClienteVO>();

                if (cliente == null)
                {
                    if (!liber)
                    {
                        ControlUtils.ShowMessageBox("Cliente inválido.");
                        return;
                    }
                }
                else
                {
                    if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRota(PageUtils.GetEmpresaLogada(Page), usuario))
                    {
                        ClienteRotaVO rota = PreferenciaUsuarioClienteBusiness.GetUsuarioRota(PageUtils.GetEmpresaLogada(Page), usuario);

                        if (cliente.Rota == null || rota == null || !cliente.Rota.Id.Equals(rota.Id))
                        {
                            ControlUtils.ShowMessageBox("Cliente fora dos limites da Rota deste Usuário.");
                            return;
                        }
                    }

                    if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRegiao(PageUtils.GetEmpresaLogada(Page), usuario))
                    {
                        ClienteRegiaoVO regiao = PreferenciaUsuarioClienteBusiness.GetUsuarioRegiao(PageUtils.GetEmpresaLogada(Page), usuario);

                        if (cliente.Regiao == null || regiao == null || !cliente.Regiao.Id.Equals(regiao.Id))
                        {
                            ControlUtils.ShowMessageBox("Cliente fora dos limites da Região deste Usuário.");

                            if (!liber)
                            {
                                return;
                            }
                        }
                    }

                    if (ClienteOperacaoBusiness.IsBloqueado(cliente))
                    {
                        ControlUtils.ShowMessageBox("Cliente bloqueado.");

                        if (!liber)
                        {
                            return;
                        }
                    }

                    if (ClienteBusiness.GetSaldoDevedor(cliente) > 0)
                    {
                        ControlUtils.ShowMessageBox("Cliente não pode ser liberado, verifique suas pendências.");

                        if (!liber)
                        {
                            return;
                        }
                    }
                }

                // The serial is reduced to letters and digits before it is derived and saved.
                string serialFinal = StringUtils.OnlyAlphaNumericChars(txtSerial.Text.Trim());

                string codCliente = SerialSafe(serialFinal);

                var dataHoraAgora = DateTime.Now;

                usuario = usuario.FillEntity();

                SerialSafeVO serialSafeVO = new SerialSafeVO();
                serialSafeVO.Serial = EncryptUtils.Encrypt(serialFinal);
                serialSafeVO.ContraSerial = EncryptUtils.Encrypt(codCliente);
                serialSafeVO.Data = dataHoraAgora;
                serialSafeVO.Usuario = usuario;
                serialSafeVO.UsuarioLogin = EncryptUtils.Encrypt(usuario.Login);
                serialSafeVO.Cliente = cliente;
                // The null-conditional chain covers the case where liber let the release go ahead
                // with no client.
                serialSafeVO.CpfCnpj = cliente?.Pessoa?.CpfCnpj;

                EntityUtils.SaveSingleOperation(serialSafeVO);
                // The displayed code is computed again from the raw text rather than reusing
                // codCliente. SerialSafe applies the same character filter itself.
                txtSerialLiberacao.Text = SerialSafe(txtSerial.Text);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Reverses the password's characters, parses the result as a decimal and multiplies it by
        /// the digit. Password "1234" with digit 7 becomes 4321 × 7 = 30247. Leading zeros are lost
        /// after reversal, so "1200" becomes 21.
        /// </summary>
        protected decimal ContraSenhaSafe(string sSenha, int i)
        {
            string ssenha = "";
            // A digit of 0 would zero the result and 1 would return the reversed password
            // unchanged, so both are raised to 2.
            if (i == 0 || i == 1)
            {
                i = 2;
            }
            for (int w = sSenha.Length - 1; w >= 0; w--)
            {
                ssenha += sSenha.Substring(w, 1);
            }

            ssenha = FormaterUtils.FormatString(ConvertibleUtils.ToDecimal(ssenha) * i);

            return ConvertibleUtils.ToDecimal(ssenha);
        }

        /// <summary>
        /// Uses the same reversal as ContraSenhaSafe, but the multiplier is (i × 16) + i, that is
        /// 17 × i. With digit 7 the multiplier is 119, so "1234" gives 4321 × 119 = 514199. Digits
        /// 0 and 1 become 2, so the multiplier is 34.
        /// </summary>
        protected decimal ContraSenhaSafe2017(string sSenha, int i)
        {
            string ssenha = "";
            if (i == 0 || i == 1)
            {
                i = 2;
            }
            for (int w = sSenha.Length - 1; w >= 0; w--)
            {
                ssenha += sSenha.Substring(w, 1);
            }

            ssenha = FormaterUtils.FormatString(ConvertibleUtils.ToDecimal(ssenha) * ((i * 16) + i));

            return ConvertibleUtils.ToDecimal(ssenha);
        }

        /// <summary>
        /// Builds a 14-character code from a serial. Fewer than 29 characters are regrouped into a
        /// 4.3.3.3.3/4-3 layout of 29 characters using the first 23, and an input under 23
        /// characters throws from Substring. An input of 29 or more is read at the same positions
        /// without regrouping. The first code part is the first group reversed plus the last three
        /// characters, for example 4321 + 567 = 4888. The second is the four characters after '/',
        /// reversed and doubled, plus the second group. Each part is padded to five digits and
        /// followed by the four-digit codCliente, which is 0000 by default.
        /// </summary>
        protected string SerialSafe(string serialCliente, string codCliente = null)
        {
            int w;
            string[] valido = new string[23];
            string[] passoFinal = new string[4];

            // An empty serial throws here, before any parsing.
            if (StringUtils.IsEmpty(serialCliente))
            {
                throw new Exception("Serial do cliente é nulo.");
            }

            serialCliente = StringUtils.OnlyAlphaNumericChars(serialCliente);

            if (StringUtils.IsEmpty(codCliente))
            {
                codCliente = "0000";
            }

            string validade = serialCliente;

            if (validade.Length < 29)
            {
                for (w = 0; w <= 22; w++)
                {
                    valido[w] = validade.Substring(w, 1);
                }

                validade = valido[0] + valido[1] + valido[2] + valido[3]
                    + "." +
                    valido[4] + valido[5] + valido[6]
                    + "." +
                    valido[7] + valido[8] + valido[9]
                    + "." +
                    valido[10] + valido[11] + valido[12]
                    + "." +
                    valido[13] + valido[14] + valido[15]
                    + "/" +
                    valido[16] + valido[17] + valido[18] + valido[19]
                    + "-" +
                    valido[20] + valido[21] + valido[22];
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder(validade);

            // Writing back every index from 0 to 28 requires at least 29 characters, or the
            // StringBuilder indexer throws.
            for (w = 0; w <= 28; w++)
            {
                sb[w] = Convert.ToChar(validade.Substring(w, 1));
            }

            validade = sb.ToString();

            passoFinal[0] = FormaterUtils.FormatString(validade[3])
                + FormaterUtils.FormatString(validade[2])
                + FormaterUtils.FormatString(validade[1])
                + FormaterUtils.FormatString(validade[0]);

            passoFinal[1] = FormaterUtils.FormatString(
                ConvertibleUtils.ToDecimal(FormaterUtils.FormatString(passoFinal[0]))
                + ConvertibleUtils.ToDecimal(FormaterUtils.FormatString(validade[26])
                + FormaterUtils.FormatString(validade[27])
                + FormaterUtils.FormatString(validade[28])));

            passoFinal[2] = FormaterUtils.FormatString(
                ConvertibleUtils.ToDecimal(FormaterUtils.FormatString(validade[24])
                + FormaterUtils.FormatString(validade[23])
                + FormaterUtils.FormatString(validade[22])
                + FormaterUtils.FormatString(validade[21])) * 2
                + ConvertibleUtils.ToDecimal(FormaterUtils.FormatString(validade[5])
                + FormaterUtils.FormatString(validade[6])
                + FormaterUtils.FormatString(validade[7])));

            passoFinal[3] = FormaterUtils.FormatString(
                FormaterUtils.FormatString("{0:0000}",
                FormaterUtils.FormatString(codCliente)));

            // With digit-only input, part one is at most 9999 + 999 and part two at most 9999 × 2
            // + 999, so the {0:00000} padding always yields five digits each.
            string codcnpjcpf = FormaterUtils.FormatString("{0:00000}", ConvertibleUtils.ToDecimal(passoFinal[1]))
                + FormaterUtils.FormatString("{0:00000}", ConvertibleUtils.ToDecimal(passoFinal[2]));

            // Group separators and the '-' added here are removed by the final alphanumeric
            // filter, leaving 10 digits plus the four-digit suffix.
            codcnpjcpf = FormaterUtils.FormatString("{0:0,000,000,000}", ConvertibleUtils.ToDecimal(codcnpjcpf));

            codcnpjcpf += "-" + FormaterUtils.FormatString("{0:0000}", ConvertibleUtils.ToDecimal(passoFinal[3]));

            return StringUtils.OnlyAlphaNumericChars(codcnpjcpf);
        }

        /// <summary>
        /// Hides the base Master with a typed cast, which throws if the page's master is of another
        /// type.
        /// </summary>
        public new WMGenericBase Master { get { return (WMGenericBase)base.Master; } }
    }
}
