/*
 * Supplies the library's icons without image files: each property calls Icone, which draws one
 * symbol in black bold 14-pixel sans-serif, centred on a new transparent 24×24 bitmap. Several
 * properties share a symbol, so their icons look identical. Each read creates a bitmap that
 * nothing here keeps, so the caller owns it and disposes it.
 */
using System.Drawing;
using System.Drawing.Text;

namespace Veltatec.Win.UI.Properties
{
    /// <summary>
    /// Icons of the library's buttons and screens, drawn as a symbol on a transparent square; each
    /// read gives a new bitmap.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// Edge length in pixels of every icon; the 14-pixel font fits inside it.
        /// </summary>
        private const int TAMANHO = 24;

        public static Bitmap ImgBtnAbastecimento => Icone("⛽");
        public static Bitmap ImgBtnAguardarEnvio => Icone("⌛");
        public static Bitmap ImgBtnAreaTransferencia => Icone("⎘");
        public static Bitmap ImgBtnArquivo => Icone("🗎");
        public static Bitmap ImgBtnAtualizar => Icone("⟳");
        public static Bitmap ImgBtnCancelar => Icone("✕");
        public static Bitmap ImgBtnCheckList => Icone("☑");
        public static Bitmap ImgBtnCheckedCircle => Icone("✔");
        public static Bitmap ImgBtnConfigurar => Icone("⚙");
        public static Bitmap ImgBtnConfirmar => Icone("✓");
        public static Bitmap ImgBtnDeliveryMoto => Icone("🛵");
        public static Bitmap ImgBtnDownload => Icone("↓");
        public static Bitmap ImgBtnFavorito => Icone("★");
        public static Bitmap ImgBtnFavoritoVazado => Icone("☆");
        public static Bitmap ImgBtnFechar => Icone("✕");
        public static Bitmap ImgBtnImprimir => Icone("⎙");
        public static Bitmap ImgBtnInfo => Icone("i");
        public static Bitmap ImgBtnIniciar => Icone("▶");
        public static Bitmap ImgBtnLocked => Icone("■");
        public static Bitmap ImgBtnLockedOutline => Icone("□");
        public static Bitmap ImgBtnlogout => Icone("⇥");
        public static Bitmap ImgBtnMais => Icone("+");
        public static Bitmap ImgBtnMaximizar => Icone("□");
        public static Bitmap ImgBtnMenu => Icone("≡");
        public static Bitmap ImgBtnMinimizar => Icone("_");
        public static Bitmap ImgBtnPesquisar => Icone("⌕");
        public static Bitmap ImgBtnPesquisarChecked => Icone("⌕");
        public static Bitmap ImgBtnRestaurar => Icone("❐");
        public static Bitmap ImgBtnSair => Icone("⏻");
        public static Bitmap ImgBtnSetaBaixo => Icone("▼");
        public static Bitmap ImgBtnSetaCima => Icone("▲");
        public static Bitmap ImgBtnUnlocked => Icone("▢");
        public static Bitmap ImgBtnUpload => Icone("↑");
        public static Bitmap ImgBtnVenda => Icone("$");
        public static Bitmap ImgBtnVoltar => Icone("←");
        public static Bitmap ImgLoader => Icone("…");
        public static Bitmap ImgLogoCalsalio1FundoBranco => Icone("V");

        private static Bitmap Icone(string simbolo)
        {
            // Bitmap(width, height) uses 32-bit ARGB with every pixel transparent, which keeps the
            // area around the glyph clear.
            var bitmap = new Bitmap(TAMANHO, TAMANHO);

            // The Graphics, Font and StringFormat are disposed at the end of the block; only the
            // bitmap leaves the method.
            using (var g = Graphics.FromImage(bitmap))
            using (var fonte = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold, GraphicsUnit.Pixel))
            using (var formato = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                // AntiAliasGridFit smooths the glyph edges against the transparent background.
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                // Centring in both directions inside the full-size rectangle puts the symbol in
                // the middle whatever its width.
                g.DrawString(simbolo, fonte, Brushes.Black, new RectangleF(0, 0, TAMANHO, TAMANHO), formato);
            }

            return bitmap;
        }
    }
}
