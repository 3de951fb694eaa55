<%@ Page Language="C#" CodeBehind="FrmCalculadoraDias.aspx.cs" Inherits="PelnoDex.Web.Sistema.Calculadora.FrmCalculadoraDias" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="pnlNorte" runat="server" />
    <ext:ColumnLayout ID="columnLayout" runat="server" />
    <uc1:PPanel ID="pnlCalcular" runat="server" />
    <uc1:PDateBox ID="txtDataInicial" runat="server" />
    <uc1:PTextBox ID="txtQuantidadeDias" runat="server" />
    <ext:RadioGroup ID="rdoOperacao" runat="server" />
    <ext:Radio ID="rdoAdicionar" runat="server" />
    <ext:Radio ID="rdoSubtrair" runat="server" />
    <uc1:PFormButton ID="btnLocalizarData" runat="server" />
    <uc1:PPanel ID="pnlResult" runat="server" />
    <uc1:PLabel ID="LblDataLocalizada" runat="server" />
    <uc1:PDisplayField ID="displayInferior" runat="server" />
    <uc1:PLabel ID="LblDiaLocalizada" runat="server" />
    <uc1:PPanel ID="pnlCalendar" runat="server" />
    <ext:DatePicker ID="windowCalendario" runat="server" />
</asp:Content>
