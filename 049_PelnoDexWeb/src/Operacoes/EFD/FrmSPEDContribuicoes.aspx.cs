/*
 * Builds a page that collects the options for a SPED PIS/COFINS contributions file, generates it
 * and sends it to the browser as a text download. Page_Load adds the generate button and wires the
 * account lookup field on every request, but sets the default dates and fills the combos only on
 * the first one. BtnGerarSPED_Click reads every field, maps the combo integers back to enums and
 * passes them with the company to SpedContribuicoesBusiness.GerarSpedContribuicoes. It then copies
 * the generated file stream into the response. Errors in either handler are shown through
 * ControlUtils.ShowApplicationError and are not rethrown.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.SqlBuilder;
using PelnoDex.Business;
using PelnoDex.Business.Cadastros.Financeiro;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Business.Operacoes.EFD;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.EFD;
using PelnoDex.Fiscal.Enums;
using PelnoDex.Fiscal.SpedContribuicoes;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Data;

namespace PelnoDex.Web.Operacoes.EFD
{
    public partial class FrmSPEDContribuicoes : WPGenerica
    {

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The button is built in code on every load, postbacks included, so its
                // DirectClick handler is registered again when a click is posted back. IsUpload
                // sends the click as a form submit, which lets the handler write a file into the
                // response.
                var btnGerarSPED = new PelnoDex.Web.UI.Entity.Controls.PButton
                {
                    Text = "Gerar SPED Contribuições",
                    IconCls = "css-class-btn-Remessa",
                    StyleSpec = "margin-top:7px;",
                    DirectEvents = { Click = { IsUpload = true } }
                };
                btnGerarSPED.DirectClick += new global::Ext.Net.ComponentDirectEvent.DirectEventHandler(BtnGerarSPED_Click);
                this.toolbarPrintBoleto.Items.Add(btnGerarSPED);

                // The empty ContaContabilVO only gives SetDataColumn the entity type to bind. The
                // chosen account is read back as an entity with GetEntity in BtnGerarSPED_Click.
                ContaContabilVO contaContabil = new ContaContabilVO();
                this.txtContaContabil.SetDataColumn(() => contaContabil);
                this.txtContaContabil.DefaultTextControl = this.txtContaContabilDescricao;
                this.txtContaContabil.ConsultaUrl = "~/Cadastros/EFD/FrmCad_ContaContabil.aspx";
                // The trigger-click and special-key handlers are shared ones from
                // UserControlsExtension, attached on every request rather than only the first.
                this.txtContaContabil.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtContaContabil.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                // Defaults are applied only on the first request, so a postback keeps the dates
                // and selections the user entered.
                if (!this.IsPostBack)
                {
                    this.txtDataInicial.SetTextValue(DateTime.Now);
                    this.txtDataFinal.SetTextValue(DateTime.Now);
                    this.cmbVersaoLayout.FillFromEnum<VersaoLeiauteContribuicoes>();
                    // Layout version 006 is preselected; the other combos start on their first or
                    // null entry.
                    this.cmbVersaoLayout.SetValueAndFireSelect(VersaoLeiauteContribuicoes.Versao006);
                    this.cmbTipoEscrituracao.FillFromEnum<TipoEscrituracao>();
                    this.cmbCodIncidenciaTributaria.FillFromEnum<CodIncidenciaTributaria>();
                    // The three combos filled with FillFromEnumNull are read back as nullable
                    // enums, so leaving one empty passes null to the generator.
                    this.cmbCodTipoContribuicao.FillFromEnumNull<CodTipoContribuicao>();
                    this.cmbIndicadorApropriacaoCredito.FillFromEnumNull<IndicadorApropriacaoCredito>();
                    this.cmbIndicadorRegimeCumulativo.FillFromEnumNull<IndicadorRegimeCumulativo>();

                    // When the company preference for two SPED dates is off, the authorization
                    // date range is hidden. Its boxes are still read on click as nullable dates.
                    if (!PelnoDex.Business.Preferencias.Empresa.EFD.PreferenciaEmpresaEFDBusiness.IsUsarDuasDatasSped(PageUtils.GetEmpresaVWLogada(this.Page)))
                    {
                        this.txtDataAutorizacaoInicial.Hide();
                        this.txtDataAutorizacaoFinal.Hide();
                    }
                }
            }
            catch (Exception ex)
            {
                // The error message is shown to the user and the load ends here, with nothing
                // rethrown.
                UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
                return;
            }
        }

        public void BtnGerarSPED_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Only the Id of the logged-in company is used; the full EmpresaVW is loaded again
                // through EmpresaBusiness, with the Id converted to double.
                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(this.Page);

                EmpresaVW empresa = PelnoDex.Business.Cadastros.Sistema.EmpresaBusiness.GetEmpresa(empresaLogada.Id.ToDouble());

                // ToDateTime turns each nullable box value into a DateTime for the main period.
                // The authorization dates below stay nullable.
                DateTime dataInicial = this.txtDataInicial.GetDateTime().ToDateTime();
                DateTime dataFinal = this.txtDataFinal.GetDateTime().ToDateTime();
                // The combos hold enum integer values, and GetEnumByValue maps them back. For the
                // nullable combos an empty selection becomes null.
                VersaoLeiauteContribuicoes versaoLayout = this.cmbVersaoLayout.GetValue<int>().GetEnumByValue<VersaoLeiauteContribuicoes>();
                TipoEscrituracao tipoEscrituracao = this.cmbTipoEscrituracao.GetValue<int>().GetEnumByValue<TipoEscrituracao>();

                CodIncidenciaTributaria codIncidenciaTributaria = this.cmbCodIncidenciaTributaria.GetValue<int>().GetEnumByValue<CodIncidenciaTributaria>();
                CodTipoContribuicao? codTipoContribuicao = this.cmbCodTipoContribuicao.GetValue<int?>().GetEnumByValue<CodTipoContribuicao?>();
                IndicadorApropriacaoCredito? indicadorApropriacaoCredito = this.cmbIndicadorApropriacaoCredito.GetValue<int?>().GetEnumByValue<IndicadorApropriacaoCredito?>();
                IndicadorRegimeCumulativo? indicadorRegimeCumulativo = this.cmbIndicadorRegimeCumulativo.GetValue<int?>().GetEnumByValue<IndicadorRegimeCumulativo?>();

                var contaContabilVO = this.txtContaContabil.GetEntity<ContaContabilVO>();
                var reciboAnterior = this.txtReciboAnterior.Text;

                DateTime? dataAutorizacaoInicial = this.txtDataAutorizacaoInicial.GetDateTime();
                DateTime? dataAutorizacaoFinal = this.txtDataAutorizacaoFinal.GetDateTime();

                bool isIgnorarItemsSemCredito = this.chkIsIgnorarItemsSemCredito.Checked;
                bool isIgnorarIpi = this.chkIsIgnorarIpi.Checked;
                bool isIgnorarIcmsSt = this.chkIsIgnorarIcmsSt.Checked;

                bool isAdicionarIpiValorMercadoria = this.chkIsAdicionarIpiValorMercadoria.Checked;
                bool isAdicionarIcmsStValorMercadoria = this.chkIsAdicionarIcmsStValorMercadoria.Checked;
                bool isAdicionarFcpValorMercadoria = this.chkIsAdicionarFcpValorMercadoria.Checked;
                bool isAdicionarFcpStValorMercadoria = this.chkIsAdicionarFcpStValorMercadoria.Checked;
                bool isAdicionarIcmsValorDesconto = this.chkIsAdicionarIcmsValorDesconto.Checked;

                // Emission date is the default basis. The authorization date is used only when
                // radioDataAutorizacao is checked.
                SpedTipoDataEnum tipoData = SpedTipoDataEnum.DataEmissao;
                if (this.radioDataAutorizacao.Checked)
                {
                    tipoData = SpedTipoDataEnum.DataAutorizacao;
                }

                // The company, period, balance boxes and tax codes are passed as arguments, while
                // the layout, bookkeeping type and every checkbox travel in SpedContribuicoesArgs.
                PelnoDex.Fiscal.SpedContribuicoes.SpedContribuicoes sped = SpedContribuicoesBusiness.GerarSpedContribuicoes(
                    empresa,
                    dataInicial,
                    dataFinal,
                    this.txtPisSaldoAnterior.GetDecimalValue(),
                    this.txtCofinsSaldoAnterior.GetDecimalValue(),
                    codIncidenciaTributaria,
                    codTipoContribuicao,
                    indicadorApropriacaoCredito,
                    indicadorRegimeCumulativo,
                    new SpedContribuicoesArgs
                    {
                        VersaoLayout = versaoLayout,
                        TipoEscrituracao = tipoEscrituracao,
                        ContaContabilApuracao = contaContabilVO,
                        ReciboAnterior = reciboAnterior,
                        IsIgnorarItemsSemCredito = isIgnorarItemsSemCredito,
                        TipoData = tipoData,
                        DataAutorizacaoInicial = dataAutorizacaoInicial,
                        DataAutorizacaoFinal = dataAutorizacaoFinal,
                        IsPreencherC170ParaTodasNFs = this.chkIsPreencherC170ParaTodasNFs.Checked,
                        IsIgnorarIpi = isIgnorarIpi,
                        IsIgnorarIcmsSt = isIgnorarIcmsSt,
                        IsAdicionarIpiValorMercadoria = isAdicionarIpiValorMercadoria,
                        IsAdicionarIcmsStValorMercadoria = isAdicionarIcmsStValorMercadoria,
                        IsAdicionarFcpValorMercadoria = isAdicionarFcpValorMercadoria,
                        IsAdicionarFcpStValorMercadoria = isAdicionarFcpStValorMercadoria,
                        IsAdicionarIcmsValorDesconto = isAdicionarIcmsValorDesconto,
                    });

                // CreateFileStream runs before GetFileStream, which supplies the stream copied
                // below.
                sped.CreateFileStream();

                // Any buffered page output and headers are cleared, so the download holds only the
                // SPED text.
                Response.Clear();
                Response.ClearHeaders();
                Response.ClearContent();

                Response.ContentType = "text/plain";

                // The file name is the company name followed by the two dates in the dd/MM/yyyy
                // pattern. In that pattern the '/' is the current culture's date separator.
                Response.AddHeader("content-disposition", string.Format("attachment;filename=\"SPED-PIS-COFINS-{0}-{1:dd/MM/yyyy}-{2:dd/MM/yyyy}.txt\"", empresa.PessoaJuridica.Pessoa.NomeRazao, dataInicial, dataFinal));
                var fs = sped.GetFileStream();
                using (fs)
                {
                    // The file is copied in 1024-byte chunks until remaining reaches zero or Read
                    // returns 0. For example, a 2500-byte file takes reads of 1024, 1024 and 452
                    // bytes.
                    var buffer = new byte[1024];
                    int bytesRead;
                    long remaining = fs.Length;

                    while (remaining > 0 && (bytesRead = fs.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        Response.OutputStream.Write(buffer, 0, bytesRead);
                        remaining -= bytesRead;
                    }
                }
                // The request ends here, so nothing is appended to the response after the file.
                Response.End();
            }
            catch (Exception ex)
            {
                UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
                return;
            }
        }

        /// <summary>
        /// The master page is re-exposed, typed as WMGenericBase. The cast throws if the page runs
        /// under another master type.
        /// </summary>
        public new global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get { return ((global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase)(base.Master)); }
        }
    }
}
