using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// A dialog the program opens over the main form, worked as the operator works it.
    /// </summary>
    public static class Dialogo
    {
        /// <summary>
        /// Runs abrir on the form's thread (as the key that opens the dialog) and hands each modal
        /// form that comes on top to operar; the messages shown meanwhile are answered OK and their
        /// texts returned (those sim picks answered Yes). Tela's answering of warnings waits meanwhile, as it would close the
        /// dialog too.
        /// </summary>
        public static List<string> Operar(Action abrir, Action<Form> operar, Func<string, bool> sim = null)
        {
            var mensagens = new List<string>();
            var operados = new HashSet<Form>();
            ExceptionDispatchInfo erro = null;
            Tela.NaTela(() =>
            {
                // Two timers: Mono's WinForms does not tick a timer again while its tick runs, and
                // the dialog's steps show messages of their own.
                using (var dialogos = new Timer { Interval = 200 })
                using (var avisos = new Timer { Interval = 200 })
                {
                    dialogos.Tick += (s, e) =>
                    {
                        var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !EMensagem(f));
                        if (form == null || !operados.Add(form))
                            return;
                        try
                        {
                            operar(form);
                        }
                        catch (Exception ex)
                        {
                            erro = erro ?? ExceptionDispatchInfo.Capture(ex);
                            form.Close();
                        }
                    };
                    avisos.Tick += (s, e) =>
                    {
                        foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && EMensagem(f)).ToList())
                        {
                            mensagens.Add(Texto(form));
                            // A question answered Yes (sim), as the operator would.
                            if (sim?.Invoke(Texto(form)) == true)
                                form.DialogResult = DialogResult.Yes;
                            else
                                form.Close();
                        }
                    };
                    var confirmador = (Timer)typeof(Tela).GetField("confirmador", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    confirmador?.Stop();
                    dialogos.Start();
                    avisos.Start();
                    try
                    {
                        abrir();
                    }
                    finally
                    {
                        confirmador?.Start();
                    }
                }
            });
            if (erro != null)
                erro.Throw();
            return mensagens;
        }

        static bool EMensagem(Form form) => form.GetType().Name == "MessageBoxForm";

        /// <summary>
        /// The text of a message box of Mono's WinForms.
        /// </summary>
        static string Texto(Form mensagem) =>
            mensagem.GetType().GetField("msgbox_text", Tela.Privado)?.GetValue(mensagem) as string ?? mensagem.Text;

        /// <summary>
        /// A private field of a form (its controls).
        /// </summary>
        public static T Campo<T>(Form form, string nome)
        {
            for (var tipo = form.GetType(); tipo != null; tipo = tipo.BaseType)
            {
                var campo = tipo.GetField(nome, Tela.Privado | BindingFlags.DeclaredOnly);
                if (campo != null)
                    return (T)campo.GetValue(form);
            }
            throw new MissingFieldException(form.GetType().Name, nome);
        }

        /// <summary>
        /// A private method of a form or of its base forms, as its buttons and keys run it.
        /// </summary>
        public static object Chamar(Form form, string nome, params object[] args)
        {
            for (var tipo = form.GetType(); tipo != null; tipo = tipo.BaseType)
            {
                var metodo = tipo.GetMethod(nome, Tela.Privado | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (metodo != null)
                    return metodo.Invoke(form, args);
            }
            throw new MissingMethodException(form.GetType().Name, nome);
        }
    }
}
