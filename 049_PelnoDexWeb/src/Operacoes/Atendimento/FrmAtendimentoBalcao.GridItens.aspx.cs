/*
 * Configures three grids on the counter-service page: service items, product items and a packaging
 * lookup. Each PrepareGrid handler gets the grid through ConsultaEventArgs and binds a new, empty
 * entity as the grid's search template. It then adds columns through lambdas rooted at that
 * entity, so each lambda names a property path such as Vendedor.PessoaFisica.Pessoa.NomeRazao. The
 * service-item grid adds optional columns according to the logged-in company's preferences. Its
 * filter method reads the current order key from a hidden field and restricts rows to that order.
 * All three grids turn off store auto-load, so their stores do not load on their own when
 * rendered.
 */
using System.Collections.Generic;
using Veltatec.Data.Framework.SqlCommand;
using Ext.Net;
using PelnoDex.Business.Preferencias.Empresa.OrdemServico;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Enums.Atendimento;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Util;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns; 
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments; 
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao : WPGenerica
    {

        /// <summary>
        /// Builds the service-item grid: a commission-split icon, service code, description, state,
        /// prices, discounts, optional surcharge and other-expense columns, total, technician code
        /// and name.
        /// </summary>
        private void gridServicoItens_PrepareGrid(ConsultaEventArgs args)
        {
            // One instance serves as the search template and as the root of every column lambda
            // below, so the lambdas and the template refer to the same entity.
            ServicoItemVO entityInstance = new ServicoItemVO();
            // Default ordering is by item Id.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.SearchConfig.UseClientSideRenderer = true;

            // Header is empty because the 25-pixel fixed column shows only an icon, so ConfigLabel
            // supplies the readable name. The custom config passes the tooltip service name
            // RateioComissaoServicoItem as a plain value.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.RateioComissao, new ColumnMetaData()
            {
                Sortable = false,
                Header = "",
                ConfigLabel = "Rateio Comissão",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-Rateio")),
                CustomConfig = new List<ConfigItem>() { new ConfigItem("tooltipService", "RateioComissaoServicoItem", ParameterMode.Value) }
            });

            // The service is shown by its numeric Id, formatted as an integer and left-aligned.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Servico.Id, new ColumnMetaData()
            {
                Alignment = Alignment.Left,
                Header = "Serviço",
                Width = 80,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData()
            {
                Header = "Descrição",
                Width = 300
            });

            // EnumRenderer displays the Estado enum instead of its raw value.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Estado",
                Width = 100,
                Renderer = new EnumRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioBruto, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Valor Un.",
                Width = 100,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Left,
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Qtde",
                Width = 100,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Left
            });

            // Two discount columns are kept apart: the per-item discount (Desconto) and the final
            // discount (Desc. Final).
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DescontoProdutoValor, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Desconto (R$)",
                Width = 110,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Left
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DescontoValor, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Desc. Final (R$)",
                Width = 120,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Left
            });

            // The preference is read for the logged-in company each time the grid is prepared.
            // Without it, these two surcharge columns are never added. Eleven columns are always
            // present. With only this preference on, the grid has 13, and the two extra columns
            // sit between Desc. Final and Pr. Total.
            if (PreferenciaEmpresaOrdemServicoBusiness.IsUsaAcrescimoServicoAtendimento(PageUtils.GetEmpresaLogada(this.Page)))
            {
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AcrescimoProdutoValor, new ColumnMetaData()
                {
                    Sortable = true,
                    Header = "Acréscimo (R$)",
                    Width = 110,
                    Renderer = new DecimalFlexRenderer(),
                    Alignment = Alignment.Left
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AcrescimoValor, new ColumnMetaData()
                {
                    Sortable = true,
                    Header = "Acrésc. Final (R$)",
                    Width = 120,
                    Renderer = new DecimalFlexRenderer(),
                    Alignment = Alignment.Left
                });
            }

            // This check is separate from the surcharge one and asks for the logged-in company
            // again. With both preferences on, the grid has 15 columns, and these two follow the
            // surcharge columns.
            if (PreferenciaEmpresaOrdemServicoBusiness.IsUsaOutrasDespesasServicoAtendimento(PageUtils.GetEmpresaLogada(this.Page)))
            {
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.OutrasDespesasProdutoValor, new ColumnMetaData()
                {
                    Sortable = true,
                    Header = "Outras Desp. (R$)",
                    Width = 110,
                    Renderer = new DecimalFlexRenderer(),
                    Alignment = Alignment.Left
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.OutrasDespesasValor, new ColumnMetaData()
                {
                    Sortable = true,
                    Header = "Outras Desp. Final (R$)",
                    Width = 120,
                    Renderer = new DecimalFlexRenderer(),
                    Alignment = Alignment.Left
                });
            }

            // The net total comes after all optional columns, so it stays in the same place
            // relative to the technician columns whatever preferences are set.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Pr. Total",
                Width = 100,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Left
            });

            // The Vendedor reference is labelled Técnico here; its Id column is followed by the
            // person's name.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Vendedor.Id, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Técnico",
                Width = 100,
                Renderer = new IntegerRenderer(),
                Alignment = Alignment.Left
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Vendedor.PessoaFisica.Pessoa.NomeRazao, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Nome",
                Width = 250
            });

            // Id is registered as an extra expression as well as used for ordering, so it stays
            // part of the search even though no column displays it.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Id);

        }

        /// <summary>
        /// Builds the product-item grid the same way as the service-item grid: the sale's lines
        /// with their packaging, description, state, prices, discounts, total and seller.
        /// </summary>
        private void gridAtendimentoItens_PrepareGrid(ConsultaEventArgs args)
        {
            AtendimentoItemVO entityInstance = new AtendimentoItemVO();
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.SearchConfig.UseClientSideRenderer = true;

            // Unlike the service grid, this one has no commission icon column and checks no
            // company preferences, so its nine columns are fixed.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData()
            {
                Alignment = Alignment.Left,
                Header = "Embalagem",
                Width = 80,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ean, new ColumnMetaData()
            {
                Header = "Ean",
                Width = 120
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData()
            {
                Header = "Descrição",
                Width = 300
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Estado",
                Width = 100,
                Renderer = new EnumRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioBruto, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Valor Un.",
                Width = 100,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Left
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Qtde",
                Width = 100,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Left
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DescontoProdutoValor, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Desconto (R$)",
                Width = 110,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Left
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DescontoValor, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Desc. Final (R$)",
                Width = 120,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Left
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Pr. Total",
                Width = 100,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Left
            });

            // Only the seller's name is shown; this grid has no separate seller Id column.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Vendedor.PessoaFisica.Pessoa.NomeRazao, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Vendedor",
                Width = 250
            });

            // Same as the service grid: Id is kept in the search without a visible column.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Id);
        }

        /// <summary>
        /// Limits the service-item grid to the current order, as the product-item grid is.
        /// </summary>
        private void gridServicoItens_PrepareGridFilters()
        {
            ServicoItemVO entityInstance = new ServicoItemVO();

            // Filters are set up on a fresh template before any pre-filter is added.
            gridServicoItens.GridPanel.InitFilters(entityInstance, false, false, false);

            // Order matters: the pre-filters below read this.Atendimento.Id, so the key taken from
            // the hidden field must be loaded into Atendimento first.
            ManagedEntityUtils.SetPrimaryKey(
                this.Atendimento, FormaterUtils.FormatString(this.HiddenAtendimento.StatelessValue));

            gridServicoItens.GridPanel.HideBtnFiltroTodos();

            // Rows are limited to the current order's Id.
            gridServicoItens.GridPanel.AddPreFilter(() => entityInstance.Atendimento.Id,
                this.Atendimento.Id, true);

            // Rows are also limited to the order's company, so the filter applies the order Id and
            // company Id together.
            gridServicoItens.GridPanel.AddPreFilter(() => entityInstance.Atendimento.Empresa.Id,
                this.Atendimento.Empresa.Id, true);

            // Items in the Invalido state are left out whatever the other filters allow.
            gridServicoItens.GridPanel.AddPreFilter(() => entityInstance.Estado != ServicoItemEstadoEnum.Invalido);
        }

        /// <summary>
        /// Sets up the lookup grid's filters from an empty packaging template and adds no
        /// pre-filters, so nothing here limits the rows it can show.
        /// </summary>
        private void UcConsultaEquivalencia_PrepareGridFilters()
        {
            try
            {
                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();

                UcConsultaEquivalencia.GridPanel.InitFilters(produtoEmbalagem, false, false, false);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the packaging lookup grid with three columns. Unlike the two item grids, it sets
        /// no default order, no client-side renderer flag and no extra expressions.
        /// </summary>
        private void UcConsultaEquivalencia_PrepareGrid(ConsultaEventArgs args)
        {
            ProdutoEmbalagemVO entityInstance = new ProdutoEmbalagemVO();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            // The packaging Id is shown as an integer under Embalagem.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData()
            {
                Header = "Embalagem",
                Width = 100,
                Alignment = Alignment.Left,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData()
            {
                Header = "Descrição",
                Width = 300,
                Renderer = new TextRenderer()
            });

            // The unit abbreviation comes through the packaging's ProdutoUnidade reference, and
            // this column is sortable.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoUnidade.Sigla, new ColumnMetaData()
            {
                Sortable = true,
                Header = "UN.",
                Width = 65,
                Renderer = new TextRenderer()
            });
        }
        /// <summary>
        /// Returns the base Master cast to WMGenericBase. The explicit cast throws
        /// InvalidCastException if the page runs under a master page of any other type.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master; }
        }
    }
}
