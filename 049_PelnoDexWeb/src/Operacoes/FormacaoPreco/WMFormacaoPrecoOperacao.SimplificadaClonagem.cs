/*
 * Fills, recalculates and zeroes the "new" and "previous" simplified price-formation fields, and
 * builds the window that picks other price tables for cloning. The calculation works in steps: it
 * reads the selected packaging's tax rule, fills TributacaoArgs from the new-side fields and the
 * company's fiscal regime, and calls TributacaoBusiness.CalcularValores. It then writes cost,
 * markup and sale price back and flags the hidden field as calculated. On the first request, or
 * while the hidden field is empty, the clone window queries every price table except the company
 * default and adds one checkbox per table. It also stores that list as compressed JSON in a hidden
 * field, so later postbacks rebuild the same checkboxes without querying. The checked boxes' Tag
 * values are read back as the primary keys of the chosen tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

using Veltatec.Data.Framework.Criteria;
using Veltatec.Serialization.Serializers;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Base.Utils;

using Ext.Net;

using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
  public partial class WMFormacaoPrecoOperacao : WMGenericClass
  {
    /// <summary>
    /// Hides the inherited Master with one typed as WMGenericBase; the cast throws
    /// InvalidCastException if the master page is of another type.
    /// </summary>
    public WMGenericBase Master
    {
      get { return (WMGenericBase)base.Master; }
    }

    /// <summary>
    /// proporcao scales only money amounts: purchase price, discount, IPI value, other expenses,
    /// freight, ICMS ST and cost. Percentages and sale prices are not scaled; with proporcao 0.5, a
    /// PrecoCompra of 10 shows 5 while a MarkUpPercentual of 30 stays 30.
    /// </summary>
    private void CarregarFormacaoPrecoSimplificadaNovo(FormacaoPrecoBaseVO formacaoPrecoBase, decimal proporcao = 1)
    {
      this.txtPrecoCompraSimplificadaNovo.SetTextValue(formacaoPrecoBase.PrecoCompra * proporcao);
      this.txtDescontoValorSimplificadaNovo.SetTextValue(formacaoPrecoBase.DescontoValorEntradaValor * proporcao);
      this.txtIpiPercentualSimplificadaNovo.SetTextValue(formacaoPrecoBase.AliquotaIpiEntradaPercentual);
      this.txtIpiValorSimplificadaNovo.SetTextValue(formacaoPrecoBase.AliquotaIpiEntradaValor * proporcao);
      this.txtOutrasDespesasValorSimplificadaNovo.SetTextValue(formacaoPrecoBase.OutrasDespesasEntradaValor * proporcao);
      this.txtFreteValorSimplificadaNovo.SetTextValue(formacaoPrecoBase.FreteValorEntradaValor * proporcao);
      this.txtIcmsStValorSimplificadaNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsStEntradaValor * proporcao);
      this.txtPrecoCustoSimplificadaNovo.SetTextValue(formacaoPrecoBase.PrecoCusto * proporcao);
      this.txtMarkUpPercentualSimplificadaNovo.SetTextValue(formacaoPrecoBase.MarkUpPercentual);

      // Sale price and suggested sale price both show the unscaled PrecoVenda, while the "tabela
      // dois" field receives PrecoEquilibrioFiscal.
      this.txtPrecoVendaSimplificadaNovo.SetTextValue(formacaoPrecoBase.PrecoVenda);
      this.txtPrecoVendaSugeridoSimplificadaNovo.SetTextValue(formacaoPrecoBase.PrecoVenda);
      this.txtPrecoVendaTabelaDoisSimplificadaNovo.SetTextValue(formacaoPrecoBase.PrecoEquilibrioFiscal);
    }

    private void CalcularValoresSimplificadaNovo()
    {
      // The lambdas refer to this variable only to name the properties GetEntity should fill: the
      // id, the tax rule id, its output ICMS CST id and its ICMS ST flag.
      var embalagemSelecionada = new ProdutoEmbalagemVO();
      embalagemSelecionada = this.txtProdutoEmbalagemFormacaoSimplificada.GetEntity<ProdutoEmbalagemVO>(
          ExpressionList.New(
              () => embalagemSelecionada.Id,
              () => embalagemSelecionada.RegraTributaria.Id,
              () => embalagemSelecionada.RegraTributaria.CstIcmsSaida.Id,
              () => embalagemSelecionada.RegraTributaria.IsUsarIcmsStNotaEntrada
          )
      );

      var regraTributaria = embalagemSelecionada.RegraTributaria;

      // Without a tax rule nothing is calculated, and the result fields and the calculated flag
      // keep their earlier values.
      if (regraTributaria == null)
      {
        ControlUtils.ShowNotificationError("Regra tributaria do item inválida.");
        return;
      }

      var tributacaoArgs = new TributacaoArgs();
      // Selects the markup-based calculation; the markup percentage itself is passed further down.
      tributacaoArgs.IsCalcularPrecoPorMarkUp = true;

      tributacaoArgs.PrecoInicial = this.txtPrecoCompraSimplificadaNovo.GetDecimalValue();
      tributacaoArgs.PrecoVendaSugerido = this.txtPrecoVendaSugeridoSimplificadaNovo.GetDecimalValue();

      tributacaoArgs.ImpostoFreteValor = this.txtFreteValorSimplificadaNovo.GetDecimalValue();
      tributacaoArgs.ImpostoOutrasDespesasValor = this.txtOutrasDespesasValorSimplificadaNovo.GetDecimalValue();
      tributacaoArgs.ImpostoDescontosValor = this.txtDescontoValorSimplificadaNovo.GetDecimalValue();

      // The typed ICMS ST value is passed only when the tax rule says to use ICMS ST from the
      // entry invoice; otherwise it is ignored and the argument keeps its default.
      if (regraTributaria.IsUsarIcmsStNotaEntrada)
      {
        tributacaoArgs.ImpostoIcmsStValor = this.txtIcmsStValorSimplificadaNovo.GetDecimalValue();
      }

      tributacaoArgs.ImpostoIpiPercentual = this.txtIpiPercentualSimplificadaNovo.GetDecimalValue();
      tributacaoArgs.ImpostoIpiValor = this.txtIpiValorSimplificadaNovo.GetDecimalValue();

      // These three billing values come from fields outside the simplified set, and
      // LimparFormacaoPrecoSimplificadaNovo does not zero them.
      tributacaoArgs.ImpostoFreteFaturamentoValor = this.txtFreteFaturamentoEntradaValorNovo.GetDecimalValue();
      tributacaoArgs.ImpostoImpostosFaturamentoValor = this.txtImpostosFaturamentoEntradaValorNovo.GetDecimalValue();
      tributacaoArgs.ImpostoOutrosFaturamentoValor = this.txtOutrosFaturamentoEntradaValorNovo.GetDecimalValue();

      tributacaoArgs.PrecoMarkUpPercentual = this.txtMarkUpPercentualSimplificadaNovo.GetDecimalValue();

      tributacaoArgs.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(this.Page.GetEmpresaLogada(), false).Id;

      var resultadoTributacao = TributacaoBusiness.CalcularValores(tributacaoArgs);

      // Only cost, markup percentage, markup value and sale price are written back; the input
      // fields stay as the user typed them.
      this.txtPrecoCustoSimplificadaNovo.SetTextValue(resultadoTributacao.PrecoCusto);
      this.txtMarkUpPercentualSimplificadaNovo.SetTextValue(resultadoTributacao.MarkUp);
      this.txtMarkUpValorSimplificadaNovo.SetTextValue(resultadoTributacao.MarkUpValor);
      this.txtPrecoVendaSimplificadaNovo.SetTextValue(resultadoTributacao.PrecoVenda);

      // Marks the new values as calculated by storing true as an integer.
      this.hiddenIsValoresCalculadosNovo.StatelessValue = (true).ToInteger();
    }

    /// <summary>
    /// Zeroes every new-side field, including markup value, which the load method never fills; the
    /// calculated flag and the billing fields are left as they are.
    /// </summary>
    private void LimparFormacaoPrecoSimplificadaNovo()
    {
      this.txtPrecoCompraSimplificadaNovo.SetTextValue(0);
      this.txtDescontoValorSimplificadaNovo.SetTextValue(0);

      this.txtIpiPercentualSimplificadaNovo.SetTextValue(0);
      this.txtIpiValorSimplificadaNovo.SetTextValue(0);

      this.txtOutrasDespesasValorSimplificadaNovo.SetTextValue(0);
      this.txtFreteValorSimplificadaNovo.SetTextValue(0);
      this.txtIcmsStValorSimplificadaNovo.SetTextValue(0);
      this.txtPrecoCustoSimplificadaNovo.SetTextValue(0);

      this.txtMarkUpPercentualSimplificadaNovo.SetTextValue(0);
      this.txtMarkUpValorSimplificadaNovo.SetTextValue(0);
      this.txtPrecoVendaSimplificadaNovo.SetTextValue(0);
      this.txtPrecoVendaSugeridoSimplificadaNovo.SetTextValue(0);
      this.txtPrecoVendaTabelaDoisSimplificadaNovo.SetTextValue(0);
    }

    /// <summary>
    /// After a successful calculation, focus moves to the confirm button; a failure is shown as an
    /// application error.
    /// </summary>
    protected void BtnCalcularValoresSimplificadaNovo_Click(object sender, DirectEventArgs e)
    {
      try
      {
        this.CalcularValoresSimplificadaNovo();
        this.btnConfirmarFormacaoPrecoSimplificada.Focus();
      }
      catch (Exception ex)
      {
        ControlUtils.ShowApplicationError(ex);
      }
    }

    /// <summary>
    /// Same calculation, but without moving focus, and a failure only shows its message as a
    /// notification.
    /// </summary>
    protected void BtnCalcularValoresSimplificadaNovo_GenericEvent(object sender, DirectEventArgs e)
    {
      try
      {
        this.CalcularValoresSimplificadaNovo();
      }
      catch (Exception ex)
      {
        ControlUtils.ShowNotificationError(ex.Message);
      }
    }

    /// <summary>
    /// Loads the previous values without scaling, with markup value taken from LucroValor. The
    /// second-table sale price is set only when a second record is given; otherwise that field
    /// keeps its earlier content, so LimparFormacaoPrecoSimplificadaAnterior should run first when
    /// it must be empty.
    /// </summary>
    private void CarregarFormacaoPrecoSimplificadaAnterior(FormacaoPrecoBaseVO formacaoPrecoBase, FormacaoPrecoBaseVO formacaoPrecoBaseDois)
    {
      this.txtPrecoCompraSimplificadaAnterior.SetTextValue(formacaoPrecoBase.PrecoCompra);
      this.txtDescontoValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.DescontoValorEntradaValor);
      this.txtIpiPercentualSimplificadaAnterior.SetTextValue(formacaoPrecoBase.AliquotaIpiEntradaPercentual);
      this.txtIpiValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.AliquotaIpiEntradaValor);
      this.txtOutrasDespesasValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.OutrasDespesasEntradaValor);
      this.txtFreteValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.FreteValorEntradaValor);
      this.txtIcmsStValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.AliquotaIcmsStEntradaValor);
      this.txtPrecoCustoSimplificadaAnterior.SetTextValue(formacaoPrecoBase.PrecoCusto);
      this.txtMarkUpPercentualSimplificadaAnterior.SetTextValue(formacaoPrecoBase.MarkUpPercentual);
      this.txtMarkUpValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.LucroValor);
      this.txtPrecoVendaSimplificadaAnterior.SetTextValue(formacaoPrecoBase.PrecoVenda);

      if (formacaoPrecoBaseDois != null)
        this.txtPrecoVendaTabelaDoisSimplificadaAnterior.SetTextValue(formacaoPrecoBaseDois.PrecoVenda);
    }

    private void LimparFormacaoPrecoSimplificadaAnterior()
    {
      this.txtPrecoCompraSimplificadaAnterior.SetTextValue(0);
      this.txtDescontoValorSimplificadaAnterior.SetTextValue(0);

      this.txtIpiPercentualSimplificadaAnterior.SetTextValue(0);
      this.txtIpiValorSimplificadaAnterior.SetTextValue(0);

      this.txtOutrasDespesasValorSimplificadaAnterior.SetTextValue(0);
      this.txtFreteValorSimplificadaAnterior.SetTextValue(0);
      this.txtIcmsStValorSimplificadaAnterior.SetTextValue(0);
      this.txtPrecoCustoSimplificadaAnterior.SetTextValue(0);

      this.txtMarkUpPercentualSimplificadaAnterior.SetTextValue(0);
      this.txtMarkUpValorSimplificadaAnterior.SetTextValue(0);
      this.txtPrecoVendaSimplificadaAnterior.SetTextValue(0);
      this.txtPrecoVendaTabelaDoisSimplificadaAnterior.SetTextValue(0);
    }

    /// <summary>
    /// Holds the minimum data per price table needed to recreate its checkbox on postback; it is
    /// serialized into hiddenTabelasClonagem.
    /// </summary>
    private struct TabelaPrecoClone
    {
      public double Id { get; set; }
      public string Descricao { get; set; }
      public string PrimaryKey { get; set; }
    }

    /// <summary>
    /// Shows the clone window, then resets the fields inside it through ControlUtils.
    /// </summary>
    protected void BtnClonarFormacaoPreco_DirectClick(object sender, Ext.Net.DirectEventArgs e)
    {
      try
      {
        this.windowClonaFormacaoPreco.Show();
        ControlUtils.LimpaTodosOsCamposNoContainer(this.windowClonaFormacaoPreco);
      }
      catch (Exception ex)
      {
        ControlUtils.ShowMessageBox(ex.Message);
      }
    }

    /// <summary>
    /// With no table checked, a message is shown and the window stays open; otherwise the window is
    /// only hidden.
    /// </summary>
    protected void BtnConfirmarCloneFormacaoPreco_DirectClick(object sender, Ext.Net.DirectEventArgs e)
    {
      try
      {
        IList<string> tabelaPrecoClonagemPrimaryKeyList = this.GetTabelaPrecoClonagemPrimaryKeyList();

        if (tabelaPrecoClonagemPrimaryKeyList.Count == 0)
        {
          ControlUtils.ShowMessageBox("É necessário selecionar pelo menos uma tabela de preço.");
          return;
        }

        this.windowClonaFormacaoPreco.Hide();
      }
      catch (Exception ex)
      {
        ControlUtils.ShowMessageBox(ex.Message);
      }
    }

    protected void BtnCancelarCloneFormacaoPreco_DirectClick(object sender, Ext.Net.DirectEventArgs e)
    {
      try
      {
        this.windowClonaFormacaoPreco.Hide();
        ControlUtils.LimpaTodosOsCamposNoContainer(this.windowClonaFormacaoPreco);
      }
      catch (Exception ex)
      {
        ControlUtils.ShowMessageBox(ex.Message);
      }
    }

    /// <summary>
    /// Loads each checked table by its primary key, in checkbox order; a key that finds no record
    /// is skipped, so the list may be shorter than the selection.
    /// </summary>
    private IList<TabelaPrecoVO> GetTabelaPrecoParaClonagemList()
    {
      var tabelaPrecoParaClonagemList = new List<TabelaPrecoVO>();

      foreach (var tabelaPrecoClonagemPrimaryKey in GetTabelaPrecoClonagemPrimaryKeyList())
      {
        var tabelaPreco = new TabelaPrecoVO();
        tabelaPreco = tabelaPreco.GetEntityByCriteria<TabelaPrecoVO>(DetachedCriteria.NewFromKeys<TabelaPrecoVO>(tabelaPreco, tabelaPrecoClonagemPrimaryKey));

        if (tabelaPreco != null)
        {
          tabelaPrecoParaClonagemList.Add(tabelaPreco);
        }
      }

      return tabelaPrecoParaClonagemList;
    }

    /// <summary>
    /// Unchecks only the PCheckBox controls that are direct children of the panel.
    /// </summary>
    private void DesmarcarTodasTabelasPrecosParaClonagem()
    {
      foreach (var checkBox in this.pnlClonaFormacaoPrecoContent.Controls.OfType<PCheckBox>())
      {
        checkBox.Checked = false;
      }
    }

    /// <summary>
    /// Takes direct children of exactly type PCheckBox, since GetType() == excludes subclasses, and
    /// keeps the checked ones. Their Tag holds the primary key set in AddTabelaPrecoModelos. An
    /// empty array means nothing was checked.
    /// </summary>
    private IList<string> GetTabelaPrecoClonagemPrimaryKeyList()
    {
      return
      (
        from checkBox in
          (from c in this.pnlClonaFormacaoPrecoContent.Controls.Cast<object>() where c.GetType() == typeof(PCheckBox) select c).Cast<PCheckBox>()
        where checkBox.Checked
        select (string)checkBox.Tag
      ).ToArray();
    }

    /// <summary>
    /// For id 3, the checkbox gets ID "chkTabela_3" and text "3 - " plus the description, so ids
    /// must be unique within the panel. The window grows 20 units per checkbox only on the first
    /// request; rebuilding on postback leaves the height alone.
    /// </summary>
    private void AddTabelaPrecoModelos(string pPrimaryKey, double pId, string pDescricao)
    {
      var chkTabelaPreco = new PCheckBox()
      {
        Text = string.Format("{0} - {1}", pId, pDescricao),
        Tag = pPrimaryKey,
        ID = string.Format("chkTabela_{0}", pId)
      };

      this.pnlClonaFormacaoPrecoContent.Items.Add(chkTabelaPreco);

      if (!this.IsPostBack)
      {
        this.windowClonaFormacaoPreco.Height = new Unit(this.windowClonaFormacaoPreco.Height.Value + 20);
      }
    }

    private void CarregaWindowClonaFormacaoPreco()
    {
      // The database is queried on the first request, or when the hidden field is empty; otherwise
      // the checkboxes are rebuilt from the stored list.
      if (!this.IsPostBack || string.IsNullOrEmpty(this.hiddenTabelasClonagem.StatelessValue.FormatString()))
      {
        // The clone button stays hidden unless at least one other table exists. On the early
        // return the hidden field stays empty, so the next postback queries again.
        this.btnClonarFormacaoPreco.Hidden = true;

        var empresaLogada = this.Page.GetEmpresaLogada();
        var tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresaLogada);
        var tabelaPrecoVO = new TabelaPrecoVO();

        // Loads only Id and Descricao of every table whose id differs from the company's default
        // table.
        var tabelaPrecoList = tabelaPrecoVO.GetAll<TabelaPrecoVO>(
          ExpressionList.New(() => tabelaPrecoVO.Id, () => tabelaPrecoVO.Descricao),
          DetachedCriteria.New(() => tabelaPrecoVO.Id != tabelaPreco.Id)
        );

        if (tabelaPrecoList.Count == 0)
          return;

        this.btnClonarFormacaoPreco.Hidden = false;

        var tabelaPrecoCloneList = new List<TabelaPrecoClone>();

        foreach (var tabelaPrecoItem in tabelaPrecoList)
        {
          // The id is converted once and used for the checkbox ID and text and in the stored
          // record, so rebuilt checkboxes get identical IDs.
          double id = tabelaPrecoItem.Id.ToDouble();

          this.AddTabelaPrecoModelos(tabelaPrecoItem.PrimaryKey, id, tabelaPrecoItem.Descricao);

          tabelaPrecoCloneList.Add(new TabelaPrecoClone()
          {
            Id = id,
            Descricao = tabelaPrecoItem.Descricao,
            PrimaryKey = tabelaPrecoItem.PrimaryKey
          });
        }

        // The list is serialized to JSON, compressed and Base64-encoded so it fits in the hidden
        // field's value.
        this.hiddenTabelasClonagem.StatelessValue = JsonSerializer.ToJson(tabelaPrecoCloneList).ZipToBase64String();
      }
      else
      {
        // Reverses the storage step: Base64 decode, decompress, then deserialize. Checkboxes added
        // at run time must be created again on each postback, and this re-adds them in the same
        // order with the same IDs and Tags.
        string json = this.hiddenTabelasClonagem.StatelessValue.FormatString().UnZipFromBase64String();
        var tabelasPrecosClonagem = JsonSerializer.ToObject<IList<TabelaPrecoClone>>(json);

        foreach (var tabelaClone in tabelasPrecosClonagem)
        {
          this.AddTabelaPrecoModelos(tabelaClone.PrimaryKey, tabelaClone.Id, tabelaClone.Descricao);
        }
      }
    }
  }
}
