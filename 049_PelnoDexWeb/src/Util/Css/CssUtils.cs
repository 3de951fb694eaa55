/*
 * Holds CSS class names and inline style snippets for the web pages, plus a helper that links the
 * child-page stylesheet into a page. The string constants are plain values that other code can use
 * as CSS class names or inline style text. AddChildPagesCss builds a stylesheet file name that
 * includes the version, resolves it against the page through ControlUtils.ResolveUrl, and appends
 * an HtmlLink to the page's server-side head.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.Util.Css
{
    public partial class CssUtils
    {
        /// <summary>
        /// These are public const fields, so C# copies their values into every assembly that
        /// references them at compile time; changing a value here does not reach those assemblies
        /// until they are rebuilt.
        /// </summary>
        public const string ICON_DAV_PRE_VENDA = "css-class-dav-pre-venda";
        public const string ICON_CONTINUAR_ATENDIMENTO = "css-class-icon-continuar-atendimento";
        public const string ICON_ATUALIZAR = "css-class-icon-Atualizar";
        public const string ICON_GREEN_CIRCLE = "css-class-icon-GreenCircle";
        public const string ICON_RED_CIRCLE = "css-class-icon-RedCircle";
        public const string ICON_LANCAR_NOTA_FISCAL = "css-class-lancar-nota-fiscal";
        public const string ICON_CANCELAR_NFE = "css-class-icon-cancelar-nfe";
        public const string ICON_ENVIAR_EMAIL_NFE = "css-class-icon-enviar-nfe";
        public const string ICON_ENVIAR_NFE = "css-class-icon-enviar-nfe";
        public const string ICON_INUTILUZAR_NFE = "css-class-icon-inutilizar-nfe";
        public const string ICON_CLOCK = "css-class-icon-clock";
        public const string ICON_WEB = "css-class-icon-web";
        public const string ICON_WEB_BUTTON = "css-class-icon-web-button";
        public const string ICON_BLUE_CIRCLE = "css-class-icon-BlueCircle";
        public const string ICON_REMESSA_RETORNO = "css-class-icon-RemessaRetorno";
        public const string ICON_EXPORTAR = "css-class-icon-exportar";
        public const string ICON_FORMACAO_PRECO = "css-class-icon-formacao-preco";
        public const string ICON_CONFIRMAR_ESTOQUE = "css-class-confirmar-estoque";
        public const string ICON_EXPORTAR_ETIQUETA = "css-class-icon-exportar-etiqueta";
        public const string ICON_GERAR_CLASSIFICACAO = "css-class-icon-gerar-classificacao";
        public const string ICON_CONCLUIR_PRE_VENDA = "css-class-concluir-pre-venda";
        public const string ICON_INCLUIR = "css-class-btnIncluir";
        public const string ICON_EDITAR = "css-class-btnEditar";
        public const string ICON_EXCLUIR = "css-class-btnExcluir";
        public const string ICON_DETALHAR = "css-class-btnDetalhar";
        public const string ICON_CANCELAR = "css-class-btnCancelar";
        public const string ICON_ENVIAR_EMAIL = "css-class-btnEnviarEmail";
        public const string ICON_CONFIRMAR = "css-class-btnConfirmar";
        public const string ICON_MERGE = "css-class-btnMerge";
        public const string ICON_LANCAR_NFE = "css-class-lancar-nfe";
        /// <summary>
        ///     Cria um ponto de exclamação dentro de um triângulo amarelo
        /// </summary>
        public const string ICON_ATENCAO = "css-class-icon-Atencao";
        public const string ICON_VISUALIZAR = "css-class-icon-Visualizar";
        public const string ICON_DOWNLOAD = "css-class-icon-Download";
        public const string ICON_ATENDIMENTO = "css-class-icon-atendimento";
        public const string ICON_ORDEM_SERVICO = "css-class-btnOrdemServico";
        public const string ICON_PADRAO = "css-class-icon-Flag";
        public const string ICON_IMPRIMIR = "css-class-icon-print";
        public const string ICON_IMPRIMIR_RELATORIO = "css-class-icon-print-relatorio";
        public const string ICON_DELIVERY = "css-class-icon-Delivery";
        public const string ICON_DELIVERY_GRID = "css-class-icon-DeliveryGrid";
        public const string ICON_REFUND = "css-class-icon-Refund";
        public const string ICON_CAMERA = "css-class-icon-Camera";
        public const string ICON_CHECK_BLACK = "css-class-icon-Check-Black";
        public const string ICON_CHECK_BLACK_EYE = "css-class-icon-Check-Black-Eye";
        public const string ICON_RETURN = "css-class-menu-Return";
        public const string ICON_CONFIRMAR_FATURAMENTO = "css-class-icon-confirmar-faturamento";
        public const string ICON_INFORMACAO = "css-class-icon-Informacao";
        public const string ICON_SEND = "css-class-icon-Send";
        public const string ICON_ENCAMINHAR = "css-class-icon-Encaminhar";
        public const string ICON_ACOES = "css-class-Preferences";
        public const string ICON_AMPULHETA = "css-class-icon-ampulheta";
        public const string ICON_VOLTAR = "css-class-btnVoltar";
        public const string ICON_HALF_CIRCLE = "css-class-icon-HalfCircle";
        public const string ICON_DESVINCULAR = "css-class-icon-Unlink";
        public const string ICON_JUSTIFICAR = "css-class-icon-justificar";
        public const string ICON_MENU_JUSTIFICAR = "css-class-justificar";
        public const string ICON_IMPORTAR = "css-class-icon-importar";
        public const string ICON_CATEGORIA = "css-class-icon-categoria";
        public const string ICON_ADICIONAIS = "css-class-Adicionais";
        public const string ICON_DUPLICAR = "css-class-icon-Duplicar";
        public const string ICON_PLAY = "css-class-icon-Play";
        public const string ICON_FICHA_TECNICA = "css-class-icon-Ficha-Tecnica";
        public const string ICON_RESET_CONFIG = "css-class-reset-config";
        public const string ICON_CHECK_GREEN = "css-class-icon-GreenCheck";
        public const string ICON_EMPTY = "css-class-icon-Empty";
        public const string ICON_LIBERAR_ORDEM_SERVICO = "css-class-btnOrdemServicoLiberar ";
        public const string ICON_CONCLUIR_ORDEM_SERVICO = "css-class-btnOrdemServicoConcluir";
        public const string ICON_RATEIO = "css-class-icon-Rateio";
        public const string ICON_PAGAMENTO = "css-class-icon-Pagamento";
        public const string ICON_SALE = "css-class-icon-Sales";
        /// <summary>
        /// Unlike the ICON_ constants, this holds CSS declarations for a style attribute, not a
        /// class name. Because it is a verbatim string, the line breaks and indentation are part of
        /// the value. In an inline style the relative image URL resolves against the URL of the
        /// page that uses it, so the three "../" steps depend on how deep that page sits.
        /// </summary>
        public const string STYLE_SEND_MAIL = @" 
            background-image: url(../../../Imagens/icons/Envelope-Mail.png); 
            background-repeat: no-repeat; 
            background-size: 35px; 
            background-position: center;
        ";
        /// <summary>
        /// Same declarations as STYLE_SEND_MAIL with a different image. The position 99% center
        /// places it against the right edge and centers it vertically.
        /// </summary>
        public const string STYLE_SEND_ALL_MAIL = @" 
            background-image: url(../../../Imagens/icons/Envelope-Mails.png); 
            background-repeat: no-repeat; 
            background-size: 35px; 
            background-position: 99% center;
        ";

        /// <summary>
        /// Adiciona o CSS das páginas filhas ao header da página.
        /// </summary>
        /// <param name="page">Página</param>
        public static void AddChildPagesCss(Page page)
        {
            // Putting the version in the file name gives each version its own URL. For example, a
            // version of 3 yields ChildPages.3.css, which a browser cannot serve from a cached
            // copy of another version's file.
            var nome = $"ChildPages.{Global.VERSAO}.css";
            // The "~/" prefix is ASP.NET's application-root marker, so the stylesheet must sit in
            // the Styles folder at the application root.
            var relativeLocation = $"~/Styles/{nome}";
            var link = new HtmlLink();
            // The page, the root-relative path and an empty third argument are passed to
            // ControlUtils.ResolveUrl. Its result is written to href unchanged.
            var teste = ControlUtils.ResolveUrl(page, relativeLocation, "");
            link.Attributes["href"] = teste;
            // Without these attributes the browser would not treat the link as a stylesheet to
            // load and apply.
            link.Attributes["type"] = "text/css";
            link.Attributes["rel"] = "stylesheet";

            // Page.Header is null unless the page's head element has runat="server", and this line
            // then throws a NullReferenceException. The link goes after any controls already in
            // the head, so under the CSS cascade its rules beat earlier stylesheets of equal
            // specificity. Each call adds another link, so calling this twice for one page puts
            // the stylesheet in the head twice.
            page.Header.Controls.Add(link);        
        }
    }
}
