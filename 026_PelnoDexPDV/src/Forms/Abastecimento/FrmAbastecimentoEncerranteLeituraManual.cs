/*
 * Collects one totaliser reading per pump nozzle in a modal dialog and returns them keyed by
 * nozzle Id. EfetuarLeituraInicial and EfetuarLeituraFinal both go through EfetuarLeitura, which
 * builds the form with its private constructor. That constructor uses one shared entity manager to
 * look up each nozzle's last reading through GetUltimoEncerrante and makes a row from it.
 * Confirming refuses negative readings and otherwise closes with OK, and only then are the
 * readings read back from the rows. A false result means the dialog was cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Business.Operacoes.Abastecimento;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Abastecimento;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Gui.UserControls;

namespace PelnoDex.PDV.Forms.Abastecimento
{
    /// <summary>
    /// The pump totaliser readings taken at the till's opening (from the last closing's readings)
    /// or closing (from the last dispensing of the session, else its opening reading): one row per
    /// nozzle, editable only where the configuration allows changing them.
    /// </summary>
    public class FrmAbastecimentoEncerranteLeituraManual : FrmDialogConfirm
    {
        /// <summary>
        /// Decides in GetUltimoEncerrante which session gives the starting reading; the
        /// parameterless constructor leaves it at the enum's default.
        /// </summary>
        private readonly TipoLeitura tipoLeitura;
        /// <summary>
        /// The rows are kept in nozzle order, shown in pnlBicos and read back by EfetuarLeitura
        /// after OK.
        /// </summary>
        private readonly List<UcAbastecimentoEncerranteLeituraManual> linhas = new List<UcAbastecimentoEncerranteLeituraManual>();
        private Panel pnlBicos;
        private System.ComponentModel.IContainer components = null;

        public static bool EfetuarLeituraInicial(IWin32Window owner, IList<AbastecimentoBicoVO> bicos, out IDictionary<double, decimal> leituras)
            => EfetuarLeitura(owner, TipoLeitura.Inicial, bicos, out leituras);

        public static bool EfetuarLeituraFinal(IWin32Window owner, IList<AbastecimentoBicoVO> bicos, out IDictionary<double, decimal> leituras)
            => EfetuarLeitura(owner, TipoLeitura.Final, bicos, out leituras);

        private static bool EfetuarLeitura(IWin32Window owner, TipoLeitura tipoLeitura, IList<AbastecimentoBicoVO> bicos, out IDictionary<double, decimal> leituras)
        {
            // An out parameter must be set on every path, so a cancelled dialog still hands back
            // an empty dictionary along with false.
            leituras = new Dictionary<double, decimal>();
            // Without nozzles there is nothing to read.
            if (bicos == null || bicos.Count == 0)
            {
                return true;
            }

            using (var frm = new FrmAbastecimentoEncerranteLeituraManual(tipoLeitura, bicos))
            {
                if (frm.ShowDialog(owner) != DialogResult.OK)
                {
                    return false;
                }

                // ToDictionary throws on a repeated key, so bicos must list each nozzle Id once;
                // the rows are read here while the form is not yet disposed.
                leituras = frm.linhas.ToDictionary(l => l.Bico.Id, l => l.Encerrante);
                return true;
            }
        }

        public FrmAbastecimentoEncerranteLeituraManual()
        {
            InitializeComponent();
        }

        private FrmAbastecimentoEncerranteLeituraManual(TipoLeitura tipoLeitura, IList<AbastecimentoBicoVO> bicos)
            : this()
        {
            this.tipoLeitura = tipoLeitura;
            Title = $"Encerrantes - {tipoLeitura.Description()}";

            // The entity manager is disposed before the dialog shows, so every lookup has to
            // happen in this loop.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                foreach (var bico in bicos)
                {
                    var linha = UcAbastecimentoEncerranteLeituraManual.New(bico, GetUltimoEncerrante(em, bico));
                    // The rows are filled from the database, and the operator can only overwrite
                    // them when the configuration allows it.
                    linha.TxtEncerrante.ReadOnly = !AppConfig.Abastecimento.IsPermiteAterarEncerrante;
                    linhas.Add(linha);
                }
            }

            // Docked to the top, so the rows are added last first to show them in the nozzles'
            // order.
            for (var i = linhas.Count - 1; i >= 0; i--)
            {
                pnlBicos.Controls.Add(linhas[i]);
            }

            // The handler is attached only here, so the parameterless constructor's form has no
            // confirm check.
            BtnConfirmar.Click += BtnConfirmar_Click;
        }

        private decimal GetUltimoEncerrante(IEntityManager em, AbastecimentoBicoVO bico)
        {
            // For an opening, the reading comes from the most recent closed till session.
            if (tipoLeitura == TipoLeitura.Inicial)
            {
                var ultimaAbertura = FinanceiroRegistradoraMovimentoBusiness.GetUltimaAberturaEncerrada(em);
                return AbastecimentoBusiness.GetUltimoEncerrantePorRegistradoraFechada(em, bico, ultimaAbertura);
            }

            // For a closing, the chain falls back step by step: with no dispensing yet in the
            // operator's open session, the session's opening reading is used, and with neither,
            // zero is used.
            var abertura = FinanceiroRegistradoraMovimentoBusiness.GetAberturaNaoEncerrada(em, AppConfig.Ambiente.Operador);
            return AbastecimentoBusiness.GetUltimoEncerrantePorRegistradoraAberta(em, bico, abertura)
                ?? AbastecimentoBusiness.GetAbastecimentoEncerranteLeituraInicialBico(em, bico, abertura)?.Encerrante
                ?? decimal.Zero;
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            // A negative reading is refused, the row's box taking the focus.
            var invalida = linhas.FirstOrDefault(l => l.Encerrante < 0);
            if (invalida != null)
            {
                ShowWarning($"Encerrante do bico '{AbastecimentoBusiness.GetBicoId(invalida.Bico)}' inválido.");
                invalida.TxtEncerrante.Focus();
                return;
            }

            // Setting DialogResult closes the modal form and makes ShowDialog return OK, which
            // EfetuarLeitura needs before it collects the readings.
            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Suspends layout on the inherited panels while pnlBicos is added to fill the content
        /// area; AutoScroll lets a long list of nozzle rows scroll.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlBicos = new Panel();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlBicos);
            // 
            // pnlBicos
            // 
            this.pnlBicos.AutoScroll = true;
            this.pnlBicos.Dock = DockStyle.Fill;
            this.pnlBicos.Name = "pnlBicos";
            // 
            // FrmAbastecimentoEncerranteLeituraManual
            // 
            this.ClientSize = new System.Drawing.Size(600, 480);
            this.Name = "FrmAbastecimentoEncerranteLeituraManual";
            this.pnlMain.ResumeLayout(false);
            this.pnlContent.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
