/*
 * Shows a sales receipt as a vertical stack of row controls, one for each sold item number. Each
 * sale builds a row through the inner collection, which keys it by the item number as text and
 * tints it. The collection hands the row back so the panel can size it, add it and scroll to it.
 * Cancelling and value updates look the row up by the same key, change it in place and ignore
 * numbers never sold. ClearRows empties the panel and starts a fresh collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Gui.UserControls.GridRow;
using PelnoDex.PDV.Extensions;

namespace PelnoDex.PDV.Gui.Panels
{
    public class PanelGridCupom : FlowLayoutPanel
    {
        /// <summary>
        /// Number of the most recent sold item; reset to 0 by ClearRows.
        /// </summary>
        public int UltimoItem { get; private set; }

        private UcGridRowCupomCollection rows = new UcGridRowCupomCollection();

        public IList<UcGridItemCupom> Rows
        {
            get { return GetRows(); }
        }

        public string UltimaDescricao { get; private set; }

        private IList<UcGridItemCupom> GetRows()
        {
            // Copies the rows into a new array, so adding to or removing from the returned list
            // leaves the panel unchanged.
            return rows != null ? rows.Values.ToArray() : new UcGridItemCupom[] { };
        }

        /// <summary>
        /// Registro da venda do item no cupom.
        /// </summary>
        public void VenderItem(
            int? item
            , string codigo
            , string descricao
            , string unidade
            , decimal quantidade
            , decimal precoUnitario
            , decimal descontoValor
            , decimal precoTotal
            , ComandaVO mesa
            , VendedorVO vendedor
            , DateTime? dataHora
            , bool isPromocaoAtiva
            )
        {
            // A sale with no item number adds no row and leaves the last item and description
            // unchanged.
            if (!item.HasValue)
                return;

            var grid = rows.VenderItem(
                  item.Value
                , codigo
                , descricao
                , unidade
                , quantidade
                , precoUnitario
                , descontoValor
                , precoTotal
                , mesa
                , vendedor
                , dataHora
                , isPromocaoAtiva
                );

            // Width is capped at the panel width minus the vertical scrollbar, so a row fits
            // beside the scrollbar; a height of 0 leaves the height unbounded, letting AutoSize
            // grow the row.
            grid.MaximumSize = new System.Drawing.Size(this.Width - SystemInformation.VerticalScrollBarWidth, 0);
            grid.AutoSize = true;

            Controls.Add(grid);

            ScrollControlIntoView(grid);

            // Set only after the row is in place; a duplicate item number throws in the collection
            // before this point.
            UltimoItem = item.Value;
            UltimaDescricao = descricao;
        }

        /// <summary>
        /// Registro do cancelamento do item no cupom.
        /// </summary>
        public void CancelarItem(int item)
        {
            rows.CancelarItem(item);
        }

        /// <summary>
        /// Atualiza os valores do item no cupom.
        /// </summary>
        public void AtualizarValoresItem(int item, decimal quantidade, decimal precoUnitario, decimal descontoValor, decimal precoTotal)
        {
            rows.AtualizarValoresItem(item, quantidade, precoUnitario, descontoValor, precoTotal);
        }

        /// <summary>
        /// Elimina as linhas da grade itens do cupom.
        /// </summary>
        public void ClearRows()
        {
            UltimoItem = 0;
            UltimaDescricao = string.Empty;

            this.ClearControls();

            // A new empty collection lets the same item numbers be sold again without
            // duplicate-key errors.
            rows = null;
            rows = new UcGridRowCupomCollection();
        }

        #region Inner Class

        /// <summary>
        /// Maps each item number, as a string, to its row control; Dispose disposes every row it
        /// holds.
        /// </summary>
        private sealed class UcGridRowCupomCollection : Dictionary<string, UcGridItemCupom>, IDisposable
        {
            private void Add(UcGridItemCupom gridRow)
            {
                // Count is read before the row is added, so the first row (Count 0) is
                // transparent, the second white, and so on.
                gridRow.BackColor = Count % 2 == 0 ? Color.Transparent : Color.White;

                decimal desconto = gridRow.DescontoValor;

                if (desconto > 0)
                {
                    gridRow.AplicarCorDesconto();
                }

                // Dictionary.Add throws ArgumentException when the item number is already present.
                base.Add(gridRow.Item, gridRow);
            }

            internal UcGridItemCupom VenderItem(
                int item
                , string codigo
                , string descricao
                , string unidade
                , decimal quantidade
                , decimal precoUnitario
                , decimal descontoValor
                , decimal precoTotal
                , ComandaVO comanda
                , VendedorVO vendedor
                , DateTime? dataHora
                , bool isPromocaoAtiva
                )
            {
                // Net line total shown on the row, e.g. a total of 10.00 with a 1.50 discount
                // gives 8.50.
                var precoTotalLiquido = precoTotal - descontoValor;

                var uc = new UcGridItemCupom()
                {
                    TabStop = false,
                    Item = item.ToString(),
                    Codigo = codigo,
                    Descricao = descricao,
                    Unidade = unidade,
                    Quantidade = quantidade,
                    DescontoValor = descontoValor,
                    Preco = precoUnitario,
                    PrecoTotalLiquido = precoTotalLiquido,
                    IsPromocaoAtiva = isPromocaoAtiva
                };

                // Order pad, seller and time are filled only when all three are given; otherwise
                // those fields keep their defaults.
                if (comanda != null && vendedor != null && dataHora.HasValue)
                {
                    uc.Comanda = $"{comanda.Id} - {comanda.DefaultText}";
                    uc.Vendedor = $"{vendedor.Id} - {vendedor.DefaultText}";
                    uc.DataHora = FormaterUtils.FormatDateTime(dataHora);
                }

                Add(uc);
                return uc;
            }

            internal void CancelarItem(int item)
            {
                var key = item.ToString();
                if (!ContainsKey(key))
                    return;

                // The row is not removed from the collection or the panel; AplicarCorCancelamento
                // is applied to it.
                base[key].AplicarCorCancelamento();
            }

            internal void AtualizarValoresItem(int item, decimal quantidade, decimal precoUnitario, decimal descontoValor, decimal precoTotal)
            {
                var key = item.ToString();
                if (!ContainsKey(key))
                    return;

                // Same net computation as in VenderItem, so an updated row shows total minus
                // discount.
                var precoTotalLiquido = precoTotal - descontoValor;

                var uc = this[key];
                if (uc != null)
                {
                    uc.Quantidade = quantidade;
                    uc.DescontoValor = descontoValor;
                    uc.Preco = precoUnitario;
                    uc.PrecoTotalLiquido = precoTotalLiquido;
                }
            }

            public void Dispose()
            {
                foreach (var kvp in this)
                {
                    kvp.Value.Dispose();
                }
            }
        }
        #endregion
    }
}
