/*
 * Extends column metadata with a row renderer and a flag for adding a new line after the column.
 * The constructor applies the base defaults first, then turns the flag on and creates a
 * RowRenderer.
 */
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.UI.Entity.Controls.Grids.Columns
{
    public class RowBodyColumnMetaData : ColumnMetaData
    {
        /// <summary>
        /// Define se é adicionado uma nova linha depois da coluna ser adicionada na tabela
        /// </summary>
        public bool RenderNewLineAfter { get; set; }

        /// <summary>
        /// Renderizador de linha
        /// </summary>
        public RowRenderer RowRenderer { get; set; }

        public RowBodyColumnMetaData() : base()
        {
            RenderNewLineAfter = true;
            RowRenderer = new RowRenderer();
        }
    }
}
