/*
 * Builds the column layouts of the point-of-sale grids, one method per screen, and each column is
 * bound to a member of a view or value object. Each Configure method first applies the grid's
 * shared defaults and the regular font, then adds columns in display order with captions,
 * alignment, sizing and number or date formats. Column names come from GetColumnName over lambdas
 * on a throwaway entity instance, so renaming an entity property is checked by the compiler and
 * carries over to the binding. ConfigureDetalheTabelaPreco alone reads application configuration
 * to decide whether its cost and markup columns appear.
 */
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Helpers;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace PelnoDex.PDV.Extensions
{
    public static class PdvDataGridExtension
    {
        /// <summary>
        /// Casts to DataGridView and forwards to the shared DataGridExtension helper, so code
        /// holding a PDataGridView needs only one extension call. The name it returns is what the
        /// Configure methods below put into Name and DataPropertyName.
        /// </summary>
        public static string GetColumnName(this PDataGridView dataGrid, Expression<System.Func<object>> expression)
        {
            return DataGridExtension.GetColumnName((DataGridView)dataGrid, expression);
        }

        /// <summary>
        /// Lays out the items grid: an optional selection checkbox first, then a hidden column and
        /// five visible product columns. Because the checkbox comes first, passing false shifts
        /// every later column one index left, for example Descrição moves from index 3 to index 2,
        /// so code that reaches these columns by index must match the flag used here.
        /// </summary>
        public static void ConfigureAtendimentoItemMesa(this PDataGridView dataGrid, bool showCheckColumn = true)
        {
            dataGrid.ConfigureDefaultAttributes();
            dataGrid.SetDefaultFontSize(FontStyle.Regular);

            // The instance exists so the lambdas below have members to name.
            AtendimentoItemTempVW entity = new AtendimentoItemTempVW();

            if (showCheckColumn)
            {
                // Unbound column: it has no DataPropertyName, so its ticks stay in the grid cells
                // and are not written to the bound items. Its Name is the handle for reading it.
                dataGrid.AddColumn(new DataGridViewCheckBoxColumn
                {
                    Name = "CheckBoxColumn",
                    HeaderText = "Selecionar",
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader,
                });
            }

            // Name is the literal Id while DataPropertyName comes from the Item member, so lookups
            // by name use Id even though the bound property is a different one. Visible is false,
            // so the value is bound but not shown.
            dataGrid.AddColumn(new DataGridViewTextBoxColumn
            {
                Name = "Id",
                DataPropertyName = dataGrid.GetColumnName(() => entity.Item),
                HeaderText = "ID",
                Visible = false
            });

            // Descrição is the only Fill column here, so it takes the width left after the
            // AllCells columns have sized to their content.
            dataGrid.AddColumn(() => entity.Produto.Id, "Produto", DataGridViewAutoSizeColumnMode.AllCells, DataGridViewContentAlignment.MiddleRight);
            dataGrid.AddColumn(() => entity.Descricao, "Descrição", DataGridViewAutoSizeColumnMode.Fill, DataGridViewContentAlignment.MiddleLeft);
            // The #,##0.00 format gives group separators and two decimals in the current culture,
            // so 1234.5 shows as 1,234.50 under en-US and as 1.234,50 under pt-BR.
            dataGrid.AddColumn(() => entity.PrecoUnitarioBruto, "Pr. Unit", DataGridViewAutoSizeColumnMode.AllCells, format: "#,##0.00", DataGridViewContentAlignment.MiddleRight);
            dataGrid.AddColumn(() => entity.Quantidade, "Qtde", DataGridViewAutoSizeColumnMode.AllCells, DataGridViewContentAlignment.MiddleRight);
            dataGrid.AddColumn(() => entity.PrecoTotalLiquido, "Pr. Total", DataGridViewAutoSizeColumnMode.AllCells, format: "#,##0.00", DataGridViewContentAlignment.MiddleRight);
        }

        /// <summary>
        /// Lays out the payment grid: a hidden Id column, then the payment form code, its
        /// description, the installment count and the amount. Each column gets the same string as
        /// Name and DataPropertyName, so a cell can be reached by the property name that
        /// GetColumnName returns.
        /// </summary>
        public static void ConfigurePagamentoFaturamento(this PDataGridView dataGrid)
        {
            dataGrid.ConfigureDefaultAttributes();
            dataGrid.SetDefaultFontSize(FontStyle.Regular);

            AtendimentoFaturamentoTempVO entity = new AtendimentoFaturamentoTempVO();
            string propertyName = dataGrid.GetColumnName(() => entity.Id);
            DataGridViewTextBoxColumn dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
            {
                Name = propertyName,
                DataPropertyName = propertyName,
                HeaderText = "ID",
                Visible = false
            };
            dataGrid.AddColumn(dataGridViewTextBoxColumn);

            // The lambda reaches through FormaPagamento, so the name it yields must match a
            // property the bound rows expose. ColumnHeader sizing fits the column to its caption,
            // and MinimumWidth 110 keeps it from getting narrower than that.
            propertyName = dataGrid.GetColumnName(() => entity.FormaPagamento.Id);
            dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
            {
                Name = propertyName,
                DataPropertyName = propertyName,
                HeaderText = "Forma Pagto",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader,
                MinimumWidth = 110,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = DataGridViewContentAlignment.MiddleRight
                }
            };
            dataGrid.AddColumn(dataGridViewTextBoxColumn, DataGridViewContentAlignment.MiddleRight);

            propertyName = dataGrid.GetColumnName(() => entity.FormaPagamento.Descricao);
            dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
            {
                Name = propertyName,
                DataPropertyName = propertyName,
                HeaderText = "Descrição",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
            };
            dataGrid.AddColumn(dataGridViewTextBoxColumn);

            propertyName = dataGrid.GetColumnName(() => entity.QuantidadeParcelas);
            dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
            {
                Name = propertyName,
                DataPropertyName = propertyName,
                HeaderText = "Parcelas",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = DataGridViewContentAlignment.MiddleRight
                }
            };
            dataGrid.AddColumn(dataGridViewTextBoxColumn, DataGridViewContentAlignment.MiddleRight);

            // ColumnHeader sizing ties the width to the caption only, so the column does not grow
            // with the amounts it shows.
            propertyName = dataGrid.GetColumnName(() => entity.Valor);
            dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
            {
                Name = propertyName,
                DataPropertyName = propertyName,
                HeaderText = "Valor",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = DataGridViewContentAlignment.MiddleRight,
                    Format = "#,##0.00",
                }
            };
            dataGrid.AddColumn(dataGridViewTextBoxColumn, DataGridViewContentAlignment.MiddleRight);
        }

        /// <summary>
        /// Lays out the installment grid: a hidden Id column captioned Parcela, issue and due
        /// dates, document number and value, with Name and DataPropertyName equal for each column.
        /// </summary>
        public static void ConfigurePagamentoFaturamentoParcela(this PDataGridView dataGrid)
        {
            dataGrid.ConfigureDefaultAttributes();
            dataGrid.SetDefaultFontSize(FontStyle.Regular);

            AtendimentoFaturamentoParcelaTempVO entity = new AtendimentoFaturamentoParcelaTempVO();
            string propertyName = dataGrid.GetColumnName(() => entity.Id);
            DataGridViewTextBoxColumn dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
            {
                Name = propertyName,
                DataPropertyName = propertyName,
                HeaderText = "Parcela",
                Visible = false
            };
            dataGrid.AddColumn(dataGridViewTextBoxColumn);

            // In dd/MM/yyyy the day and month are padded to two digits and the year to four, and
            // the slash is replaced by the current culture's date separator.
            propertyName = dataGrid.GetColumnName(() => entity.Emissao);
            dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
            {
                Name = propertyName,
                DataPropertyName = propertyName,
                HeaderText = "Emissão",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Format = "dd/MM/yyyy"
                }
            };
            dataGrid.AddColumn(dataGridViewTextBoxColumn);

            propertyName = dataGrid.GetColumnName(() => entity.Vencimento);
            dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
            {
                Name = propertyName,
                DataPropertyName = propertyName,
                HeaderText = "Vencimento",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Format = "dd/MM/yyyy"
                }
            };
            dataGrid.AddColumn(dataGridViewTextBoxColumn);

            // Nr. Documento is the only Fill column, so it takes whatever width the other columns
            // leave.
            propertyName = dataGrid.GetColumnName(() => entity.NumeroDocumento);
            dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
            {
                Name = propertyName,
                DataPropertyName = propertyName,
                HeaderText = "Nr. Documento",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
            };
            dataGrid.AddColumn(dataGridViewTextBoxColumn);

            propertyName = dataGrid.GetColumnName(() => entity.Valor);
            dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
            {
                Name = propertyName,
                DataPropertyName = propertyName,
                HeaderText = "Valor",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = DataGridViewContentAlignment.MiddleRight,
                    Format = "#,##0.00",
                }
            };
            dataGrid.AddColumn(dataGridViewTextBoxColumn, DataGridViewContentAlignment.MiddleRight);
        }


        /// <summary>
        /// Lays out the price-table detail grid: table, description, sale price and wholesale
        /// price, plus purchase price, cost price and their markups when configuration allows.
        /// Unlike the other methods, it adds columns straight to Columns rather than through
        /// AddColumn, and it ends with ConfigureHeaderStyle.
        /// </summary>
        public static void ConfigureDetalheTabelaPreco(this PDataGridView dataGrid)
        {
            dataGrid.ConfigureDefaultAttributes();

            dataGrid.SetDefaultFontSize(FontStyle.Regular);

            ProdutoTabelaPrecoVW entity = new ProdutoTabelaPrecoVW();

            string propertyName = dataGrid.GetColumnName(() => entity.TabelaPrecoId);
            DataGridViewTextBoxColumn dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
            {
                DataPropertyName = propertyName,
                Name = propertyName,
                HeaderText = "Tabela",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells
            };
            dataGrid.Columns.Add(dataGridViewTextBoxColumn);

            propertyName = dataGrid.GetColumnName(() => entity.Descricao);
            dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
            {
                DataPropertyName = propertyName,
                Name = propertyName,
                HeaderText = "Descrição",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
            };
            dataGrid.Columns.Add(dataGridViewTextBoxColumn);

            propertyName = dataGrid.GetColumnName(() => entity.PrecoVenda);
            // No AutoSizeMode is set, so the column takes the grid's own mode, and the fixed Width
            // of 85 holds only when that mode resolves to None.
            dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
            {
                DataPropertyName = propertyName,
                Name = propertyName,
                HeaderText = "Pr. Venda",
                Width = 85,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = DataGridViewContentAlignment.MiddleRight,
                    Format = "#,##0.00"
                }
            };
            dataGrid.Columns.Add(dataGridViewTextBoxColumn);

            propertyName = dataGrid.GetColumnName(() => entity.PrecoAtacado);
            dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
            {
                DataPropertyName = propertyName,
                Name = propertyName,
                HeaderText = "Pr. Atacado",
                Width = 85,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = DataGridViewContentAlignment.MiddleRight,
                    Format = "#,##0.00"
                }
            };
            dataGrid.Columns.Add(dataGridViewTextBoxColumn);

            // The flag is read once while the columns are built, so the grid ends up with 4
            // columns when it is false and 8 when it is true. Toggling it later changes nothing
            // until the grid is configured again, so code that reads the cost columns has to check
            // the same flag or look the columns up by name.
            if (AppConfig.Venda.IsMostrarProdutoPrecoCustoF9)
            {
                propertyName = dataGrid.GetColumnName(() => entity.PrecoCompra);
                dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
                {
                    DataPropertyName = propertyName,
                    Name = propertyName,
                    HeaderText = "Pr. Compra",
                    Width = 85,
                    DefaultCellStyle = new DataGridViewCellStyle
                    {
                        Alignment = DataGridViewContentAlignment.MiddleRight,
                        Format = "#,##0.00"
                    }
                };
                dataGrid.Columns.Add(dataGridViewTextBoxColumn);

                propertyName = dataGrid.GetColumnName(() => entity.MarkupPrecoCompra);
                dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
                {
                    DataPropertyName = propertyName,
                    Name = propertyName,
                    HeaderText = "Makp Compra",
                    Width = 100,
                    DefaultCellStyle = new DataGridViewCellStyle
                    {
                        Alignment = DataGridViewContentAlignment.MiddleRight,
                        Format = "#,##0.00"
                    }
                };
                dataGrid.Columns.Add(dataGridViewTextBoxColumn);

                propertyName = dataGrid.GetColumnName(() => entity.PrecoCusto);
                dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
                {
                    DataPropertyName = propertyName,
                    Name = propertyName,
                    HeaderText = "Pr. Custo",
                    Width = 85,
                    DefaultCellStyle = new DataGridViewCellStyle
                    {
                        Alignment = DataGridViewContentAlignment.MiddleRight,
                        Format = "#,##0.00"
                    }
                };
                dataGrid.Columns.Add(dataGridViewTextBoxColumn);

                propertyName = dataGrid.GetColumnName(() => entity.MarkupPrecoCusto);
                dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
                {
                    DataPropertyName = propertyName,
                    Name = propertyName,
                    HeaderText = "Makp Custo",
                    Width = 100,
                    DefaultCellStyle = new DataGridViewCellStyle
                    {
                        Alignment = DataGridViewContentAlignment.MiddleRight,
                        Format = "#,##0.00"
                    }
                };
                dataGrid.Columns.Add(dataGridViewTextBoxColumn);
            }

            // Runs after every column exists, the optional ones included, so whatever it applies
            // covers the final column set.
            dataGrid.ConfigureHeaderStyle();
        }
    }
}
