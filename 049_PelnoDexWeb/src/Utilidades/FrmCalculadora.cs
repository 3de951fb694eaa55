using Veltatec.Base.Utils;
using PelnoDex.Business;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using Ext.Net;
using System.Collections.Generic;

namespace PelnoDex.Web.Utilidades
{
    /// <summary>
    /// Página de gui que a calculadora
    /// </summary>
    public partial class FrmCalculadora : WPGenerica
    {
        /// <summary>
        /// Base path for the operator icons shown on the tape. It is set again on every load
        /// because the page object is rebuilt on each request.
        /// </summary>
        private string strPathImagens = "";

        /// <summary>
        /// Tape of entered operations. Each entry is one operator character followed by the display
        /// text at the moment that operator was pressed, for example "+5". The list lives in
        /// Session["lstOper"] between requests.
        /// </summary>
        private List<string> lstOperacoes = new List<string>();

        /// <summary>
        /// Load da pagina
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // Runs before the session is read so the base page finishes its own load first.
            base.Page_Load(sender, e);

            //verifica se é primeiro acesso e carrega as operacoes do session na variavel global lstOperacoes
            if (!IsPostBack)
                Session["lstOper"] = new List<string>();

            // Reloaded on every request because a new page instance starts with an empty field. A
            // first request has just stored a fresh empty list under this key.
            lstOperacoes = (List<string>)Session["lstOper"];

            strPathImagens = "../Imagens/Calculadora/";

            // Right-aligned large digits, styled like a desk calculator display.
            this.txtCalc.Attributes.Add("style", "text-align:right;font-size:26pt;");

            this.txtCalc.Focus();
        }

        /// <summary>
        /// Botão para voltar uma casa da variavel txtCalc
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcBackSpace_DirectClick(object sender, DirectEventArgs e)
        {
            //tratamento para não deixar valor voltar para > 0
            if (this.txtCalc.Text.Length > 1)
                this.txtCalc.Text = this.txtCalc.Text.Substring(0, this.txtCalc.Text.Length - 1);
            else
                this.txtCalc.Text = "0";
        }

        /// <summary>
        /// Botão do 0
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcNum0_DirectClick(object sender, DirectEventArgs e)
        {
            // Replaces the lone placeholder zero so the digit does not become a leading zero. The
            // same rule applies to every digit button below.
            if (this.txtCalc.Text == "0")
                this.txtCalc.Text = "";
            this.txtCalc.Text += "0";
        }

        /// <summary>
        /// Botão do 1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcNum1_DirectClick(object sender, DirectEventArgs e)
        {
            if (this.txtCalc.Text == "0")
                this.txtCalc.Text = "";
            this.txtCalc.Text += "1";
        }

        /// <summary>
        /// Botão do 2
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcNum2_DirectClick(object sender, DirectEventArgs e)
        {
            if (this.txtCalc.Text == "0")
                this.txtCalc.Text = "";
            this.txtCalc.Text += "2";
        }

        /// <summary>
        /// Botão do 3
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcNum3_DirectClick(object sender, DirectEventArgs e)
        {
            if (this.txtCalc.Text == "0")
                this.txtCalc.Text = "";
            this.txtCalc.Text += "3";
        }       

        /// <summary>
        /// Botão do 4
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcNum4_DirectClick(object sender, DirectEventArgs e)
        {
            if (this.txtCalc.Text == "0")
                this.txtCalc.Text = "";
            this.txtCalc.Text += "4";
        }

        /// <summary>
        /// Botão do 5
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcNum5_DirectClick(object sender, DirectEventArgs e)
        {
            if (this.txtCalc.Text == "0")
                this.txtCalc.Text = "";
            this.txtCalc.Text += "5";
        }

        /// <summary>
        /// Botão do 6
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcNum6_DirectClick(object sender, DirectEventArgs e)
        {
            if (this.txtCalc.Text == "0")
                this.txtCalc.Text = "";
            this.txtCalc.Text += "6";
        }

        /// <summary>
        /// Botão do 7
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcNum7_DirectClick(object sender, DirectEventArgs e)
        {
            if (this.txtCalc.Text == "0")
                this.txtCalc.Text = "";
            this.txtCalc.Text += "7";
        }

        /// <summary>
        /// Botão do 8
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcNum8_DirectClick(object sender, DirectEventArgs e)
        {
            if (this.txtCalc.Text == "0")
                this.txtCalc.Text = "";
            this.txtCalc.Text += "8";
        }

        /// <summary>
        /// Botão do 9
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcNum9_DirectClick(object sender, DirectEventArgs e)
        {
            if (this.txtCalc.Text == "0")
                this.txtCalc.Text = "";
            this.txtCalc.Text += "9";
        }

        /// <summary>
        /// Botao que zera a variavel de display da calculadora
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcZerar_DirectClick(object sender, DirectEventArgs e)
        {
            this.txtCalc.Text = "0";
        }

        /// <summary>
        /// Botao de decimal
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcDecimal_DirectClick(object sender, DirectEventArgs e)
        {
            this.txtCalc.Text += ",";
        }

        /// <summary>
        /// Botao de somar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcSomar_DirectClick(object sender, DirectEventArgs e)
        {            
            // Strips any "+" already in the display before the operator is put in front, so the
            // entry keeps a single leading operator character. Each operator button below does the
            // same with its own character.
            this.txtCalc.Text = this.txtCalc.Text.Replace("+", "");

            lstOperacoes.Add("+" + this.txtCalc.Text);
            // Written back so the next request's Page_Load sees the new entry.
            Session["lstOper"] = lstOperacoes;

            //adiciona a arvore as teclas que foram pressionadas
            AddTreePanel(this.txtCalc.Text, strPathImagens + "FDSomar.png", null);

            //zera
            this.txtCalc.Text = "0";
            // Returns keyboard focus to the display after the reset to "0".
            this.txtCalc.Focus();
        }

        /// <summary>
        /// Botão de diminuir
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcDiminuir_DirectClick(object sender, DirectEventArgs e)
        {            
            this.txtCalc.Text = this.txtCalc.Text.Replace("-", "");

            lstOperacoes.Add("-" + this.txtCalc.Text);
            Session["lstOper"] = lstOperacoes;

            //adiciona a arvore as teclas que foram pressionadas
            AddTreePanel(this.txtCalc.Text, strPathImagens + "FDDiminuir.png", null);

            //zera
            this.txtCalc.Text = "0";
            this.txtCalc.Focus();
        }

        /// <summary>
        /// Botão de dividir
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcDividir_DirectClick(object sender, DirectEventArgs e)
        {            
            this.txtCalc.Text = this.txtCalc.Text.Replace("/", "");

            lstOperacoes.Add("/" + this.txtCalc.Text);
            Session["lstOper"] = lstOperacoes;

            //adiciona a arvore as teclas que foram pressionadas
            AddTreePanel(this.txtCalc.Text, strPathImagens + "FDDividir.png", null);

            //zera
            this.txtCalc.Text = "0";
            this.txtCalc.Focus();
        }

        /// <summary>
        /// Botão de multiplicar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcMultiplicar_DirectClick(object sender, DirectEventArgs e)
        {            
            this.txtCalc.Text = this.txtCalc.Text.Replace("*", "");

            lstOperacoes.Add("*" + this.txtCalc.Text);
            Session["lstOper"] = lstOperacoes;

            //adiciona a arvore as teclas que foram pressionadas
            AddTreePanel(this.txtCalc.Text, strPathImagens + "FDMultiplicar.png", null);

            //zera
            this.txtCalc.Text = "0";
            this.txtCalc.Focus();
        }

        /// <summary>
        /// Botão de porcentagem
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcPercentagem_DirectClick(object sender, DirectEventArgs e)
        {            
            this.txtCalc.Text = this.txtCalc.Text.Replace("%", "");

            // The percent entry reuses the multiply icon on the tape.
            lstOperacoes.Add("%" + this.txtCalc.Text);
            Session["lstOper"] = lstOperacoes;

            //adiciona a arvore as teclas que foram pressionadas
            AddTreePanel(this.txtCalc.Text, strPathImagens + "FDMultiplicar.png", null);

            //zera
            this.txtCalc.Text = "0";
            this.txtCalc.Focus();
        }

        /// <summary>
        /// Botão que calcula o resultado e limpa o array de operacoes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcCalcular_DirectClick(object sender, DirectEventArgs e)
        {
            //variaveis
            double doubleAuxTotal = 0;
            // Holds the numeric part of the current tape entry, and later the display value.
            double doubleAuxTeclaSelecionada = 0;
            // After the loop, holds the operator of the last tape entry. The final switch then
            // applies that operator to the display. It stays "" on an empty tape, so the display
            // is not combined with anything.
            string auxtecla = "";
            // Records whether the most recent add/subtract was "+" or "-". Percent uses it to
            // decide between raising and lowering the total.
            string auxTecla1 = "+";

            //percorro os registros do array
            foreach (string i in lstOperacoes)
            {
                // Everything after the first character is the number. It is parsed with the
                // current culture, so the "," added by the decimal button is read as the decimal
                // separator there.
                doubleAuxTeclaSelecionada = Convert.ToDouble(i.Substring(1, i.Length - 1));

                // With a pending display value, each entry after the first is combined with the
                // total using the operator of the entry before it.
                if ((this.txtCalc.Text != "0") && (auxtecla != ""))
                {
                    doubleAuxTotal = AplicarOperacao(doubleAuxTotal, doubleAuxTeclaSelecionada, auxtecla, auxTecla1);
                    auxtecla = i.Substring(0, 1);
                    if ((auxtecla == "+") || (auxtecla == "-"))
                        auxTecla1 = auxtecla;
                    continue;
                }

                auxtecla = i.Substring(0, 1);

                switch (auxtecla)
                {
                    case "+":
                        doubleAuxTotal = doubleAuxTotal + doubleAuxTeclaSelecionada;
                        auxTecla1 = "+";
                        break;
                    case "-":
                        // When the display is not "0", later entries are combined above using the
                        // preceding operator, and the last operator is applied to the display
                        // below. When the display is "0", the operator is applied to the running
                        // total.
                        if ((doubleAuxTotal == 0) || (this.txtCalc.Text != "0"))
                        {
                            doubleAuxTotal = doubleAuxTotal + doubleAuxTeclaSelecionada;
                            auxTecla1 = "-";
                        }
                        else
                        {
                            doubleAuxTotal = doubleAuxTotal - doubleAuxTeclaSelecionada;
                            auxTecla1 = "-";
                        }
                        break;
                    case "*":
                        // A zero total takes the first operand as its starting value, so "*4"
                        // starts at 4 instead of 0*4. Example: tape "*4", display "3": total
                        // becomes 4, then the final "*" gives 12.
                        if (doubleAuxTotal == 0)
                        {
                            if (doubleAuxTeclaSelecionada == 0)
                                doubleAuxTotal = doubleAuxTotal + doubleAuxTeclaSelecionada;
                            else
                                doubleAuxTotal = doubleAuxTeclaSelecionada;
                        }
                        else if (this.txtCalc.Text != "0")
                            doubleAuxTotal = doubleAuxTotal + doubleAuxTeclaSelecionada;
                        else
                            doubleAuxTotal = doubleAuxTotal * doubleAuxTeclaSelecionada;
                        break;
                    case "/":
                        // As with "*", a zero total takes the first operand as its start value.
                        // This avoids 0/x.
                        if (doubleAuxTotal == 0)
                        {
                            if (doubleAuxTeclaSelecionada == 0)
                                doubleAuxTotal = doubleAuxTotal + doubleAuxTeclaSelecionada;
                            else
                                doubleAuxTotal = doubleAuxTeclaSelecionada;
                        }
                        else if (this.txtCalc.Text != "0")
                            doubleAuxTotal = doubleAuxTotal + doubleAuxTeclaSelecionada;
                        else
                            doubleAuxTotal = doubleAuxTotal / doubleAuxTeclaSelecionada;
                        break;
                    case "%":
                        // Example with display "0": total 200, then "%10" after a "+" gives 200 +
                        // 200*0.10 = 220. After a "-" it gives 180.
                        if ((doubleAuxTotal == 0) || (this.txtCalc.Text != "0"))
                        {
                            doubleAuxTotal = doubleAuxTotal + doubleAuxTeclaSelecionada;
                        }
                        else
                        {
                            if (auxTecla1 == "+")
                                doubleAuxTotal = doubleAuxTotal + (doubleAuxTotal * (doubleAuxTeclaSelecionada / 100));
                            else
                                doubleAuxTotal = doubleAuxTotal - (doubleAuxTotal * (doubleAuxTeclaSelecionada / 100));
                        }
                        break;
                }
            }

            //adiciona o display atual da calculadora se for diferente de 0 para calcular
            if (this.txtCalc.Text != "0")
            {
                // The pending display value becomes the last tape entry, marked with the
                // calculator icon.
                AddTreePanel(this.txtCalc.Text, ResourceManager1.GetIconUrl(Ext.Net.Icon.Calculator), null);
                doubleAuxTeclaSelecionada = Convert.ToDouble(this.txtCalc.Text);

                //faz o calculo com o valor do display conforme a ultima operacao
                switch (auxtecla)
                {
                    // Example: tape "+5", display "2": the loop gives 5, and this case gives 7.
                    case "+":
                        doubleAuxTotal = doubleAuxTotal + doubleAuxTeclaSelecionada;
                        break;
                    case "-":
                        doubleAuxTotal = doubleAuxTotal - doubleAuxTeclaSelecionada;
                        break;
                    case "*":
                        doubleAuxTotal = doubleAuxTotal * doubleAuxTeclaSelecionada;
                        break;
                    case "/":
                        doubleAuxTotal = doubleAuxTotal / doubleAuxTeclaSelecionada;
                        break;
                    case "%":
                        if (auxTecla1 == "+")
                            doubleAuxTotal = doubleAuxTotal + (doubleAuxTotal * (doubleAuxTeclaSelecionada / 100));
                        else
                            doubleAuxTotal = doubleAuxTotal - (doubleAuxTotal * (doubleAuxTeclaSelecionada / 100));
                        break;
                }
            }

            //limpa variaveis
            lstOperacoes.Clear();

            //zera a lista e adiciona um valor pra nao pegar falha no new add
            lstOperacoes.Add("+0");

            // Tape stored in session reset to "+0". The next calculation then starts with a valid
            // entry that adds nothing.
            Session["lstOper"] = lstOperacoes;

            //limpa display e poe o valor calculado
            this.txtCalc.Text = NumericUtils.StrToDouble(doubleAuxTotal.ToString()).ToString();

            //aciona a tecla de igual para mostrar na arvore
            AddTreePanel(this.txtCalc.Text, strPathImagens + "FDIgual.png", null);

            // Focus goes back to the display so typing can continue from the result.
            this.txtCalc.Focus();
        }

        /// <summary>
        /// Botão que calcula os juros
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcularJuros_DirectClick(object sender, DirectEventArgs e)
        {
            // Returns early while required fields in the panel are empty.
            if (pnlJuros.IsCampoObrigatorioNoContainer()) return;

            double doubleValor = Convert.ToDouble(this.txtValorCalcJuros.Text);
            double doubleTaxa = Convert.ToDouble(this.txtTaxa.Text);
            // Results are zeroed and pushed to the client first, so an input rejected below leaves
            // zeros and not stale values.
            this.lblQtdDias.Text = "0";
            this.lblTotalDesc.Text = "0";
            this.lblTotalLiq.Text = "0";
            this.lblQtdDias.Update();
            this.lblTotalDesc.Update();
            this.lblTotalLiq.Update();
            if (doubleValor == 0)
            {
                this.txtValorCalcJuros.Focus();
            }
            else if (doubleTaxa == 0)
            {
                this.txtTaxa.Focus();
            }
            else
            {
                // Dates are parsed with the current culture. Only whole days count.
                TimeSpan ts = Convert.ToDateTime(this.txtDtFinal.Text) - Convert.ToDateTime(this.txtDtInicial.Text);
                int intDias = ts.Days;

                // An end date on or before the start date gives no result. Focus moves to the
                // start date.
                if (intDias <= 0)
                {
                    this.txtDtInicial.Focus();
                }
                else
                {
                    // The monthly rate is spread over a 30-day month. Example: 2% monthly is about
                    // 0.0667% a day.
                    double doubleTaxaDia = doubleTaxa / 30.0;

                    this.lblQtdDias.Text = intDias.ToString();

                    // Compound interest uses intDias / 30 as integer division, so only whole
                    // 30-day months compound. Example: value 100, rate 2%, 45 days: compound uses
                    // exponent 1 and gives 2,00. Simple interest gives 100 * (2/30 * 45 / 100) =
                    // 3,00.
                    if (this.chJurosComposto.Checked)
                        this.lblTotalDesc.Text = NumericUtils.FormatNumber(((doubleValor * (Math.Pow(1 + (doubleTaxa / 100), (intDias / 30)))) - doubleValor), 2);//juros composto
                    else
                        this.lblTotalDesc.Text = NumericUtils.FormatNumber(((doubleValor * (doubleTaxaDia * intDias / 100))), 2);//juros simples

                    // Reads back the already rounded, formatted discount, so the net value matches
                    // what is shown.
                    this.lblTotalLiq.Text = NumericUtils.FormatNumber((doubleValor - NumericUtils.StrToDouble(this.lblTotalDesc.Text)), 2);

                    this.lblQtdDias.Update();
                    this.lblTotalDesc.Update();
                    this.lblTotalLiq.Update();
                }
            }
        }

        /// <summary>
        /// Calcula o financiamento
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcularFinanciamento_DirectClick(object sender, DirectEventArgs e)
        {
            // Returns early while required fields in the panel are empty.
            if (pnlFinanciamento.IsCampoObrigatorioNoContainer()) return;

            double doubleValor = Convert.ToDouble(this.txtValorFinanciamento.Text);
            double doubleTaxa = Convert.ToDouble(this.txtTaxaFinanciamento.Text);
            double doubleQtdParcelas = Convert.ToDouble(this.txtQtdParcelasFinanciamento.Text);
            double doubleResult = 0;

            //Limpo os valores
            this.lblValorParcelaFinanciamento.Text = "0";
            this.lblTotalComJurosFinanciamento.Text = "0";
            this.lblTotalJurosFinanciamento.Text = "0";

            //Update no controle
            this.lblValorParcelaFinanciamento.Update();
            this.lblTotalComJurosFinanciamento.Update();
            this.lblTotalJurosFinanciamento.Update();

            // A zero in any input only moves focus to that field. The zero rate check also keeps
            // the formula below from dividing by zero.
            if (doubleValor == 0)
            {
                this.txtValorFinanciamento.Focus();
            }
            else if (doubleTaxa == 0)
            {
                this.txtTaxaFinanciamento.Focus();
            }
            else if (doubleQtdParcelas == 0)
            {
                this.txtQtdParcelasFinanciamento.Focus();
            }
            else
            {
                doubleTaxa = doubleTaxa / 100;
                // Fixed-instalment formula: PV * i / (1 - (1+i)^-n). Example: 1000 at 1% over 12
                // instalments gives about 88,85.
                doubleResult = doubleValor * (doubleTaxa / (1.0 - Math.Pow(1.0 + doubleTaxa, -doubleQtdParcelas)));

                //Retorno os valores calculados para serem mostrados na tela
                this.lblValorParcelaFinanciamento.Text = NumericUtils.FormatNumber(doubleResult, 2);
                // Total is built from the rounded instalment text, so it equals the displayed
                // instalment times n. Example: 88,85 * 12 = 1066,20, which gives 66,20 interest.
                this.lblTotalComJurosFinanciamento.Text = NumericUtils.FormatNumber((Convert.ToDouble(this.lblValorParcelaFinanciamento.Text) * doubleQtdParcelas), 2);
                this.lblTotalJurosFinanciamento.Text = NumericUtils.FormatNumber((Convert.ToDouble(this.lblTotalComJurosFinanciamento.Text) - doubleValor), 2);

                //Update no controle
                this.lblValorParcelaFinanciamento.Update();
                this.lblTotalComJurosFinanciamento.Update();
                this.lblTotalJurosFinanciamento.Update();
            }
        }

        /// <summary>
        /// Calcula o Investimento
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCalcularInvestimento_DirectClick(object sender, DirectEventArgs e)
        {
            // Returns early while required fields in the panel are empty.
            if (pnlInvestimento.IsCampoObrigatorioNoContainer()) return;

            double doubleValor = Convert.ToDouble(this.txtValorInvestimento.Text);
            double doubleTaxa = Convert.ToDouble(this.txtTaxaInvestimento.Text);
            double doubleQtdParcelas = Convert.ToDouble(this.txtQtdParcelasInvestimento.Text);
            double doubleResult = 0;

            //Limpo os valores
            this.lblTotalCapitalInvestimento.Text = "0";
            this.lblTotalComJurosInvestimento.Text = "0";

            //Update no controle
            this.lblTotalJurosInvestimento.Update();
            this.lblTotalCapitalInvestimento.Update();
            this.lblTotalComJurosInvestimento.Update();
            this.lblTotalJurosInvestimento.Update();

            if (doubleValor == 0)
            {
                this.txtValorInvestimento.Focus();
            }
            else if (doubleTaxa == 0)
            {
                this.txtTaxaInvestimento.Focus();
            }
            else if (doubleQtdParcelas == 0)
            {
                this.txtQtdParcelasInvestimento.Focus();
            }
            else
            {
                doubleTaxa = doubleTaxa / 100;
                // Future value of deposits made at the start of each period: P * (1+i) * ((1+i)^n
                // - 1) / i. Example: 100 at 1% for 12 periods gives about 1280,93 against 1200 of
                // capital.
                doubleResult = doubleValor * ((1 + doubleTaxa) * ((Math.Pow(1 + doubleTaxa, doubleQtdParcelas) - 1) / doubleTaxa));

                //Retorno os valores calculados para serem mostrados na tela
                this.lblTotalCapitalInvestimento.Text = NumericUtils.FormatNumber((doubleValor * doubleQtdParcelas), 2);
                this.lblTotalComJurosInvestimento.Text = NumericUtils.FormatNumber(doubleResult, 2);
                this.lblTotalJurosInvestimento.Text = NumericUtils.FormatNumber((doubleResult - (doubleValor * doubleQtdParcelas)), 2);

                //Update no controle
                this.lblTotalCapitalInvestimento.Update();
                this.lblTotalComJurosInvestimento.Update();
                this.lblTotalJurosInvestimento.Update();
            }
        }

        /// <summary>
        /// Aplica a operacao ao total com o valor informado
        /// </summary>
        private double AplicarOperacao(double total, double valor, string oper, string operSomaSub)
        {
            switch (oper)
            {
                case "+":
                    return total + valor;
                case "-":
                    return total - valor;
                case "*":
                    return total * valor;
                case "/":
                    return total / valor;
                case "%":
                    if (operSomaSub == "+")
                        return total + (total * (valor / 100));
                    return total - (total * (valor / 100));
            }
            return total;
        }

        /// <summary>
        /// Metodo que adiciona no treePanel as ações realizaadas na calculadora
        /// </summary>
        /// <param name="information"></param>
        /// <param name="icon"></param>
        /// <param name="cls"></param>
        private void AddTreePanel(string information, string icon, string cls)
        {
            string funcaoJavaScript;
            string nodeIconCls;

            //limpa as quebras de linha
            var information2 = information;
            information2 = information2.Replace("\n", "");
            information2 = information2.Replace("\r", "");

            // Normalised through a number round-trip so the tape shows the value in numeric form.
            information2 = NumericUtils.StrToDouble(information2).ToString();

            var treePanel = "#{trpFitaDetalhe}";
            // Node id is built from the current time to the second, with separators removed.
            var nodeId = "idNode" + StringUtils.OnlyAlphaNumericChars(DateTime.Now.ToLongTimeString());
            nodeIconCls = icon;

            // The value and the icon path are placed inside single-quoted JavaScript string
            // arguments, so they must not contain a quote.
            funcaoJavaScript = string.Format("addTree({0}, '{1}','{2}','{3}');",
                treePanel, nodeId, information2, nodeIconCls);

            ControlUtils.Call(funcaoJavaScript);
            // Selects the new node, which is the last entry on the tape.
            trpFitaDetalhe.SelectNode(nodeId);
        }
    }
}
