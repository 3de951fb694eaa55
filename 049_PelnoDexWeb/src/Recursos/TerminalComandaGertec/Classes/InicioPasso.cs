/*
 * Entry step of the terminal flow: it is ready from creation, accepts any word, writes nothing,
 * and leads to ComandaPasso whether moving forward or back.
 */
using Veltatec.Terminal.Gertec.Classes.Contract;
using PelnoDex.Web.Recursos.TerminalComandaGertec.Classes.Contract;
using PelnoDex.Web.Recursos.TerminalComandaGertec.Classes.Servidor;

namespace PelnoDex.Web.Recursos.TerminalComandaGertec.Classes
{
    public class InicioPasso : PassoVeltatec
    {
        public InicioPasso(MicroTerminalVeltatec microTerminal) : base(microTerminal)
        {
            base.IsReady = true;
        }

        public override bool DoPasso(string palavra)
        {
            // Any word, even an empty one, succeeds, so the first entry always advances.
            return true;
        }

        public override Veltatec.Terminal.Gertec.Classes.Contract.Passo NextPasso(string palavra)
        {
            var passo = new ComandaPasso(MicroTerminal);
            return passo;
        }

        public override Veltatec.Terminal.Gertec.Classes.Contract.Passo PrevPasso(string palavra)
        {
            var passo = new ComandaPasso(MicroTerminal);
            return passo;
        }

        public override void PrintTerminal(int terminalId)
        {
        }
    }
}
