/*
 * First entry step of the terminal's order flow: the typed word is read as a comanda id and looked
 * up, and on success NextPasso moves to EmbalagemPasso carrying that comanda. Each failure writes
 * a two-line message on the display, waits SleepTime and returns false; PrevPasso simply starts
 * over with a fresh ComandaPasso.
 */
using Veltatec.Terminal.Gertec.Classes.Contract;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.Recursos.TerminalComandaGertec.Classes.Contract;
using PelnoDex.Web.Recursos.TerminalComandaGertec.Classes.Servidor;
using System;
using System.Threading;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using Veltatec.Data;

namespace PelnoDex.Web.Recursos.TerminalComandaGertec.Classes
{
    public class ComandaPasso : PassoVeltatec
    {
        public ComandaVW Comanda { get; set; }

        public ComandaPasso(MicroTerminalVeltatec microTerminal) : base(microTerminal)
        {
            // Pause in milliseconds after each message written by this step.
            base.SleepTime = 700;
        }

        public override Veltatec.Terminal.Gertec.Classes.Contract.Passo NextPasso(string palavra)
        {
            try
            {
                // The comanda found by DoPasso is handed on, since each step is a new object.
                var passo = new EmbalagemPasso(MicroTerminal);
                passo.Comanda = this.Comanda;
                return passo;
            }
            catch
            {
                throw;
            }
        }

        public override Veltatec.Terminal.Gertec.Classes.Contract.Passo PrevPasso(string palavra)
        {
            try
            {
                // Going back does not keep the current comanda; the new step starts empty.
                var passo = new ComandaPasso(MicroTerminal);
                return passo;
            }
            catch
            {
                throw;
            }
        }

        public override bool DoPasso(string palavra)
        {
            try
            {
                // The check and the conversion use MicroTerminal.Palavra, not the palavra
                // argument; an empty word falls through to COMANDA INVALIDA.
                if (MicroTerminal.Palavra.Length > 0)
                {
                    // Text that makes the conversion throw becomes -1 and is still looked up, so
                    // it ends in NAO CADASTRADA unless a comanda with id -1 exists.
                    var mesaId = -1;
                    try
                    {
                        mesaId = ConvertibleUtils.ToInteger(MicroTerminal.Palavra);
                    }
                    catch
                    {
                        mesaId = -1;
                    }

                    using (var entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                    {
                        var comanda = new ComandaVW();
                        // Loads the comanda with its atendimento id, company id and state. The
                        // result replaces Comanda before the null check, so a failed lookup also
                        // clears the previous value.
                        this.Comanda = EntityUtils.GetEntityByCriteria(comanda,
                            ExpressionList.New(() => comanda.Id, () => comanda.Atendimento.Id, () => comanda.Atendimento.Empresa.Id, () => comanda.Atendimento.Estado),
                            DetachedCriteria.New(() => comanda.Id == mesaId));

                        if (Comanda == null)
                        {
                            MicroTerminal.LimparDisplay();
                            String line = "     COMANDA";
                            MicroTerminal.EscreverDisplay(line);
                            line = "     NAO CADASTRADA!!!";
                            MicroTerminal.FeedLine();
                            MicroTerminal.EscreverDisplay(line);
                            Thread.Sleep(SleepTime);
                            return false;
                        }
                    }

                    // A comanda with no atendimento is still accepted: NOVO ATENDIMENTO is shown
                    // and true is returned, so the flow continues with that comanda.
                    AtendimentoVO atendimento = this.Comanda?.Atendimento;
                    if (atendimento == null)
                    {
                        MicroTerminal.LimparDisplay();
                        String line = "     NOVO";
                        MicroTerminal.EscreverDisplay(line);
                        line = "     ATENDIMENTO!!!";
                        MicroTerminal.FeedLine();
                        MicroTerminal.EscreverDisplay(line);
                        Thread.Sleep(SleepTime);
                    }

                    return true;
                }
                MicroTerminal.LimparDisplay();
                String line1 = "     COMANDA";
                MicroTerminal.EscreverDisplay(line1);
                line1 = "     INVALIDA!!!";
                MicroTerminal.FeedLine();
                MicroTerminal.EscreverDisplay(line1);
                Thread.Sleep(SleepTime);
                return false;
            }
            catch
            {
                throw;
            }
        }

        public override void PrintTerminal(int terminalId)
        {
            try
            {
                MicroTerminal.LimparDisplay();
                String line = "Comanda:";
                MicroTerminal.EscreverDisplay(line);
            }
            catch
            {
                throw;
            }
        }
    }
}
