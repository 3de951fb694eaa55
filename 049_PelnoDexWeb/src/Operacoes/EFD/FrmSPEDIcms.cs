/*
 * Builds a page that collects a period, a layout version, a purpose code and many option flags,
 * then generates a SPED fiscal text file and returns it as a download. Page_Load adds the generate
 * button on every request. On first load only, it fills defaults and combos and hides the
 * authorization date boxes when the company preference is off. The click handler reads every
 * control, checks the inventory date, packs everything into a SpedIcmsArgs and passes it to
 * SpedFiscalBusiness.GerarSPED. The resulting file stream is copied into the cleared HTTP
 * response, and any exception is shown as an application error instead of a file.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;

using PelnoDex.Business.Operacoes.EFD;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Preferencias.Empresa.EFD;

using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Utils;

using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;

using Veltatec.Base.Utils;

using Ext.Net;
using DirectEventHandler = Ext.Net.ComponentDirectEvent.DirectEventHandler;
using PelnoDex.Fiscal.SpedFiscal;
using PelnoDex.Fiscal.EnumsFiscal;

namespace PelnoDex.Web.Operacoes.EFD
{
    public class FrmSPEDIcms : WPGenerica
    {
        #region FIELDS

        protected Viewport viewPort;
        protected PTabPanel tabPanel;
        protected PPanel panelRealizarRemessa;
        /// <summary>
        /// Toolbar that receives the generate button created in Page_Load.
        /// </summary>
        protected Toolbar toolbarPrintBoleto;

        /// <summary>
        /// Radios choosing which date the period filters on; only radioDataAutorizacao is read, and
        /// emission date is the fallback.
        /// </summary>
        protected RadioGroup groupDatas;
        protected Radio radioDataEmissao;
        protected Radio radioDataAutorizacao;
        protected PDateBox txtDataInicial;
        protected PDateBox txtDataFinal;
        /// <summary>
        /// Second date range, passed on as nullable values and hidden when the company does not use
        /// two SPED dates.
        /// </summary>
        protected PDateBox txtDataAutorizacaoInicial;
        protected PDateBox txtDataAutorizacaoFinal;
        protected PComboBox cmbVersaoLayout;
        protected PComboBox cmbCodFinalidade;

        protected CompositeField CompositeField18;
        /// <summary>
        /// Search field for the accounting account sent as ContaContabilInventario, paired with
        /// txtContaContabilDescricao for its text.
        /// </summary>
        protected PEntitySearchField txtContaContabil;
        protected PTextBox txtContaContabilDescricao;
        protected PTextBox textBoxE116CodigoReceita;


        /// <summary>
        /// Required only when chkInformarInventario is checked.
        /// </summary>
        protected PDateBox txtDataInventario;
        protected PCheckBox chkInformarInventario;
        protected PCheckBox chkEstoqueUnidade;
        protected PCheckBox chkInformarCfopEcf;
        protected PCheckBox chkIsIgnorarIpi;
        protected PCheckBox chkIsIgnorarIcmsSt;
        protected PCheckBox chkIsAdicionarIpiValorMercadoria;
        protected PCheckBox chkIsAdicionarIcmsStValorMercadoria;
        protected PCheckBox chkIsAdicionarFcpValorMercadoria;
        protected PCheckBox chkIsAdicionarFcpStValorMercadoria;
        protected PCheckBox chkIsPreencherC170ParaTodasNFs;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsPreencherC140;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox checkBoxGerarH005Especiais;
        protected PHidden HiddenRemessa;

        #endregion

        #region PAGE

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Cria e adiciona o botão de gerar o SPED.
                PButton btnGerarSPED = new PButton
                {
                    Text = "Gerar SPED",
                    IconCls = "css-class-btn-Remessa",
                    StyleSpec = "margin-top:7px;"
                };
                // Upload mode lets the direct event's response be a file download rather than a
                // normal direct event result.
                btnGerarSPED.DirectEvents.Click.IsUpload = true;
                btnGerarSPED.DirectClick += new ComponentDirectEvent.DirectEventHandler(this.BtnGerarSPED_Click);
                // Created outside the IsPostBack check so the button and its handler exist again
                // when the click posts back.
                this.toolbarPrintBoleto.Items.Add(btnGerarSPED);

                #region Estruturas

                ContaContabilVO contaContabil = new ContaContabilVO();
                this.txtContaContabil.SetDataColumn(() => contaContabil);
                // Shows the chosen account's description, uses the account register page as
                // lookup, and wires trigger click and special keys to the shared lookup handlers.
                this.txtContaContabil.DefaultTextControl = this.txtContaContabilDescricao;
                this.txtContaContabil.ConsultaUrl = "~/Cadastros/EFD/FrmCad_ContaContabil.aspx";
                this.txtContaContabil.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtContaContabil.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                #endregion


                #region Combos

                // Defaults are set only on first load so values entered by the user survive
                // postbacks.
                if (!IsPostBack)
                {
                    // Period defaults to the current calendar month, from its first to its last
                    // day.
                    DateTime dataInicial = DateTimeUtils.GetMonthFirstDayDate(DateTime.Now),
                             dataFinal = DateTimeUtils.GetMonthLastDayDate(DateTime.Now);
                    this.txtDataInicial.SetTextValue(dataInicial);
                    this.txtDataFinal.SetTextValue(dataFinal);
                    this.cmbCodFinalidade.FillFromEnum<CodFinalidadeFiscal>();
                    this.cmbVersaoLayout.FillFromEnum<VersaoLeiauteFiscal>();

                    // Seleciona a versão de leiaute mais recente.
                    VersaoLeiauteFiscal versaoSped = EnumUtils.GetValues<VersaoLeiauteFiscal>().OrderByDescending(versao => (int)versao).FirstOrDefault();
                    this.cmbVersaoLayout.SetValueAndFireSelect(versaoSped);


                    EmpresaVO empresaVO = PageUtils.GetEmpresaLogada(this.Page);
                    // When this preference is off, the authorization boxes are hidden, but they
                    // are still read on generation.
                    if (!PreferenciaEmpresaEFDBusiness.IsUsarDuasDatasSped(empresaVO))
                    {
                        this.txtDataAutorizacaoInicial.Hide();
                        this.txtDataAutorizacaoFinal.Hide();
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Load errors are shown to the user instead of failing the page.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region METHODS

        private void BtnGerarSPED_Click(object sender, DirectEventArgs e)
        {
            try
            {
                EmpresaVO empresaVO = PageUtils.GetEmpresaLogada(this.Page);
                EmpresaVW empresa = EmpresaBusiness.GetEmpresa(empresaVO.Id.ToDouble(), null);

                // Main period dates become plain DateTime values; authorization and inventory
                // dates stay nullable because their boxes may be hidden or left empty.
                DateTime dataInicial = this.txtDataInicial.GetDateTime().ToDateTime(),
                         dataFinal = this.txtDataFinal.GetDateTime().ToDateTime();
                DateTime? dataAutorizacaoInicial = this.txtDataAutorizacaoInicial.GetDateTime(),
                          dataAutorizacaoFinal = this.txtDataAutorizacaoFinal.GetDateTime();
                // Combo values are read as int and mapped back to the enum members.
                CodFinalidadeFiscal finalidadeArquivo = this.cmbCodFinalidade.GetValue<int>().GetEnumByValue<CodFinalidadeFiscal>();
                VersaoLeiauteFiscal versaoLayout = this.cmbVersaoLayout.GetValue<int>().GetEnumByValue<VersaoLeiauteFiscal>();

                DateTime? dataInventario = txtDataInventario.GetDateTime();

                string CodigoReceitaE116 = this.textBoxE116CodigoReceita.Text;

                // Emission date is the default; only a checked authorization radio switches the
                // filter.
                SpedTipoDataEnum tipoData = SpedTipoDataEnum.DataEmissao;
                if (this.radioDataAutorizacao.Checked)
                    tipoData = SpedTipoDataEnum.DataAutorizacao;

                // Checked before any generation work, so no file is produced; focus moves to the
                // empty box and the thrown message reaches the catch below.
                if (this.chkInformarInventario.Checked && !dataInventario.HasValue)
                {
                    this.txtDataInventario.Focus();
                    throw new InvalidOperationException("A data do inventário não pode ser vazia.");
                }

                // Every option on the form is copied here, so a new control must be added to this
                // initializer to reach the generator.
                SpedIcmsArgs agrs = new SpedIcmsArgs()
                {
                    Empresa = empresa,
                    DataInicial = dataInicial,
                    DataFinal = dataFinal,
                    TipoData = tipoData,
                    DataAutorizacaoInicial = dataAutorizacaoInicial,
                    DataAutorizacaoFinal = dataAutorizacaoFinal,
                    CodFinalidade = finalidadeArquivo,
                    VersaoLeiaute = versaoLayout,
                    IsEstoqueUnitario = this.chkEstoqueUnidade.Checked,
                    IsInformarInventario = this.chkInformarInventario.Checked,
                    IsInformarCfopECF = this.chkInformarCfopEcf.Checked,

                    IsIgnorarIpi = chkIsIgnorarIpi.Checked,
                    IsIgnorarIcmsSt = chkIsIgnorarIcmsSt.Checked,
                    IsAdicionarIpiValorMercadoria = chkIsAdicionarIpiValorMercadoria.Checked,
                    IsAdicionarIcmsStValorMercadoria = chkIsAdicionarIcmsStValorMercadoria.Checked,
                    IsAdicionarFcpValorMercadoria = chkIsAdicionarFcpValorMercadoria.Checked,
                    IsAdicionarFcpStValorMercadoria = chkIsAdicionarFcpStValorMercadoria.Checked,
                    DataInventario = dataInventario,
                    IsPreencherC170ParaTodasNFs = chkIsPreencherC170ParaTodasNFs.Checked,
                    IsPreencherC140 = chkIsPreencherC140.Checked,
                    ContaContabilInventario = this.txtContaContabil.GetEntity<ContaContabilVO>(),
                    CodigoReceitaE116 = CodigoReceitaE116,
                    IsGerarH005Especiais = this.checkBoxGerarH005Especiais.Checked
                };

                SpedFiscal spedFiscal = SpedFiscalBusiness.GerarSPED(agrs);
                // Must run before GetFileStream below, which reads the file created here.
                spedFiscal.CreateFileStream();

                // Drops buffered page output and headers so the download holds only the SPED text.
                this.Response.Clear();
                this.Response.ClearHeaders();
                this.Response.ClearContent();
                this.Response.ContentType = "text/plain";
                // File name carries the company name and the period start and end dates.
                this.Response.AddHeader("content-disposition", String.Format("attachment;filename=\"SPED-FISCAL-{0}-{1:dd/MM/yyyy}-{2:dd/MM/yyyy}.txt\"", empresa.PessoaJuridica.Pessoa.NomeRazao, dataInicial, dataFinal));
                using (Stream streamFile = spedFiscal.GetFileStream()) {
                    byte[] buffer = new byte[1024];
                    int bytesRead;
                    long fileLenght = streamFile.Length;
                    // Copies in 1024-byte chunks until the counted length is used up or Read
                    // returns 0; a 2500-byte file goes out as 1024, 1024 and 452 bytes.
                    while (fileLenght > 0 && (bytesRead = streamFile.Read(buffer, 0, buffer.Length)) > 0) {
                        this.Response.OutputStream.Write(buffer, 0, bytesRead);
                        fileLenght -= bytesRead;
                    }
                }
                // Ends the response so no page markup follows the file.
                this.Response.End();
            }
            catch (Exception ex)
            {
                // Also covers the missing inventory date check; no file is sent in that case.
                ControlUtils.ShowApplicationError(ex.GetMessages());
            }
        }

        #endregion

        #region MASTER

        /// <summary>
        /// Casts the page master, which throws InvalidCastException if the master is of another
        /// type.
        /// </summary>
        public WMGenericBase Master
        {
            get { return (WMGenericBase)this.Page.Master; }
        }

        #endregion
    }
}
