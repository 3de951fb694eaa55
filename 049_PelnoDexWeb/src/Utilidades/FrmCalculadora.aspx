<%@ Page Language="C#" CodeBehind="FrmCalculadora.cs" Inherits="PelnoDex.Web.Utilidades.FrmCalculadora" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
        <ext:ResourceManager ID="ResourceManager1" runat="server" />
        <uc1:PTabPanel ID="tabPanelPrincipal" runat="server" />
        <uc1:PPanel ID="pnlCalculadora" runat="server" />
        <ext:BorderLayout ID="BorderLayout1" runat="server" />
        <uc1:PTextBox ID="txtCalc" runat="server" />
        <uc1:PPanel ID="PPanel1" runat="server" />
        <uc1:PImageButton ID="btnCalcZerar" runat="server" />
        <uc1:PImageButton ID="btnCalcDividir" runat="server" />
        <uc1:PImageButton ID="btnCalcMultiplicar" runat="server" />
        <uc1:PImageButton ID="btnCalcBackSpace" runat="server" />
        <uc1:PImageButton ID="btnCalcNum7" runat="server" />
        <uc1:PImageButton ID="btnCalcNum8" runat="server" />
        <uc1:PImageButton ID="btnCalcNum9" runat="server" />
        <uc1:PImageButton ID="btnCalcDiminuir" runat="server" />
        <uc1:PImageButton ID="btnCalcNum4" runat="server" />
        <uc1:PImageButton ID="btnCalcNum5" runat="server" />
        <uc1:PImageButton ID="btnCalcNum6" runat="server" />
        <uc1:PImageButton ID="btnCalcSomar" runat="server" />
        <uc1:PImageButton ID="btnCalcNum1" runat="server" />
        <uc1:PImageButton ID="btnCalcNum2" runat="server" />
        <uc1:PImageButton ID="btnCalcNum3" runat="server" />
        <uc1:PImageButton ID="btnCalcPercentagem" runat="server" />
        <uc1:PImageButton ID="btnCalcNum0" runat="server" />
        <uc1:PImageButton ID="btnCalcDecimal" runat="server" />
        <uc1:PImageButton ID="btnCalcNegativoPositivo" runat="server" />
        <uc1:PImageButton ID="btnCalcCalcular" runat="server" />
        <uc1:PPanel ID="PPanel2" runat="server" />
        <ext:TreePanel ID="trpFitaDetalhe" runat="server" />
        <uc1:PPanel ID="Panel1" runat="server" />
        <uc1:PLabel ID="PLabel1" runat="server" />
        <uc1:PPanel ID="pnlJuros" runat="server" />
        <uc1:PPanel ID="PPanel3" runat="server" />
        <uc1:PCheckBox ID="chJurosComposto" runat="server" />
        <uc1:PTextBox ID="txtValorCalcJuros" runat="server" />
        <uc1:PTextBox ID="txtTaxa" runat="server" />
        <uc1:PDateBox ID="txtDtInicial" runat="server" />
        <uc1:PDateBox ID="txtDtFinal" runat="server" />
        <uc1:PButton ID="btnCalcularJuros" runat="server" />
        <uc1:PPanel ID="PPanel4" runat="server" />
        <uc1:PLabel ID="PLabel2" runat="server" />
        <uc1:PLabel ID="lblQtdDias" runat="server" />
        <uc1:PLabel ID="PLabel3" runat="server" />
        <uc1:PLabel ID="lblTotalDesc" runat="server" />
        <uc1:PLabel ID="PLabel5" runat="server" />
        <uc1:PLabel ID="lblTotalLiq" runat="server" />
        <uc1:PPanel ID="pnlFinanciamento" runat="server" />
        <uc1:PPanel ID="PPanel5" runat="server" />
        <uc1:PTextBox ID="txtValorFinanciamento" runat="server" />
        <uc1:PTextBox ID="txtTaxaFinanciamento" runat="server" />
        <uc1:PTextBox ID="txtQtdParcelasFinanciamento" runat="server" />
        <uc1:PButton ID="btnCalcularFinanciamento" runat="server" />
        <uc1:PPanel ID="PPanel6" runat="server" />
        <uc1:PLabel ID="PLabel4" runat="server" />
        <uc1:PLabel ID="lblValorParcelaFinanciamento" runat="server" />
        <uc1:PLabel ID="PLabel7" runat="server" />
        <uc1:PLabel ID="lblTotalJurosFinanciamento" runat="server" />
        <uc1:PLabel ID="PLabel11" runat="server" />
        <uc1:PLabel ID="lblTotalComJurosFinanciamento" runat="server" />
        <uc1:PPanel ID="pnlInvestimento" runat="server" />
        <uc1:PPanel ID="PPanel7" runat="server" />
        <uc1:PTextBox ID="txtValorInvestimento" runat="server" />
        <uc1:PTextBox ID="txtTaxaInvestimento" runat="server" />
        <uc1:PTextBox ID="txtQtdParcelasInvestimento" runat="server" />
        <uc1:PButton ID="PButton1" runat="server" />
        <uc1:PPanel ID="PPanel8" runat="server" />
        <uc1:PLabel ID="PLabel6" runat="server" />
        <uc1:PLabel ID="lblTotalCapitalInvestimento" runat="server" />
        <uc1:PLabel ID="p" runat="server" />
        <uc1:PLabel ID="lblTotalJurosInvestimento" runat="server" />
        <uc1:PLabel ID="PLabel12" runat="server" />
        <uc1:PLabel ID="lblTotalComJurosInvestimento" runat="server" />
    </form>
</body>
</html>
