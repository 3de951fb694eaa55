using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Sistema;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// The payment panel (PanelMenuPagamento) of the main form as the operator uses it: the sale at
    /// the payment, a means' button pressed, and the forms that open filled in and confirmed.
    /// </summary>
    public static class Painel
    {
        /// <summary>
        /// The means' button pressed (its form opened, as Button_Click does); each form that opens is given to <paramref name="preencher"/>, which
        /// fills it and answers true, and is then confirmed. Any other form that opens (a warning) is
        /// closed, and its text is returned.
        /// </summary>
        public static List<string> Pagar(VendaVO venda, string meio, Func<Form, bool> preencher)
        {
            var frmMain = Tela.Principal();
            var painel = typeof(FrmMain).GetProperty("PanelMenuPagamento", Tela.Privado).GetValue(frmMain);
            var avisos = new List<string>();
            Global.Venda = venda;
            Global.EstadoVenda = OpenAC.Net.TEF.EstadoVenda.Pagamento;
            // The warnings' closer of the other tests would close the payment forms too.
            var confirmador = (Timer)typeof(Tela).GetField("confirmador", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Tela.NaTela(() =>
            {
                confirmador?.Stop();
                var preenchidos = new HashSet<Form>();
                var operador = new Timer { Interval = 200 };
                operador.Tick += (s, e) =>
                {
                    Form aberto = null;
                    foreach (Form form in Application.OpenForms)
                        if (form.Modal && form != frmMain)
                            aberto = form;
                    if (aberto == null)
                        return;
                    // The mask a form shows while its task runs (RunTask) closes itself when the task ends.
                    if (aberto.GetType().Name == "MaskedDialog")
                        return;
                    // A form filled and confirmed that is still open was not accepted: given up.
                    if (!preenchidos.Add(aberto))
                    {
                        aberto.Close();
                        return;
                    }
                    // Done after the tick, so that the forms this one opens are seen by the next ticks.
                    aberto.BeginInvoke((Action)(() =>
                    {
                        if (preencher(aberto))
                        {
                            ((Button)aberto.GetType().GetProperty("BtnConfirmar").GetValue(aberto)).PerformClick();
                            return;
                        }
                        avisos.Add(aberto.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(aberto) as string ?? aberto.Text);
                        aberto.Close();
                    }));
                };
                operador.Start();
                try
                {
                    // Button_Click: the means' form, shown and its payment recorded by the panel.
                    var getFrm = painel.GetType().GetMethod("GetFrmPagamento", BindingFlags.NonPublic | BindingFlags.Static);
                    var frmPagamento = getFrm.Invoke(null, new[] { Enum.Parse(getFrm.GetParameters()[0].ParameterType, meio), null });
                    painel.GetType().GetMethod("CarregarFrmPagamento", Tela.Privado, null, new[] { typeof(PelnoDex.PDV.Forms.Pagamento.FrmPagamento) }, null).Invoke(painel, new[] { frmPagamento });
                }
                finally
                {
                    operador.Stop();
                    confirmador?.Start();
                }
            });
            return avisos;
        }

        /// <summary>A private control of a form, by its field name.</summary>
        public static T Campo<T>(Form form, string nome) where T : Control
        {
            for (var tipo = form.GetType(); tipo != null; tipo = tipo.BaseType)
            {
                var campo = tipo.GetField(nome, Tela.Privado);
                if (campo != null)
                    return (T)campo.GetValue(form);
            }
            throw new MissingFieldException(form.GetType().Name, nome);
        }
    }
}
