/*
 * Provides a base integrator whose virtual members all throw NotSupportedException until a
 * subclass overrides them, and a factory that picks the concrete integrator for the configured
 * management system and points it at the configured database. The base class does hold one working
 * routine: a supervisor password prompt loop. That loop relies on the protected single-argument
 * ValidarSupervisor, which subclasses such as PelnoDexIntegrator implement. Technology classes
 * such as EZTech get their IAplicacao from the factory and call SalvarAbastecimento for each
 * delivery they read.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Veltatec.Bombas.Monitor.Args;
using Veltatec.Bombas.Monitor.Config;
using Veltatec.Bombas.Monitor.Helpers;
using Veltatec.Integrator.Lib.Enums;
using Veltatec.Win.UI.Utils;

namespace Veltatec.Bombas.Monitor.Integrator.AplicacaoIntegrator
{
    public class Aplicacao : IAplicacao
    {
        public virtual bool SalvarAbastecimento(LeituraAbastecimentoEventArgs args)
        {
            throw new NotSupportedException();
        }

        public virtual void SalvarIdentificador(double frentistaId, string cartaoId, string registroId)
        {
            throw new NotSupportedException();
        }

        public virtual bool ChecarSeAbastecimentoExiste(string numeroRegistro, string bico, decimal volumeTotal, decimal encerrante, DateTime data)
        {
            throw new NotSupportedException();
        }

        public virtual DataTable GetBicos()
        {
            throw new NotSupportedException();
        }

        public virtual DataTable GetFrentistas()
        {
            throw new NotSupportedException();
        }

        public virtual DataTable GetAbastecimentos()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Loops until the password is accepted (true) or the dialog is closed with anything other
        /// than OK (false). Each rejected attempt shows a warning and then prompts again.
        /// </summary>
        public bool ValidarSupervisor(IWin32Window owner, string titulo)
        {
            while (true) {
                string senha = "";
                System.Windows.Forms.DialogResult inputBoxResult = Veltatec.Win.UI.Utils.ControlUtils.InputBox(owner, titulo, "Senha do Supervisor", '*', ref senha);
                if (inputBoxResult != DialogResult.OK) {
                    return false;
                }

                // This passes only for a non-empty password that the protected overload accepts.
                // An empty password is rejected without reaching the database check, because the
                // || short-circuits.
                if (!(string.IsNullOrEmpty(senha) || !ValidarSupervisor(senha))) {
                    break;
                }

                MessageBox.Show(owner, "Autenticação inválida.", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return true;
        }

        public virtual void TestarConexao()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This throws in the base class, so the prompt loop above only works on subclasses that
        /// override it.
        /// </summary>
        protected virtual bool ValidarSupervisor(string senha)
        {
            throw new NotSupportedException();
        }
    }

    public static class AplicacaoFactory
    {
        /// <summary>
        /// Any ApplicationType outside the three listed cases throws InvalidOperationException
        /// before any database setup runs.
        /// </summary>
        public static IAplicacao CreateIntegrator(ApplicationType aplicacao)
        {
            IAplicacao integrator;
            switch (aplicacao) {
                case ApplicationType.Safe: {
                        integrator = new SafeIntegrator();
                        break;
                    }
                case ApplicationType.PelnoDex: {
                        integrator = new PelnoDexIntegrator();
                        break;
                    }
                case ApplicationType.Pdv: {
                        integrator = new PdvIntegrator();
                        break;
                    }
                default: {
                        throw new System.InvalidOperationException(string.Format("Sistema Gestor '{0}' não suportado.", aplicacao));
                    }
            }
            // InvalidOperationException from the database setup passes through unchanged. Any
            // other failure becomes an XmlException whose message starts with the database-setup
            // text, so callers can tell the two apart by type.
            try {
                DatabaseHelper.ConfigureDatabase(integrator, Preferences.ServerName, Preferences.DataBaseName);
            } catch (System.InvalidOperationException) {
                throw;
            } catch (Exception e) {
                throw new System.Xml.XmlException("Falha ao configurar banco de dados:" + System.Environment.NewLine + e.Message);
            }
            return integrator;
        }
    }
}
