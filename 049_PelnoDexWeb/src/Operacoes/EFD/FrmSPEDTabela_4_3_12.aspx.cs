/*
 * Shows the rows of SPED table 4.3.12 in a search grid and lets the user upload a pipe-delimited
 * text file that inserts or updates them. Page_Load hooks the grid's prepare and filter events,
 * which set the title, ordering and columns when the grid raises them. OnInit adds an "Atualizar
 * Tabela" action that opens the upload window. The window's confirm button applies every line of
 * the file inside one transaction, then reloads the grid and hides the window. Any exception shows
 * a message and rolls back the whole upload.
 */
using System;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.EFD.Tabelas;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using System.IO;
using System.Text;
using Ext.Net;


namespace PelnoDex.Web.Operacoes.EFD
{
  public partial class FrmSPEDTabela_4_3_12 : Gui.Web.Pages.WPGenerica
  {
    /// <summary>
    /// Hides the base property with a cast to WMGenericDefault, so the page must run under that
    /// master or the getter throws InvalidCastException.
    /// </summary>
    public new WMGenericDefault Master
    {
      get { return (WMGenericDefault)base.Master; }
    }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);

      // Built and wired on every request in OnInit; its click only opens the upload window.
      var menuAtualizarTabela = new MenuItem
      {
        ID = "menuAtualizarTabela",
        Text = "Atualizar Tabela",
        IconCls = "css-class-btnEditar"
      };
      menuAtualizarTabela.DirectEvents.Click.Event += menuAtualizarTabela_DirectClick;
      consulta.AddMenuItemAcoes(menuAtualizarTabela);
      btnConfirmarTabela.DirectEvents.Click.Event += btnConfirmarTabela_Click;
    }

    void btnConfirmarTabela_Click(object sender, DirectEventArgs e)
    {
      // One manager and one transaction span the whole file, so a bad line discards the rows
      // already saved from that upload.
      using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
      {
        try
        {
          manager.BeginTransaction();

          var streamReader = new StreamReader(UploadField.FileContent, Encoding.UTF7);

          while (!streamReader.EndOfStream)
          {
            string linha = streamReader.ReadLine();
            // ReadLine returns null only at end of stream, so this guard is a safeguard rather
            // than a skip rule.
            if (linha == null)
              continue;

            // Empty and one-character lines are ignored.
            if (linha.Length > 1)
            {
              string[] campos = linha.Split('|');

              // Only lines with exactly nine fields are applied; others are skipped silently. For
              // example, "10|Desc|01042015|||||0|0" splits into nine fields. A line wrapped in
              // leading and trailing '|' gives eleven and is skipped. Fields 4 to 6 are read by
              // nothing.
              if (campos.Length == 9)
              {
                var SPEDTabelaVO = new SPEDTabela_4_3_12VO();

                var tabelaExistente = EntityUtils.GetEntityByCriteria<SPEDTabela_4_3_12VO>(manager, SPEDTabelaVO, EntityUtils.GetCriteria(() => SPEDTabelaVO.Codigo == Convert.ToDouble(campos[0])));

                if (tabelaExistente != null)
                {
                  // An existing code is overwritten only when its stored start date is on or after
                  // the file's start date; a row starting later than the stored one is skipped.
                  // An empty column 2 skips this comparison and keeps the stored start date.
                  // Columns 2 and 3 are ddMMyyyy, e.g. "01042015" becomes "01/04/2015", parsed
                  // with the server culture.
                  if (campos[2] == "" || tabelaExistente.DataInicio >= Convert.ToDateTime(string.Format("{0}/{1}/{2}", campos[2].Substring(0, 2), campos[2].Substring(2, 2), campos[2].Substring(4, 4))))
                  {
                    tabelaExistente.MakeLoaded();
                    tabelaExistente.Descricao = campos[1];
                    if (campos[2] != "") tabelaExistente.DataInicio = Convert.ToDateTime(string.Format("{0}/{1}/{2}", campos[2].Substring(0, 2), campos[2].Substring(2, 2), campos[2].Substring(4, 4)));
                    // An empty end-date column keeps the stored end date.
                    if (campos[3] != "") tabelaExistente.DataFim = Convert.ToDateTime(string.Format("{0}/{1}/{2}", campos[3].Substring(0,2), campos[3].Substring(2, 2), campos[3].Substring(4, 4)));
                    // An empty rate column sets the rate to 0, unlike the date columns, which keep
                    // the stored value when empty.
                    tabelaExistente.AliqPis = campos[7] != "" ? Convert.ToDecimal(campos[7]) : 0;
                    tabelaExistente.AliqCofins = campos[8] != "" ? Convert.ToDecimal(campos[8]) : 0;
                    manager.Save(tabelaExistente);
                  }
                }
                else
                {
                  var tabela = new SPEDTabela_4_3_12VO
                  {
                    Codigo = Convert.ToDouble(campos[0]),
                    Descricao = campos[1]
                  };
                  // A new row's dates keep their default values when their columns are empty.
                  if (campos[2] != "") tabela.DataInicio = Convert.ToDateTime(string.Format("{0}/{1}/{2}", campos[2].Substring(0, 2), campos[2].Substring(2, 2), campos[2].Substring(4, 4)));
                  if (campos[3] != "") tabela.DataFim = Convert.ToDateTime(string.Format("{0}/{1}/{2}", campos[3].Substring(0, 2), campos[3].Substring(2, 2), campos[3].Substring(4, 4)));
                  tabela.AliqPis = campos[7] != "" ? Convert.ToDecimal(campos[7]) : 0;
                  tabela.AliqCofins = campos[8] != "" ? Convert.ToDecimal(campos[8]) : 0;
                  manager.Save(tabela);
                }

              }
            }
          }

          // Commit happens only after every line succeeds; the grid reload and window hide run
          // only after a successful commit.
          manager.CommitTransaction();

          this.consulta.ReloadGrid();
          this.windowUpdate.Hide();
        }
        catch (Exception Err)
        {
          // The message is shown before rollback, and the window stays open because Hide is never
          // reached.
          ControlUtils.ShowMessageBox(Err);
          manager.RollbackTransaction();
        }
      }
    }

    void menuAtualizarTabela_DirectClick(object sender, DirectEventArgs e)
    {
      this.windowUpdate.Show();
    }
    protected override void Page_Load(object sender, EventArgs e)
    {
      base.Page_Load(sender, e);

      try
      {
        // The grid gets the master above this page's master, not WMGenericDefault itself.
        this.consulta.Master = (MasterPage)this.Master.Master;
        // Handlers are attached on each load; the grid calls them when it builds its configuration
        // and filters.
        this.consulta.PrepareGrid += ConsultaFrmLoad;
        this.consulta.PrepareGridFilters += consulta_PrepareGridFilters;
        this.consulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;
      }
      catch (Exception err)
      {
        // Only the exception message is shown; the page still renders.
        ControlUtils.ShowApplicationError(err.Message);
      }
    }

    void consulta_PrepareGridFilters()
    {
      var SPEDTabelaVO = new SPEDTabela_4_3_12VO();

      this.consulta.GridPanel.InitFilters(SPEDTabelaVO, false, false);
    }

    void ConsultaFrmLoad(ConsultaEventArgs args)
    {
      var entityInstance = new SPEDTabela_4_3_12VO();

      args.GridPanel.SearchConfig.Title = "SPED Tabela 4.3.12";
      args.GridPanel.SearchConfig.EntityInstance = entityInstance;
      args.GridPanel.StorePrimary.AutoLoad = true;

      // Rows are listed by ascending code unless the user sorts otherwise.
      args.GridPanel.SearchConfig.Order = OrderBy.NewList(
                                                          () => entityInstance.Codigo
                                                         );

      // The code is stored as a double but displayed with an integer renderer.
      ControlUtils.AddColumn(
        args.GridPanel.SearchConfig,
        () => entityInstance.Codigo,
        new ColumnMetaData
        {
          Width = 20,
          Header = "Código",
          Renderer = new IntegerRenderer()
        });

      ControlUtils.AddColumn(
        args.GridPanel.SearchConfig,
        () => entityInstance.Descricao,
        new ColumnMetaData
        {
          Sortable = true,
          Header = "Descrição",
          Width = 15,
          Renderer = new TextRenderer()
        });

      ControlUtils.AddColumn(
        args.GridPanel.SearchConfig,
        () => entityInstance.DataInicio,
        new ColumnMetaData
        {
          Sortable = true,
          Header = "Data Inicio",
          Width = 15,
          Renderer = new DateRenderer()
        });

      ControlUtils.AddColumn(
        args.GridPanel.SearchConfig,
        () => entityInstance.DataFim,
        new ColumnMetaData
        {
          Header = "Data Fim",
          Width = 20,
          Renderer = new DateRenderer()
        });

      ControlUtils.AddColumn(
        args.GridPanel.SearchConfig,
        () => entityInstance.AliqPis,
        new ColumnMetaData
        {
          Sortable = true,
          Header = "Alíquota Pis",
          Width = 15,
          Renderer = new DecimalFlexRenderer()
        });

      ControlUtils.AddColumn(
        args.GridPanel.SearchConfig,
        () => entityInstance.AliqCofins,
        new ColumnMetaData
        {
          Width = 20,
          Header = "Aliquota Cofins",
          Renderer = new DecimalFlexRenderer()
        });

      // The page title follows the grid's search title set above.
      Master.Title = args.GridPanel.SearchConfig.Title;
    }
  }
}
