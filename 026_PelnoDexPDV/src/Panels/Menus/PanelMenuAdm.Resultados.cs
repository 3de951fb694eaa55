using System;
using PelnoDex.PDV.BusinessResult;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Gui.Panels;

namespace PelnoDex.PDV.Panels.Menus
{
    public partial class PanelMenuAdm : PanelGenericoVenda
    {
        /// <summary>
        /// Outcome of a withdrawal or a float: done, and the message when its receipt failed.
        /// </summary>
        private sealed class EfetuaSangriaSuprimentoResullt
        {
            public bool IsOk { get; set; }
            public string Mensagem { get; set; }
        }

        /// <summary>
        /// Counts of a resend of a period's sales, and the failure that stopped it.
        /// </summary>
        private sealed class ReenvioVendaPorPeriodoResult
        {
            public int TotalVendas { get; set; }
            public int TotalEnviadas { get; set; }
            public int TotalFalhas { get; set; }
            public Exception Exception { get; set; }
        }

        /// <summary>
        /// A card-terminal admin answer (a phone top-up) with the till opening it is booked on.
        /// </summary>
        private sealed class TefAdmArgs
        {
            public TefAdmArgs(RespostaTefAdmResult respostaTefAdm, FinanceiroRegistradoraAberturaVO abertura)
            {
                RespostaTefAdm = respostaTefAdm;
                Abertura = abertura;
            }

            public RespostaTefAdmResult RespostaTefAdm { get; }
            public FinanceiroRegistradoraAberturaVO Abertura { get; }
        }
    }
}
