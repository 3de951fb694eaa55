/*
 * Builds the print and e-mail options for a cash register transfer voucher on a page hosted by the
 * WMImpressoes master. Page_Load decrypts the transfer key and origin from the query string, gives
 * the key to the master and registers two callbacks on it. When the master calls
 * Master_BeforeLoadImpressoes, it may add one voucher button. That button's print, e-mail and
 * attachment handlers all build the same report arguments through
 * PrepareComprovanteTransRegistradora. Every handler reads the key from TransferenciaPrimaryKey,
 * so each depends on Page_Load having set it earlier in the same request.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.Gui.Master.Pages.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.Operacoes.Impressoes.ReciboImpressao
{
    public class FrmFinanceiroImpressoes: WPGenerica
    {
        #region Properties

        /// <summary>
        /// Typed view of the base master, so the page can reach the WMImpressoes members without a
        /// cast at each use.
        /// </summary>
        public new WMImpressoes Master
        {
            get
            {
                return (WMImpressoes)base.Master;
            }
        }

        /// <summary>
        /// Decrypted key of the transfer row; it is set on every load and used by every lookup
        /// below.
        /// </summary>
        private String TransferenciaPrimaryKey { get; set; }

        /// <summary>
        /// Origin of the financial operation, parsed from the query string; it decides whether the
        /// voucher button is offered.
        /// </summary>
        private TipoOperacaoFinanceiraEnum Origem { get; set;  }

        #endregion

        #region Events

        protected override void Page_Load(Object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                // Both query parameters arrive encrypted; the origin is decrypted to its enum
                // value text and then mapped to TipoOperacaoFinanceiraEnum.
                TransferenciaPrimaryKey = EncryptUtils.Decrypt(Request.QueryString["TransferenciaPrimaryKey"]);
                Origem = EnumUtils.GetEnumByValue<TipoOperacaoFinanceiraEnum>(EncryptUtils.Decrypt(Request.QueryString["Origem"]));

                // If the decryption or the enum lookup above throws, none of these master settings
                // are made, and the error is only shown as a notification.
                Master.PrimaryKey = this.TransferenciaPrimaryKey;
                Master.MenuId = this.MenuId;
                Master.BeforeLoadImpressoes = this.Master_BeforeLoadImpressoes;
                Master.OnGetPessoa = this.Master_OnGetClientePessoa;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }
        #endregion

        #region Methods
        #region Impressoes
        private Boolean Master_BeforeLoadImpressoes()
        {
            // The receipt button is offered only for transfers of the register's cash (origin
            // RegistradoraEspecie, as the register-to-treasury transfer sends it). Other origins
            // end up with no buttons from this page.
            if (Origem == TipoOperacaoFinanceiraEnum.RegistradoraEspecie)
            {
                // carregar impressoes pro template de transferencia

                RegistradoraMovimentacaoEspecieVO template = new RegistradoraMovimentacaoEspecieVO();
                // Loads only the Id and the company Id of the transfer; the lookup works as an
                // existence check, so a key with no matching row adds no button.
                RegistradoraMovimentacaoEspecieVO vo = EntityUtils.GetEntityByCriteria(template,
                    ExpressionList.New(() => template.Id,
                                       () => template.Operacao.Empresa.Id),
                    DetachedCriteria.NewFromKeys(template, TransferenciaPrimaryKey));

                if (vo != null)
                {
                    // Registers the print handler, the e-mail handler and the attachment factory
                    // under a single button, all tied to the same transfer key.
                    this.Master.AddButton("ComprovanteTransRegistradora", "E_ComprovanteTransRegistradora", this.ComprovanteTransRegistradoraImpressao_Click, this.ComprovanteTransRegistradoraEmail_Click, false, "Comprovante Transferência", new Func<Gui.Controls.Operacao.Email.EmailAnexoArgs>(this.ComprovanteTransRegistradoraEmailAnexo));
                }
            }
            // Returns false on every path, whether or not a button was added.
            return false;            
        }

        private void ComprovanteTransRegistradoraImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                PrepareImpressaoArgs prepareImpressaoArgs = this.PrepareComprovanteTransRegistradora();
                Master.Imprimir("Comprovante Trans", prepareImpressaoArgs);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void ComprovanteTransRegistradoraEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The mail window receives the transfer key and the clicked button's Tag as text;
                // a null Tag makes ToString throw, which the catch shows as a notification.
                Master.OpenMailWindow("Comprovante Trans", TransferenciaPrimaryKey, ((PButton)sender).Tag.ToString());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Builds the same report as the print click, so the e-mailed attachment matches the
        /// printed voucher.
        /// </summary>
        private Gui.Controls.Operacao.Email.EmailAnexoArgs ComprovanteTransRegistradoraEmailAnexo()
        {
            PrepareImpressaoArgs prepareImpressaoArgs = this.PrepareComprovanteTransRegistradora();
            return Master.GetAnexo("Comprovante Trans", prepareImpressaoArgs);
        }

        private PrepareImpressaoArgs PrepareComprovanteTransRegistradora()
        {
            // Pairs the register movement voucher report with its two key parameters.
            PrepareImpressaoArgs prepareImpressaoArgs = new PrepareImpressaoArgs()
            {
                Relatorio = RegistradoraBusiness.GetMovimentacaoComprovanteReport(),
                SpecificParameterList = this.GetComprovanteTransRegistradoraParameterList()
            };

            return prepareImpressaoArgs;
        }

        private Dictionary<string, Business.Reports.ParameterItem> GetComprovanteTransRegistradoraParameterList()
        {
            RegistradoraMovimentacaoEspecieVO template = new RegistradoraMovimentacaoEspecieVO();
            // Reloads the transfer on each call; if no row matches, vo is null and the property
            // reads below throw.
            RegistradoraMovimentacaoEspecieVO vo = EntityUtils.GetEntityByCriteria(template,
                    ExpressionList.New(() => template.Id,
                                       () => template.Operacao.Empresa.Id),
                    DetachedCriteria.NewFromKeys(template, TransferenciaPrimaryKey));

            // Both values are sent with type System.String. For example, company 3 and movement 57
            // give cEmpresa as FormatInteger(3) and cRegistradoraMovimentacaoEspecie as
            // FormatInteger(57).
            Dictionary<String, Business.Reports.ParameterItem> parameterList = new Dictionary<String, Business.Reports.ParameterItem>
            {
                {
                    //Chave Primária
                    "cEmpresa",
                    new Business.Reports.ParameterItem
                    {
                        Type = typeof(String).ToString(),
                        Value = FormaterUtils.FormatInteger(vo.Operacao.Empresa.Id),
                    }
                },
                {
                    //Chave Primária
                    "cRegistradoraMovimentacaoEspecie",
                    new Business.Reports.ParameterItem
                    {
                        Type = typeof(String).ToString(),
                        Value = FormaterUtils.FormatInteger(vo.Id),
                    }
                }
            };
            return parameterList;
        }

        private PessoaVO Master_OnGetClientePessoa()
        {
            RegistradoraMovimentacaoEspecieVO template = new RegistradoraMovimentacaoEspecieVO();
            // Requests only the Pessoa.Id field of the transfer, so the returned person is read
            // through that key alone.
            RegistradoraMovimentacaoEspecieVO vo = EntityUtils.GetEntityByCriteria(template,
                   ExpressionList.New(() => template.Pessoa.Id),
                   DetachedCriteria.NewFromKeys(template, TransferenciaPrimaryKey));

            // A key with no matching row leaves vo null, and this line then throws; this callback
            // has no catch of its own.
            return vo.Pessoa;
        }
        #endregion

        #endregion
    }
}
