/*
 * Shows a modal filter dialog for cancelled items and returns the chosen criteria as a
 * FiltroItensCanceladosBusinessArgs. Callers use InformarFiltro, which creates the form, shows it
 * over the main form and hands back PeriodoArgs only when the dialog ends with OK. When shown, the
 * form loads the current operator's open register session if one is found, otherwise the current
 * operator. Choosing a session locks and blanks the operator and register fields, and clearing it
 * unlocks them. Confirm copies every field into PeriodoArgs and sets DialogResult to OK.
 */
namespace PelnoDex.PDV.Forms.MenuAdm
{
  using Veltatec.Util.Lib;
  using Veltatec.Util.Lib.Windows.Extensions;
  using PelnoDex.PDV.Business.Operacoes.Financeiro;
  using PelnoDex.PDV.BusinessArgs;
  using PelnoDex.PDV.Config;
  using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
  using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
  using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
  using PelnoDex.PDV.Forms.Consultas.Financeiro;
  using PelnoDex.PDV.Forms.Consultas.Operador;
  using PelnoDex.PDV.Gui.Forms;
  using PelnoDex.PDV.Resources;
  using PelnoDex.PDV.Sistema;
  using PelnoDex.PDV.Utils;
  using System;
  using Args = Veltatec.Win.UI.Args;

  public partial class FrmFiltroItensCancelados : FrmDialogConfirm
  {
    /// <summary>
    /// Always non-null, but it only reaches the caller after BtnConfirmar_Click has filled it and
    /// the dialog returned OK.
    /// </summary>
    private FiltroItensCanceladosBusinessArgs PeriodoArgs { get; set; } = new FiltroItensCanceladosBusinessArgs();

    public static bool InformarFiltro(out FiltroItensCanceladosBusinessArgs args)
    {
      // Stays null on Cancel or close, so the method returns false and callers must not use args.
      args = null;

      using (FrmFiltroItensCancelados frm = new FrmFiltroItensCancelados())
      {
        if (frm.ShowDialog(Global.FrmMain) == System.Windows.Forms.DialogResult.OK)
        {
          args = frm.PeriodoArgs;
        }
      }

      return args != null;
    }

    public FrmFiltroItensCancelados()
    {
      InitializeComponent();
      // Must run after InitializeComponent, because it configures the search boxes created there.
      InitComponent();
    }

    #region Métodos

    private void InitComponent()
    {
      Title = "Filtros";

      // Focus starts on the session search box, the first row of the layout.
      ActiveControl = this.txtRegistradoraAbertura;

      this.pnlLayout.Font = new System.Drawing.Font(this.Font.Name, FONT_SIZE_LARGE, System.Drawing.FontStyle.Regular);
      Veltatec.Win.UI.Utils.ControlUtils.SetAutoSizeModelWhithAllParents(this.pnlLayout, System.Windows.Forms.AutoSizeMode.GrowAndShrink);

      // The blank instance only lets the lambdas name the operator properties the search box works
      // with, including the register's Id and description.
      OperadorVO operador = new OperadorVO();

      this.txtOperador.EntityType = operador.GetType();
      this.txtOperador.Expressions = Veltatec.Data.Framework.Criteria.ExpressionList.New(
          () => operador.Nome,
          () => operador.Registradora.Id,
          () => operador.Registradora.Descricao
          );

      this.txtOperador.DefaultTextControl = this.txtOperadorDescricao;
      this.txtOperador.FormSearchType = typeof(FrmOperador);
      // Choosing an operator also loads that operator's register into the register box.
      this.txtOperador.FillEntity += TxtOperador_FillEntity;

      this.txtRegistradora.EntityType = typeof(FinanceiroRegistradoraVO);
      this.txtRegistradora.DefaultTextControl = this.txtRegistradoraDescricao;
      this.txtRegistradora.FormSearchType = typeof(FrmFinanceiroRegistradora);

      FinanceiroRegistradoraAberturaVO abertura = new FinanceiroRegistradoraAberturaVO();

      this.txtRegistradoraAbertura.EntityType = abertura.GetType();
      this.txtRegistradoraAbertura.Expressions = Veltatec.Data.Framework.Criteria.ExpressionList.New(
          () => abertura.Registradora.Id,
          () => abertura.Registradora.Descricao,
          () => abertura.Operador.Id,
          () => abertura.Operador.Nome,
          () => abertura.DataHoraAbertura,
          () => abertura.DataHoraEncerramento
          );

      this.txtRegistradoraAbertura.DefaultTextControl = this.txtRegistradoraAberturaDescricao;
      this.txtRegistradoraAbertura.FormSearchType = typeof(FrmFinanceiroRegistradoraAbertura);
      // These two handlers lock and unlock the operator and register fields as a session is chosen
      // or cleared.
      this.txtRegistradoraAbertura.FillEntity += TxtRegistradoraAbertura_FillEntity;
      this.txtRegistradoraAbertura.CleanedEntity += TxtRegistradoraAbertura_CleanedEntity;

      BtnConfirmar.Click += BtnConfirmar_Click;
    }

    #endregion

    #region Eventos

    private void BtnConfirmar_Click(object sender, EventArgs e)
    {
      try
      {
        FinanceiroRegistradoraAberturaVO abertura = txtRegistradoraAbertura.GetEntity<FinanceiroRegistradoraAberturaVO>();

        // Both dates are required only when no session is chosen. With a session, empty dates pass
        // through as null. If either check fails, the click returns without closing the dialog.
        if (abertura == null)
        {
          if (PdvControlUtils.IsEmpty(this.txtDataInicial, this.lblDataInicial))
          {
            return;
          }

          if (PdvControlUtils.IsEmpty(this.txtDataFinal, this.lblDataFinal))
          {
            return;
          }
        }

        // The dates are read even when a session is set, so any typed dates still go into the
        // args.
        DateTime? dateIni = txtDataInicial.GetValue<DateTime?>();
        DateTime? dateOri = txtDataFinal.GetValue<DateTime?>();

        this.PeriodoArgs.DataInicial = dateIni;
        this.PeriodoArgs.DataFinal = dateOri;

        this.PeriodoArgs.Operador = txtOperador.GetEntity<OperadorVO>();
        this.PeriodoArgs.Registradora = this.txtRegistradora.GetEntity<Domain.Entities.Cadastro.Financeiro.FinanceiroRegistradoraVO>();
        this.PeriodoArgs.RegistradoraAbertura = abertura;

        // Setting DialogResult on a modal form closes it, and this is the value InformarFiltro
        // checks.
        this.DialogResult = System.Windows.Forms.DialogResult.OK;
      }
      catch (Exception ex)
      {
        // On any error the dialog stays open and DialogResult is unchanged.
        ShowError(ex);
      }
    }

    private void FrmInformaPeriodo_Shown(object sender, EventArgs e)
    {
      try
      {
        // Repaints the form before the business lookup runs, so it is not left half-drawn while
        // waiting.
        this.Update();

        // Uses the same expression list that InitComponent set on the session box.
        FinanceiroRegistradoraAberturaVO abertura =
            FinanceiroRegistradoraMovimentoBusiness.GetAberturaNaoEncerradaCasoHouver(
                AppConfig.Ambiente.Operador,
                this.txtRegistradoraAbertura.Expressions);

        if (abertura != null)
        {
          txtRegistradoraAbertura.LoadEntity(abertura);
          this.txtRegistradoraAbertura.SelectAll();
        }
        else
        {
          // With no open session, the logged-in operator is preselected instead.
          this.txtOperador.LoadEntity(AppConfig.Ambiente.Operador);
        }
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }

    private void TxtOperador_FillEntity(object sender, Args::SearchBoxFillEntityEventArgs e)
    {
      try
      {
        OperadorVO operador = e.GetEntity<OperadorVO>();

        // A null operator, or an operator without a register, leaves the register box as it was.
        if (operador?.Registradora != null)
        {
          this.txtRegistradora.LoadEntity(operador.Registradora);
        }
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }

    private void TxtRegistradoraAbertura_FillEntity(object sender, Args::SearchBoxFillEntityEventArgs e)
    {
      try
      {
        // Operator and register are blanked and locked so they cannot be combined with a chosen
        // session.
        this.txtOperador.Enabled = false;
        this.txtOperador.Text = string.Empty;

        this.txtRegistradora.Enabled = false;
        this.txtRegistradora.Text = string.Empty;
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }

    private void TxtRegistradoraAbertura_CleanedEntity(object sender, Args::SearchBoxCleaneEntityEventArgs e)
    {
      try
      {
        // Only re-enables the fields; the text blanked when the session was chosen is not
        // restored.
        this.txtOperador.Enabled = true;
        this.txtRegistradora.Enabled = true;
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }

    private void TxtDataFinal_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      try
      {
        // Enter on the final date, the last field, confirms the dialog through the same validation
        // as the button.
        if (e.KeyCode == System.Windows.Forms.Keys.Return)
        {
          this.BtnConfirmar.PerformClick();
        }
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }

    #endregion

  }
}
