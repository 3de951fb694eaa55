/*
 * Sets up the grids of the own-invoice operation page: the item list of the invoice, the list of
 * referenced access keys and the list of referenced coupon COO numbers. Each grid's FrmLoad
 * handler sets its entity type, store behaviour and columns. Each reference grid's
 * PrepareGridFilters handler rebuilds the page's NotaFiscalPropria property from the hidden
 * primary-key field and restricts rows to that invoice's company, model, series and number. That
 * property is shared with the rest of the partial class, so after either filter handler runs it
 * holds a fresh VO carrying only key data. Small getters at the end turn import-declaration
 * controls into strings, giving null when nothing was entered.
 */
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using Ext.Net;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Web.UI.Rendering;
using PButton = PelnoDex.Web.UI.Entity.Controls.PButton;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    public partial class FrmNotaFiscalPropriaOperacao : WPGenerica
    {
        #region PROPRIEDADES

        /// <summary>
        /// Hides the inherited Master with a typed view, so callers get WMGenericBase members
        /// without casting; the explicit cast throws InvalidCastException if the page runs under a
        /// master page of another type.
        /// </summary>
        public Gui.Master.Pages.WMGenericBase Master
        {
            // The cast runs on every access and no instance is cached, so it always reflects the
            // current base.Master.
            get { return (Gui.Master.Pages.WMGenericBase)base.Master; }
        }

        #endregion

        #region EVENTOS

        /// <summary>
        /// Builds the item grid: it fixes the entity type, paging, default order and column list
        /// once, when the grid loads. Data is fetched later, because AutoLoad is turned off below.
        /// </summary>
        private void gridProdutos_FrmLoad(ConsultaEventArgs args)
        {
            // The lambdas passed to AddColumn and OrderBy name property paths on this instance,
            // such as Cfop.Id. The same instance is also handed to SearchConfig as the search
            // entity.
            var entityInstance = new NotaFiscalPropriaItemVW();

            // Together with HasPagination below, rows arrive in pages of at most 1000 items.
            args.GridPanel.SetPageLimit(1000);
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // With AutoLoad off, the store stays empty until a load is triggered from other code,
            // for instance once an invoice is open.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = true;
            // The default order is by item Id, so rows follow the item code column unless the user
            // sorts by another sortable column.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);


            // The columns appear in the order they are added: identification and quantity columns
            // first, then the per-tax groups (CST, percentage, base, value) for ICMS, ICMS ST,
            // PIS, COFINS and IPI.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Id, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Código",
                Width = 80,
                Renderer = new IntegerRenderer()
            });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Cfop.Id, new ColumnMetaData()
            {
                Sortable = true,
                Header = "CFOP",
                Width = 60,
                Renderer = new TextRenderer()
            });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Ean, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Ean",
                Width = 90,
                Renderer = new TextRenderer()
            });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Embalagem",
                Width = 80,
                Renderer = new IntegerRenderer()
            });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Descricao, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Descrição",
                Width = 250,
                Renderer = new TextRenderer()
            });
            // Unlike its neighbours, this column does not set Sortable, so it uses
            // ColumnMetaData's default for that flag.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ValorUnitarioBruto, new ColumnMetaData
            {
                Header = "Valor Un.",
                Width = 80,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });
            // The "0.0000" format shows quantity to four decimal places, so 2.5 displays as
            // 2.5000. Weight further down uses "0.000", giving three places.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Quantidade, new ColumnMetaData
            {
                Sortable = true,
                Header = "Qtde",
                Width = 80,
                Renderer = new DoubleRenderer("0.0000"),
                Alignment = Alignment.Right
            });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DescontoValor, new ColumnMetaData
            {
                Sortable = true,
                Header = "Desconto",
                Width = 80,
                Renderer = new DoubleRenderer(),
                Alignment = Alignment.Right
            });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ValorTotalLiquido, new ColumnMetaData
            {
                Sortable = true,
                Header = "Total",
                Width = 90,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });

            // From here the tax columns are all marked Fixed, with a width of 80, except Base ICMS
            // ST at 100.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CstIcms.Id, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "CST ICMS",
                Width = 80,
                Renderer = new TextRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.IcmsPercentual, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "ICMS(%)",
                Width = 80,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BaseCalculoIcms, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "Base ICMS",
                Width = 80,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.IcmsValor, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "ICMS(R$)",
                Width = 80,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.IcmsStPercentual, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "ICMS ST(%)",
                Width = 80,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BaseCalculoIcmsSt, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "Base ICMS ST",
                Width = 100,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.IcmsStValor, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "ICMS ST(R$)",
                Width = 80,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.MvaPercentual, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "MVA(%)",
                Width = 80,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CstPis.Id, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "CST PIS",
                Width = 80,
                Renderer = new TextRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.PisPercentual, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "PIS(%)",
                Width = 80,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BaseCalculoPis, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "Base PIS",
                Width = 80,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.PisValor, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "PIS(R$)",
                Width = 80,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CstCofins.Id, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "CST COFINS",
                Width = 80,
                Renderer = new TextRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CofinsPercentual, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "COFINS(%)",
                Width = 80,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BaseCalculoCofins, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "Base COFINS",
                Width = 80,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CofinsValor, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "COFINS(R$)",
                Width = 80,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CstIpi.Id, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "CST IPI",
                Width = 80,
                Renderer = new TextRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.IpiPercentual, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "IPI(%)",
                Width = 80,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BaseCalculoIpi, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "Base IPI",
                Width = 80,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.IpiValor, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "IPI(R$)",
                Width = 80,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Right
            });

            // No Renderer is set here, so the tax rule Id is shown with the column's default
            // rendering.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.RegraTributaria.Id, new ColumnMetaData()
            {
                Sortable = true,
                Fixed = true,
                Header = "Regra Trib",
                Width = 80,
                Alignment = Alignment.Right
            });

            // Peso is the last column and is not Fixed, like the leading identification columns.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Peso, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Peso",
                Width = 80,
                Renderer = new DoubleRenderer("0.000"),
                Alignment = Alignment.Right
            });
        }

        /// <summary>
        /// Restricts the access-key grid to the keys referenced by the invoice whose primary key
        /// sits in hiddenNotaPrimaryKey.
        /// </summary>
        private void gridChaveRef_PrepareGridFilters()
        {
            var entityInstance = new NotaFiscalPropriaReferenciadaVO();

            // The hidden value is first formatted to a string and tested for emptiness; only a
            // non-empty key leads to filtering by invoice fields.
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
            {
                // Assigns a new VO to the page-wide NotaFiscalPropria property, replacing any
                // instance held before. Its key fields come only from the hidden value, not from a
                // database read.
                NotaFiscalPropria = new NotaFiscalPropriaVO();
                ManagedEntityUtils.SetPrimaryKey(NotaFiscalPropria, FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));

                // Four pre-filters match the reference rows to the invoice through its company Id,
                // model Id, series and number. These are read from the fields SetPrimaryKey has
                // just filled from the hidden key.
                gridChaveRef.AddPreFilter(() => entityInstance.NotaFiscalPropria.Empresa.Id, NotaFiscalPropria.Empresa.Id);
                gridChaveRef.AddPreFilter(() => entityInstance.NotaFiscalPropria.Modelo.Id, NotaFiscalPropria.Modelo.Id);
                gridChaveRef.AddPreFilter(() => entityInstance.NotaFiscalPropria.Serie, NotaFiscalPropria.Serie);
                gridChaveRef.AddPreFilter(() => entityInstance.NotaFiscalPropria.Numero, NotaFiscalPropria.Numero);
            }
            else
            {
                // With no invoice key, the grid is filtered on Chave equal to "-1". This keeps it
                // restricted rather than running without any pre-filter when no invoice is loaded.
                gridChaveRef.AddPreFilter(() => entityInstance.Chave, "-1");
            }

        }
        /// <summary>
        /// Sets the access-key grid up as a bare list: one column, no headers and no footer
        /// toolbar. Unlike the item grid, its store loads automatically.
        /// </summary>
        private void gridChaveRef_FrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new NotaFiscalPropriaReferenciadaVO();

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // AutoLoad is on, so the store loads on its own, with the pre-filters from
            // gridChaveRef_PrepareGridFilters applied.
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.FooterToolBar.Visible = false;
            // With headers hidden, the Header text below is not displayed and each row shows only
            // the key.
            args.GridPanel.HideHeaders = true;

            // Each key is drawn at font size 13 in bold by CustomTextRenderer.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Chave, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Chave",
                Renderer = new CustomTextRenderer()
                {
                    FontSize = 13,
                    FontWeight = FontWeight.Bold
                }
            });
        }

        /// <summary>
        /// Mirrors gridChaveRef_PrepareGridFilters for the coupon grid: the same hidden-key check
        /// and the same four invoice filters.
        /// </summary>
        private void gridCupomRef_PrepareGridFilters()
        {
            var entityInstance = new NotaFiscalPropriaCupomReferenciadoVO();

            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
            {
                // Sets NotaFiscalPropria again. Whichever of the two filter handlers runs last
                // leaves its own new instance in the property.
                NotaFiscalPropria = new NotaFiscalPropriaVO();
                ManagedEntityUtils.SetPrimaryKey(NotaFiscalPropria, FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));

                gridCupomRef.AddPreFilter(() => entityInstance.NotaFiscalPropria.Empresa.Id, NotaFiscalPropria.Empresa.Id);
                gridCupomRef.AddPreFilter(() => entityInstance.NotaFiscalPropria.Modelo.Id, NotaFiscalPropria.Modelo.Id);
                gridCupomRef.AddPreFilter(() => entityInstance.NotaFiscalPropria.Serie, NotaFiscalPropria.Serie);
                gridCupomRef.AddPreFilter(() => entityInstance.NotaFiscalPropria.Numero, NotaFiscalPropria.Numero);
            }
            else
            {
                // Without an invoice key, rows are filtered on NumeroCOO equal to the integer -1,
                // the numeric counterpart of the "-1" key filter used by the access-key grid.
                gridCupomRef.AddPreFilter(() => entityInstance.NumeroCOO, -1);
            }
        }
        /// <summary>
        /// Configured like the access-key grid, but its single bold column shows the coupon COO
        /// number.
        /// </summary>
        private void gridCupomRef_FrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new NotaFiscalPropriaCupomReferenciadoVO();

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.FooterToolBar.Visible = false;
            args.GridPanel.HideHeaders = true;

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.NumeroCOO, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Número COO",
                Renderer = new CustomTextRenderer()
                {
                    FontSize = 13,
                    FontWeight = FontWeight.Bold
                }
            });
        }
        #endregion

        /// <summary>
        /// Reads the combo as a nullable UnidadeFederativa. When nothing is selected the
        /// null-conditional yields null; otherwise the enum member's name is returned as a string.
        /// </summary>
        string GetCmbDiUfDesembaraco() => (cmbDiUfDesembaraco.GetValue<UnidadeFederativa?>())?.ToString();

        /// <summary>
        /// Same conversion as the method above, applied to the cmdDiUfAdquirente combo.
        /// </summary>
        string GetCmdDiUfAdquirente() => (cmdDiUfAdquirente.GetValue<UnidadeFederativa?>())?.ToString();

        /// <summary>
        /// Returns the CNPJ text after StringUtils.RemoveSimbols, or null when nothing is left.
        /// </summary>
        string GetTxtDiCnpjAdquirente()
        {
            var value = StringUtils.RemoveSimbols(txtDiCnpjAdquirente.Text);
            // Both null and "" become null, so callers never receive an empty string. Whitespace
            // is not caught by this check.
            if (string.IsNullOrEmpty(value)) return null;
            return value;
        }

        /// <summary>
        /// Returns the drawback number text exactly as typed, with no symbol removal, or null when
        /// the box is empty.
        /// </summary>
        string GetTxtAdiNumeroDrawback()
        {
            var value = txtAdiNumeroDrawback.Text;
            // IsNullOrEmpty does not treat whitespace as empty, so a value of only spaces is
            // returned unchanged rather than as null.
            if (string.IsNullOrEmpty(value)) return null;
            return value;

        }
    }
}
