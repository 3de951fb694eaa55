/*
 * Shows a modal panel of reprint buttons for a receivables operation. The static MostrarImpresoes
 * overloads build the form from either a client and operation id or a list of selected titles,
 * then show it over the main form. When the form is shown, MontarTela builds the buttons inside
 * RunTask, and MontarTelaCompleted lays them out and assigns keys. Each button keeps its Tipo in
 * Tag, and a click runs the matching PrintEngineHelper call inside RunTask.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Gui.Forms;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business.Operacoes.Generic;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Properties;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Shared;
using PelnoDex.PDV.Utils;
using FrmDialog = PelnoDex.PDV.Gui.Forms.FrmDialog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Financeiro.ContasReceber
{
  public class FrmPainelReimpressoes : FrmDialog
  {
    /// <summary>
    /// Read once from Global.FrmMain when the type initializes, and used as the owner of every
    /// dialog opened by MostrarImpresoes.
    /// </summary>
    private static readonly FrmMain frmMain = Global.FrmMain;

    private enum Tipo
    {
      [Description("Cupom de Recibo")]
      CupomRecibo,
      [Description("Cupom de TEF 1º Via")]
      CupomTef1aVia,
      [Description("Cupom de TEF 2º Via")]
      CupomTef2aVia,
      [Description("Cupom de Título(s) em Aberto")]
      TitulosEmAberto
    }

    /// <summary>
    /// Set only by the client/operation constructor; when null, the title gets no id suffix.
    /// </summary>
    private readonly double? operacaoId;
    private readonly ClienteVO cliente;
    /// <summary>
    /// A non-empty list takes precedence in MontarTela, which then builds only the open-titles
    /// button and skips the database lookup.
    /// </summary>
    private readonly IList<FinanceiroContasReceberVW> titulosSelecionados;

    private IList<PButton> buttons;

    private IContainer components = null;
    private TableLayoutPanel pnlLayout;

    public static void MostrarImpresoes(ClienteVO cliente, double operacaoId)
    {          
      using (var frm = new FrmPainelReimpressoes(cliente, operacaoId))
      {
        frm.ShowDialog(frmMain);
      }
    }

    public static void MostrarImpresoes(IList<FinanceiroContasReceberVW> titulosSelecionados)
    {
      using (var frm = new FrmPainelReimpressoes(titulosSelecionados))
      {
        frm.ShowDialog(frmMain);
      }
    }

    public FrmPainelReimpressoes()
    {
      InitializeComponent();
      InitComponent();
    }

    /// <summary>
    /// Chaining to this() runs InitializeComponent first; the buttons are built later, at Shown, so
    /// these fields are set by then.
    /// </summary>
    public FrmPainelReimpressoes(ClienteVO cliente, double operacaoId)
      : this()
    {
      this.cliente = cliente;
      this.operacaoId = operacaoId;
    }

    public FrmPainelReimpressoes(IList<FinanceiroContasReceberVW> titulosSelecionados)
      : this()
    {
      this.titulosSelecionados = titulosSelecionados;
    }

    private void InitComponent()
    {
      Title = "Painel de Impressões";

      this.SetMinimumSizeFromCurrentSize();
      pnlLayout.SetAutoSizeModelWhithAllParents(AutoSizeMode.GrowAndShrink);
    }

    private PButton NewButton(Tipo tipo)
    {
      // Tag carries the Tipo that Button_Click casts back, and the visible text comes from the
      // enum's Description attribute.
      var button = new PButton()
      {
        Text = tipo.Description(),
        Image = Veltatec.Win.UI.Properties.Resources.ImgBtnImprimir,
        Tag = tipo,
        Height = 50,
        Dock = DockStyle.Top
      };

      button.Click += Button_Click;

      return button;
    }

    private void Button_Click(object sender, EventArgs e)
    {
      try
      {
        var button = (PButton)sender;
        // The cast holds because NewButton is the only place that attaches this handler.
        var tipo = (Tipo)button.Tag;

        Imprimir(button, tipo);
      }
      catch (Exception ex)
      {
        AnalisarExcecao(ex);
      }
    }

    private void Imprimir(PButton button, Tipo tipo)
    {
      // The print call runs through RunTask; focus then returns to the clicked button so it can be
      // pressed again.
      RunTask("Imprimindo " + tipo.Description(), () => ImprimirTask(tipo));

      button.Focus();
    }

    private void ImprimirTask(Tipo tipo)
    {
      // No default branch, so a Tipo without a case prints nothing.
      switch (tipo)
      {
        case Tipo.CupomRecibo:
          PrintEngineHelper.ImprimirCupomRecebimentoTitulosBaixados(cliente, operacaoId);
          break;
        case Tipo.CupomTef1aVia:
          PrintEngineHelper.ImprimirCupomTef1aVia(operacaoId);
          break;
        case Tipo.CupomTef2aVia:
          PrintEngineHelper.ImprimirCupomTef2aVia(operacaoId);
          break;
        case Tipo.TitulosEmAberto:
          PrintEngineHelper.ImprimirFinanceiroRelacaoTitulosEmAberto(titulosSelecionados);
          break;
      }
    }

    private IList<PButton> MontarTela()
    {
      var list = new List<PButton>();

      //Caso carregue apenas os títulos declarados, não é necessário carregar outras imporessões.
      if (titulosSelecionados?.Count > 0)
      {
        list.Add(NewButton(Tipo.TitulosEmAberto));
        return list;
      }

      using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
      {
        // The receipt button is added whenever the operation path is taken, and TEF buttons are
        // added only when the check returns true and their own flag is set.
        list.Add(NewButton(Tipo.CupomRecibo));

        if (OperacaoBusiness.ContemOperacaoPagamentoTef(entityManager, operacaoId, out bool contemPagamentoTef1aVia, out bool contemPagamentoTef2aVia))
        {
          if (contemPagamentoTef1aVia)
            list.Add(NewButton(Tipo.CupomTef1aVia));

          if (contemPagamentoTef2aVia)
            list.Add(NewButton(Tipo.CupomTef2aVia));
        }
      }

      return list;
    }

    private void MontarTelaCompleted(IList<PButton> buttons)
    {
      // 1-based position of the button, used to build the action key names D1, D2, and so on.
      var i = 1;

      // A single button goes inside its own filling panel, which replaces pnlLayout in pnlContent.
      if (buttons.Count == 1)
      {
        var panel = new Panel() { AutoSize = true, Dock = DockStyle.Fill };

        var button = buttons[0];
        button.Margin = new Padding(0, 3, 3, 3);

        bottomBar.ConfigureButton(button);

        panel.Controls.Add(button);

        AddNewActionKey(button, $"D{i}", true);

        pnlContent.Controls.Clear();
        pnlContent.Controls.Add(panel);

        MinimumSize = new Size(300, Height);
      }
      else
      {
        foreach (var button in buttons)
        {
          bottomBar.ConfigureButton(button);

          // Only the first eight buttons get D1 to D8 keys.
          if (i < 9)
            AddNewActionKey(button, $"D{i}", true);

          // pnlLayout starts with one row style. Button 1 goes to column 0, row 0. Button 2 adds a
          // style (count 2) and goes to column 1, row 0. Button 3 then goes to column 0, row 1.
          // Each even button opens the row that the next odd button fills.
          if (i % 2 == 0)
          {
            button.Margin = new Padding(3, 3, 0, 3);
            pnlLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlLayout.Controls.Add(button, 1, pnlLayout.RowStyles.Count - 2);
          }
          else
          {
            button.Margin = new Padding(0, 3, 3, 3);
            pnlLayout.Controls.Add(button, 0, pnlLayout.RowStyles.Count - 1);
          }

          i++;
        }
      }

      bottomBar.Visible = true;
      Update();

      PdvControlUtils.CenterForm(this);

      //Remove o foco dos botões e envia para o primeiro
      pnlContent.Controls[0].Focus();
      pnlContent.Controls[0].SendTab();
    }

    private void FrmPainelReimpressoes_Shown(object sender, EventArgs e)
    {
      try
      {
        Title = "Painel de Impressões";

        if (operacaoId.HasValue)
          Title += $" ({operacaoId})";

        // The bottom bar stays hidden while buttons load, and MontarTelaCompleted shows it again.
        bottomBar.Visible = false;

        Update();

        buttons = this.RunTask("Carregando painel de impressões", MontarTela);

        MontarTelaCompleted(buttons);
      }
      catch (Exception ex)
      {
        // Any failure while loading shows the error and closes the panel instead of leaving it
        // empty.
        ShowError(ex);

        Close();
      }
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
    /// Designer layout: pnlLayout fills pnlContent with two 50% columns and one starting row style,
    /// which the two-column placement math relies on.
    /// </summary>
    private void InitializeComponent()
    {
      pnlLayout = new System.Windows.Forms.TableLayoutPanel();
      this.pnlMain.SuspendLayout();
      this.pnlContent.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnlMain
      // 
      this.pnlMain.Size = new System.Drawing.Size(561, 156);
      // 
      // titleBar
      // 
      this.titleBar.Size = new System.Drawing.Size(561, 32);
      // 
      // bottomBar
      // 
      this.bottomBar.Location = new System.Drawing.Point(0, 100);
      this.bottomBar.Size = new System.Drawing.Size(561, 56);
      // 
      // pnlContent
      // 
      this.pnlContent.Controls.Add(this.pnlLayout);
      this.pnlContent.Size = new System.Drawing.Size(561, 68);
      // 
      // pnlLayout
      // 
      this.pnlLayout.ColumnCount = 2;
      this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlLayout.Location = new System.Drawing.Point(10, 10);
      this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
      this.pnlLayout.Name = "pnlLayout";
      this.pnlLayout.RowCount = 1;
      this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.pnlLayout.Size = new System.Drawing.Size(541, 48);
      this.pnlLayout.TabIndex = 1;
      // 
      // FrmPainelReimpressoes
      // 
      this.ClientSize = new System.Drawing.Size(563, 158);
      this.Name = "FrmPainelReimpressoes";
      this.Shown += new System.EventHandler(this.FrmPainelReimpressoes_Shown);
      this.pnlMain.ResumeLayout(false);
      this.pnlMain.PerformLayout();
      this.pnlContent.ResumeLayout(false);
      this.ResumeLayout(false);

    }
  }
}
