<%@ Page Language="C#" CodeBehind="FrmCalculadoraJuros.aspx.cs" Inherits="PelnoDex.Web.Sistema.Calculadora.FrmCalculadoraJuros" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="pnlGenerico" runat="server" />
    <ext:ColumnLayout ID="columnLayout" runat="server" />
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtValor" runat="server" />
    <uc1:PTextBox ID="txtTaxa" runat="server" />
    <uc1:PDateBox ID="dataInicial" runat="server" />
    <uc1:PDateBox ID="dataFinal" runat="server" />
    <ext:RadioGroup ID="rdoOperacao" runat="server" />
    <ext:Radio ID="rdoJuros" runat="server" />
    <ext:Radio ID="rdoDesconto" runat="server" />
    <uc1:PFormButton ID="btnCalcular" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PLabel ID="lblQuantidadeDias" runat="server" />
    <uc1:PLabel ID="lblValor" runat="server" />
    <uc1:PLabel ID="lblTotalDesconto" runat="server" />
    <uc1:PLabel ID="lblTotalLiquido" runat="server" />
</asp:Content>
