<%@ Page Language="C#" CodeBehind="FrmSenhaDiaria.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Calsalio.FrmSenhaDiaria" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="panelPrincipal" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PButton ID="btnGerar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="PanelTitulo" runat="server" />
    <uc1:PImage ID="PImage1" runat="server" />
    <uc1:PLabel ID="PLabel1" runat="server" />
    <uc1:PLabel ID="lblData" runat="server" />
    <uc1:PImage ID="PImage2" runat="server" />
    <uc1:PLabel ID="PLabel3" runat="server" />
    <uc1:PLabel ID="lblLogin" runat="server" />
    <uc1:PImage ID="PImage3" runat="server" />
    <uc1:PLabel ID="PLabel2" runat="server" />
    <uc1:PLabel ID="lblSenha" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <uc1:PImage ID="PImage5" runat="server" />
    <uc1:PLabel ID="PLabel6" runat="server" />
    <uc1:PLabel ID="PLabel7" runat="server" />
    <uc1:PImage ID="PImage6" runat="server" />
    <uc1:PLabel ID="PLabel8" runat="server" />
    <uc1:PLabel ID="lblSenhaVeltatec" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <uc1:PLabel ID="PLabel5" runat="server" />
    <uc1:PLabel ID="PLabel4" runat="server" />
    <uc1:PDateBox ID="txtData" runat="server" />
    <uc1:PLabel ID="lblSenhaMobile" runat="server" />
</asp:Content>
