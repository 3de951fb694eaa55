/*
 * Code-behind for an interest and discount calculator page whose arithmetic runs entirely in the
 * browser. On first load it appends JavaScript to the click listener of the calculate button and
 * to the change listener of the operation radio group. string.Format injects the ClientIDs of the
 * controls into that script. On postbacks the scripts are not appended again.
 */
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Sistema.Calculadora
{
    public partial class FrmCalculadoraJuros : WPGenerica
    {
        /// <summary>
        /// Hides the base Master with a typed version. The cast throws if the page runs under a
        /// master of another type.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)Page.Master; }
        }

        #region Page_Load

        /// <summary>
        /// The base load runs first. Focus is set on every request, while the listeners are added
        /// only when the request is not a postback.
        /// </summary>
        protected override void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load(sender, e);

            #region Codigo C#

            txtValor.Focus();

            if (!IsPostBack)
            {
                #region btnCalcular_Clcik

                // Doubled braces escape literal JavaScript braces for string.Format, and {0}…{8}
                // map in order to the ClientIDs below. The script converts the date gap from
                // milliseconds into days and stops when the gap is zero or negative. Total =
                // |valor × (taxa/30)/100 × days|. For example, 1000 at 3 over 15 days gives 1 × 15
                // = 15,00. With juros selected the net amount is 1015,00, otherwise 985,00. A
                // discount with a rate above 100 is rejected.
                btnCalcular.Listeners.Click.Handler += string.Format(@"
                var oneDay = 24*60*60*1000;
                
                var valor = parseDecimal(Ext.getCmp('{0}').getValue());
                var taxa = parseDecimal(Ext.getCmp('{1}').getValue());
                var dataInicial = Ext.getCmp('{2}').getValue();
                var dataFinal = Ext.getCmp('{3}').getValue();

                var lblQuantidadeDias = Ext.getCmp('{4}');
                var lblValor = Ext.getCmp('{5}');
                var lblTotalDesc = Ext.getCmp('{6}');
                var lblTotalLiq = Ext.getCmp('{7}');

                var rdJuros = Ext.getCmp('{8}');
                    
                var diffData = (dataFinal - dataInicial) / oneDay;
                if(diffData <= 0){{
                    alert('Diferença de data inválida');
                    return false;
                }};
                
                lblQuantidadeDias.setText(diffData.toFixed(0));
                lblValor.setText(String(valor.toFixed(2)).replace('.', ','));

                var total = Math.abs((valor * (taxa / 30) / 100) * diffData);
                
                lblTotalDesc.setText(String(total.toFixed(2)).replace('.', ','));

                if(rdJuros.checked){{
                    lblTotalLiq.setText(String(Math.abs(valor + total).toFixed(2)).replace('.', ','));
                }}
                else{{
                    if(taxa > 100){{
                        alert('Taxa de desconto maior que 100%');
                        return false;
                    }}
                    lblTotalLiq.setText(String((valor - total).toFixed(2)).replace('.', ','));
                }}
                                
                ", 
                    txtValor.ClientID, 
                    txtTaxa.ClientID,
                    dataInicial.ClientID,
                    dataFinal.ClientID,
                    lblQuantidadeDias.ClientID,
                    lblValor.ClientID,
                    lblTotalDesconto.ClientID,
                    lblTotalLiquido.ClientID,
                    rdoJuros.ClientID
                    );

                #endregion

                #region rdoOperacao_Change

                // Only the caption of the total label changes with the selected operation. The
                // values already shown are not recalculated.
                rdoOperacao.Listeners.Change.Handler += string.Format(@" 
                var lblTotalDesc = Ext.getCmp('{0}');
                var rdJuros = Ext.getCmp('{1}');

                if(rdJuros.checked){{
                    lblTotalDesc.setFieldLabel('Total Juros R$');
                }}
                else{{
                    lblTotalDesc.setFieldLabel('Total Desconto R$');
                }}
                ", 
                    lblTotalDesconto.ClientID,
                    rdoJuros.ClientID
                    );
                
                #endregion
            }
            
            #endregion
        }

        #endregion
    }
}
