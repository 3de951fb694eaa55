/*
 * Code-behind for an Ext.Net page that edits a NotaFiscalPropriaVO, shown through a large set of
 * declared controls covering items, taxes, import declarations, transport, billing, sending and
 * totals. In OnInit the page builds a UcEmailOperacao control in code, places it in PPanel2 and
 * gives it two callbacks: one hides the control when the email is done, and one attaches files
 * taken from the note while the message is being built. The attach callback reloads the note from
 * the key in hiddenNotaPrimaryKey and passes it to NotaFiscalPropriaBusiness.SetEmailAnexoUc, so
 * that hidden field must already hold the note key before an email is sent. Two small helpers
 * complete the file: one reads and decrypts query-string values, and one reads the
 * import-declaration flag held in a hidden field.
 */
#region

using System;
using System.Web;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Web.Gui.Controls.Operacao.Email;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using NotaFiscalOperacaoControl = PelnoDex.Business.Operacoes.NotaFiscal.NotaFiscalPropriaBusiness;
using PageUtils = PelnoDex.Web.UI.Utils.PageUtils;
using ToolTip = Ext.Net.ToolTip;

#endregion

namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria {

    public partial class FrmNotaFiscalPropriaOperacao : WPGenerica {
        // variáveis de controle
        protected TributacaoArgs TributacaoArgs { get; set; }

        /// <summary>
        /// Holds the note loaded in ucEmailOperacao_AdicionarAnexo, which overwrites it on every
        /// call. Only the members listed in that method's expression list are requested from the
        /// store, so code that reads this property afterwards should use only those members.
        /// </summary>
        protected NotaFiscalPropriaVO NotaFiscalPropria { get; set; }

        /// <summary>
        /// Tab identifier kept as page state; the code in this file neither reads nor writes it.
        /// </summary>
        protected string TabId { get; set; }

        //Properties para manter estado
        public OperacaoTipoEnum OperacaoTipo { get; set; }

        /// <summary>
        /// Created in code in OnInit rather than declared in the markup, so it has to be recreated
        /// with the same ID on every request, including postbacks, for ASP.NET to restore its state
        /// and send its events to it.
        /// </summary>
        protected UcEmailOperacao ucEmailOperacao { get; set; }

        #region Controles
        
        /// <summary>
        /// ASP.NET binds these protected fields to markup controls whose IDs match the field names,
        /// so renaming a field or a markup ID without changing the other leaves the field null at
        /// run time.
        /// </summary>
        protected Ext.Net.Viewport Viewport1;
        protected PWindow windowProduto;
        protected PPanel PPanel12;
        protected Toolbar WindowToolbar;
        protected PButton btnConfirmarProduto;
        protected PButton btnCancelarProduto;
        protected PButton btnVoltarProduto;
        protected PCheckBox chkNaoRealizarCalculos;
        protected ColumnLayout ColumnLayout3;
        protected PPanel PPanel13;
        protected PHidden hiddenItemPrimaryKey;
        protected CompositeField CompositeField4;
        protected PEntitySearchField txtProdutoConsulta;
        protected PTextBox txtProdutoConsultaDescricao;
        protected PFormButton btnProdutoCarregarTributos;
        protected CompositeField CompositeField6;
        protected PEntitySearchField txtProdutoCfop;
        protected PTextBox txtProdutoCfopDescricao;
        protected PSmallButton btnInserirDi;
        protected ToolTip tooltipInserirDi;
        protected PSmallButton btnRemoverDi;
        protected ToolTip tooltipRemoverDi;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtProdutoNCM;
        protected PTextBox txtProdutoNCMDescricao;
        protected PTextBox txtProdutoQuantidade;
        protected PTextBox txtProdutoPreco;
        protected PTextBox txtProdutoDescontoPercentual;
        protected PTextBox txtProdutoDescontoValor;
        protected PTextBox txtProdutoPrecoTotalLiquido;
        protected DisplayField DisplayField4;
        protected PTextBox txtProdutoFretePercentual;
        protected PTextBox txtProdutoFreteValor;
        protected PTextBox txtProdutoSeguroPercentual;
        protected PTextBox txtProdutoSeguroValor;
        protected PTextBox txtProdutoOutrasDespesasPercentual;
        protected PTextBox txtProdutoOutrasDespesasValor;
        protected PPanel PPanel14;
        protected CompositeField CompositeField7;
        protected PEntitySearchField txtProdutoCstIcms;
        protected PTextBox txtProdutoCstIcmsDescricao;
        protected PTextBox txtProdutoIcmsPercentual;
        protected PTextBox txtProdutoReducaoIcmsPercentual;
        protected PTextBox txtProdutoBaseCalculoIcms;
        protected PTextBox txtProdutoIcmsValor;
        protected PTextBox txtProdutoFcpPercentual;
        protected PTextBox txtProdutoFcpValor;
        protected PComboBox cmbModalidadeSt;
        protected PTextBox txtProdutoMvaPercentual;
        protected PTextBox txtProdutoPautaValor;
        protected PTextBox txtProdutoIcmsStPercentual;
        protected PTextBox txtProdutoReducaoIcmsStPercentual;
        protected PTextBox txtProdutoIcmsStCreditoPercentual;
        protected PTextBox txtProdutoBaseCalculoIcmsSt;
        protected PTextBox txtProdutoIcmsStValor;
        protected PTextBox txtProdutoFcpStPercentual;
        protected PTextBox txtProdutoFcpStValor;
        protected PPanel PPanel15;
        protected CompositeField CompositeField8;
        protected PEntitySearchField txtProdutoCstIpi;
        protected PTextBox txtProdutoCstIpiDescricao;
        protected PTextBox txtProdutoIpiPercentual;
        protected PTextBox txtProdutoBaseCalculoIpi;
        protected PTextBox txtProdutoIpiValor;
        protected CompositeField CompositeField9;
        protected PEntitySearchField txtProdutoCstPis;
        protected PTextBox txtProdutoCstPisDescricao;
        protected PTextBox txtProdutoPisPercentual;
        protected PTextBox txtProdutoBaseCalculoPis;
        protected PTextBox txtProdutoPisValor;
        protected CompositeField CompositeField10;
        protected PEntitySearchField txtProdutoCstCofins;
        protected PTextBox txtProdutoCstCofinsDescricao;
        protected PTextBox txtProdutoCofinsPercentual;
        protected PTextBox txtProdutoBaseCalculoCofins;
        protected PTextBox txtProdutoCofinsValor;
        protected PTextBox txtProdutoPedidoItem;
        protected PWindow windowProdutoIcmsCredito;
        protected PPanel PPanel1;
        protected PTextBox txtProdutoBaseCalculoIcmsCredito;
        protected PTextBox txtProdutoIcmsCreditoPercentual;
        protected PTextBox txtProdutoIcmsCreditoValor;
        protected PFormButton btnProdutoConfirmarCreditoIcms;
        protected PWindow windowDeclaracaoImportacao;
        protected PPanel PPanel3;
        protected Toolbar Toolbar2;
        protected PButton btnConfirmarDi;
        protected PButton btnCancelarDi;
        protected PPanel PPanel9;
        /// <summary>
        /// Read only through ContemDi in this file, where any non-empty value counts as "has an
        /// import declaration".
        /// </summary>
        protected PHidden hiddenContemDi;
        protected PHidden hiddenItemDiPrimaryKey;
        protected ColumnLayout ColumnLayout2;
        protected PPanel PPanel7;
        protected PTextBox txtDiNumeroDocumento;
        protected PDateBox txtDiDataRegistro;
        protected PTextBox txtDiLocalDesembaraco;
        protected PComboBox cmbDiUfDesembaraco;
        protected PDateBox txtDiDataDesembaraco;
        protected PComboBox cmbDiTipoViaTransporte;
        protected PPanel PPanel8;
        protected PTextBox txtDiValorAfrmm;
        protected PComboBox cmbDiFormaImportacao;
        protected PTextBox txtDiCnpjAdquirente;
        protected PComboBox cmdDiUfAdquirente;
        protected PTextBox txtDiCodigoExportador;
        protected PPanel PPanel10;
        protected ColumnLayout ColumnLayout4;
        protected PPanel PPanel11;
        protected PTextBox txtAdiNumero;
        protected PTextBox txtAdiSequenciaItem;
        protected PTextBox txtAdiCodigoFabricante;
        protected PPanel PPanel18;
        protected PTextBox txtAdiDescontoItem;
        protected PTextBox txtAdiNumeroDrawback;
        protected PWindow windowIdentificacaoCliente;
        protected PButton btnConfirmarClienteIdentificacao;
        protected PButton btnCancelarClienteIdentificacao;
        protected PPanel panelIdentificacaoCliente;
        protected PTextBox txtIdentificacaoCpfCnpj;
        protected PPanel PPanel2;
        protected Ext.Net.Toolbar Toolbar1;
        protected PButton btnConfirmar;
        protected PButton btnCancelar;
        protected PPanel pnlGenerico;
        protected TabPanel tabPanel;
        protected PPanel pnlPrincipal;
        protected PPanel PPanel19;
        protected ColumnLayout ColumnLayout1;
        protected PPanel PPanel4;
        protected CompositeField CompositeField2;
        protected PEntitySearchField txtModelo;
        protected PTextBox txtModeloDescricao;
        protected PFormButton btnModelo;
        protected CompositeField cpfSerie;
        protected PTextBox txtSerie;
        protected PLabel lblNumero;
        protected PTextBox txtNumero;
        protected PComboBox cmbPresencaComprador;
        protected CompositeField cpfImportarVenda;
        protected PTextBox txtImportarVenda;
        protected PSmallButton btnImportarItensVenda;
        protected ToolTip tooltipImportarVenda;
        protected PLabel lblPedido;
        protected PTextBox txtPedido;
        /// <summary>
        /// Holds the primary key that the email attachment callback uses to reload the note. It is
        /// read through StatelessValue, so the value the client posts is used rather than any
        /// server-side copy.
        /// </summary>
        protected PHidden hiddenNotaPrimaryKey;
        protected PHidden hiddenEmpresa;
        protected PHidden hiddenPessoa;
        protected PHidden hiddenModelo;
        protected PHidden hiddenSerie;
        protected PHidden hiddenNumero;
        protected PPanel PPanel5;
        protected CompositeField CompositeField17;
        protected PTextBox txtChave;
        protected PSmallButton btnLimparChave;
        protected ToolTip btnLimparChaveToolTip;
        protected CompositeField CompositeField3;
        protected PEntitySearchField txtCfop;
        protected PTextBox txtCfopDescricao;
        protected PFormButton btnCfop;
        protected CompositeField CompositeField11;
        protected PEntitySearchField txtDestinatario;
        protected PTextBox txtDestinatarioDescricao;
        protected PSmallButton btnInserirDestinatario;
        protected ToolTip btnInserirDestinatarioToolTip;
        protected CompositeField CompositeField14;
        protected PEntitySearchField txtRegimeFiscal;
        protected PTextBox txtRegimeFiscalDescricao;
        protected PPanel PPanel6;
        protected CompositeField CompositeField15;
        protected PDateBox txtDataEmissao;
        protected PTextBox txtHoraEmissao;
        protected PDateBox txtDataLancamento;
        protected CompositeField CompositeField16;
        protected PDateBox txtDataSaida;
        protected PTextBox txtHoraSaida;
        protected PFormButton btnIniciarNota;
        protected PPanel pnlObs;
        protected PTextBox txtChaveReferenciada;
        protected CompositeField CompositeField12;
        protected PEntitySearchField txtMensagem;
        protected PTextBox txtMensagemDescricao;
        protected PSmallButton btnInserirMensagem;
        protected ToolTip btnInserirMensagemToolTip;
        protected PTextArea txtObservacao;
        protected CompositeField CompositeField13;
        protected PComboBox cmbFinalidadeNota;
        protected PCheckBox chkNaoContabilizaEstoque;
        protected CompositeField cpfChaveReferenciada;
        protected PTextBox txtChaveAdicionar;
        protected PSmallButton btnChaveAdicionar;
        protected PSmallButton btnChaveRemover;
        protected PHidden gridChaveRefHiddenPreFilters;
        protected UcGridPanel gridChaveRef;
        protected PHidden gridCupomRefHiddenPreFilters;
        protected UcGridPanel gridCupomRef;
        protected PPanel pnlProdutos;
        protected PHidden gridProdutosHiddenPreFilters;
        protected BorderLayout BorderLayout1;
        protected PPanel PPanel17;
        protected Toolbar toolBarPesquisa;
        protected PButton btnAcoes;
        protected Menu menuAcoes;
        protected PMenuItem btnIncluirProduto;
        protected PMenuItem btnEditarProduto;
        protected PMenuItem btnExcluirProduto;
        protected PMenuItem btnDetalharProduto;
        protected UcGridPanel gridProdutos;
        protected PPanel pnlTransportadora;
        protected CompositeField CompositeField5;
        protected PEntitySearchField txtTransportadora;
        protected PTextBox txtTransportadoraDescricao;
        protected PComboBox cmbModalidadeFrete;
        protected PTextBox txtTransportadoraQuantidade;
        protected PTextBox txtTransportadoraNumeracao;
        protected PTextBox txtTransportadoraEspecie;
        protected PTextBox txtTransportadoraMarca;
        protected PTextBox txtTransportadoraPesoBruto;
        protected PTextBox txtTransportadoraPesoLiquido;
        protected PPanel pnlFaturamento;
        protected PPanel pnlFaturamentoDevolucao;
        protected PPanel pnlEnvio;
        protected PPanel PPanel16;
        protected Toolbar toolbarEnvio;
        protected PButton btnAcoesNFe;
        protected Menu menuAcoesNFe;
        protected PMenuItem btnGerarAssinarEnviar;
        protected PMenuItem btnImprimirDanfe;
        protected PMenuItem btnEnviarEmail;
        protected PMenuItem btnEnviarEmailContabilista;
        protected PMenuItem btnBaixarXml;
        protected PMenuItem btnBaixarXmlRejeitado;
        protected PLabel txtNumeroRecibo;
        protected PLabel txtNumeroProtocolo;
        protected PLabel txtEstado;
        protected PLabel txtNumeroProtocoloCancelamento;
        protected PLabel txtMotivo;
        protected PLabel txtAmbiente;
        protected PPanel pnlInformacoes;
        protected TableLayout tableInfo;
        protected PDynamicLabel txtBaseCalculoIcms;
        protected PDynamicLabel txtBaseCalculoPis;
        protected PDynamicLabel txtBaseCalculoIpi;
        protected PDynamicLabel txtValorProdutos;
        protected PDynamicLabel txtValorFcp;
        protected PDynamicLabel txtValorTotal;
        protected PDynamicLabel txtValorIcms;
        protected PDynamicLabel txtValorPis;
        protected PDynamicLabel txtValorIpi;
        protected PDynamicLabel txtQtdItens;
        protected PDynamicLabel txtValorFcpSt;
        protected PDynamicLabel txtBaseCalculoIcmsSt;
        protected PDynamicLabel txtBaseCalculoCofins;
        protected PDynamicLabel txtValorFrete;
        protected PDynamicLabel txtValorSeguro;
        protected PDynamicLabel txtValorIcmsSt;
        protected PDynamicLabel txtValorCofins;
        protected PDynamicLabel txtValorOutrasDespesas;
        protected PDynamicLabel txtValorDesconto;

        #endregion

        /// <summary>
        /// base.OnInit runs first so the page's own initialisation is finished before the email
        /// control is added. The control is added during Init, before view state is loaded and
        /// postback events are raised. Adding it in a later stage could cost it its posted state
        /// and its events on the first postback.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);

            // The constructor flag is passed as is; its meaning is defined inside UcEmailOperacao,
            // not here.
            ucEmailOperacao = new UcEmailOperacao(false);
            ucEmailOperacao.ID = "ucMailOperacaoNfpOperacao";
            // Both callbacks are plain delegate assignments rather than event subscriptions, so
            // each control instance holds exactly one handler per callback. Assigning again
            // anywhere else would replace these handlers, not add to them.
            ucEmailOperacao.AdicionarAnexo = ucEmailOperacao_AdicionarAnexo;
            ucEmailOperacao.EmailFinalizado = ucEmailOperacao_EmailFinalizado;
            // The control is hosted in PPanel2, so it appears and is laid out wherever PPanel2
            // sits in the markup.
            PPanel2.Controls.Add(ucEmailOperacao);
        }

        /// <summary>
        /// Called by the email control once sending is finished. It only hides the control and
        /// leaves page fields and NotaFiscalPropria untouched.
        /// </summary>
        private void ucEmailOperacao_EmailFinalizado() {
            ucEmailOperacao.Hide();
        }

        /// <summary>
        /// Called by the email control with the MailMessage it is building. The method reloads the
        /// current note and hands that message to the business layer, which adds the attachments to
        /// it. The logged-in user, the application's physical root path and the reloaded note all
        /// go with the message.
        /// </summary>
        private void ucEmailOperacao_AdicionarAnexo(System.Net.Mail.MailMessage obj) {
            // MapPath("~") turns the virtual root into the application's folder on disk. It is
            // passed on to the business call, which can use it to find or write files relative to
            // the site.
            var path = Server.MapPath("~");

            // The logged-in user is taken from the page for each attachment request, not cached,
            // so the current session is always the one used.
            var usuarioVo = PageUtils.GetUsuarioLogado(Page);

            var notaFiscalPropriaVo = new NotaFiscalPropriaVO();
            // FillEntity loads a fresh instance for the key taken from the hidden field and fills
            // only the listed members: state, number, company id, recipient id, issue date, both
            // XML payloads and the access key. If SetEmailAnexoUc ever needs another member of the
            // note, that member has to be added to this list as well. The result replaces
            // NotaFiscalPropria.
            NotaFiscalPropria = EntityUtils.FillEntity(notaFiscalPropriaVo, FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue),
                ExpressionList.New(() => notaFiscalPropriaVo.Estado,
                    () => notaFiscalPropriaVo.Numero,
                    () => notaFiscalPropriaVo.Empresa.Id,
                    () => notaFiscalPropriaVo.DestinatarioPessoa.Id,
                    () => notaFiscalPropriaVo.DataEmissao,
                    () => notaFiscalPropriaVo.Xml,
                    () => notaFiscalPropriaVo.XmlProcesso,
                    () => notaFiscalPropriaVo.Chave));

            // The final true argument and the attachment rules belong to
            // NotaFiscalPropriaBusiness. This page only supplies the user, the root path, the note
            // and the message object that receives the attachments.
            NotaFiscalOperacaoControl.SetEmailAnexoUc(usuarioVo, path, NotaFiscalPropria, obj, true);
        }

        /// <summary>
        /// Looks up key in the request's query string. If the key is absent the lookup yields null,
        /// and null is returned without calling Decrypt. Any value that is present, including an
        /// empty one, goes through EncryptUtils.Decrypt. For example, a request without "id"
        /// returns null for key "id", while a request that carries "id" returns the decrypted text
        /// of that parameter.
        /// </summary>
        private String GetDecryptedQueryString(HttpRequest request, String key) {
            var str = request.QueryString[key];
            if (str != null) return EncryptUtils.Decrypt(str);

            return str;
        }

        /// <summary>
        /// True when the hidden field's formatted value has at least one character. For example, a
        /// posted value of "1" gives true and a field with no text gives false. The content itself
        /// is never checked, so any text counts as an import declaration being present.
        /// </summary>
        private bool ContemDi
            => FormaterUtils.FormatString(hiddenContemDi.StatelessValue).Length > 0;
    }
}
