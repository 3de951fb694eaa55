<%@ Page Language="C#" CodeBehind="FrmConsultaCredito.aspx.cs" Inherits="PelnoDex.Web.Operacoes.CentralCredito.FrmConsultaCredito" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="panelPrincipal" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="PanelTitulo" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PFormButton ID="btnCartaoFidelidadeSearchComplete" runat="server" />
    <uc1:PEntitySearchField ID="txtCartaoFidelidade" runat="server" />
    <uc1:PTextBox ID="txtCartaoFidelidadeDescricao" runat="server" />
    <uc1:PPanel ID="Panel1" runat="server" />
    <uc1:PImage ID="PImage5" runat="server" />
    <uc1:PLabel ID="PLabel3" runat="server" />
    <uc1:PLabel ID="lblLimiteTotal" runat="server" />
    <uc1:PImage ID="PImage2" runat="server" />
    <uc1:PLabel ID="PLabel5" runat="server" />
    <uc1:PLabel ID="lblLimiteMensalTotal" runat="server" />
    <uc1:PImage ID="PImage6" runat="server" />
    <uc1:PLabel ID="plabel4" runat="server" />
    <uc1:PLabel ID="lblClienteSituacao" runat="server" />
    <uc1:PImage ID="PImage1" runat="server" />
    <uc1:PLabel ID="PLabel1" runat="server" />
    <uc1:PLabel ID="lblLimiteUsado" runat="server" />
    <uc1:PImage ID="PImage4" runat="server" />
    <uc1:PLabel ID="PLabel6" runat="server" />
    <uc1:PLabel ID="lblLimiteMensalUsado" runat="server" />
    <uc1:PImage ID="PImage3" runat="server" />
    <uc1:PLabel ID="PLabel2" runat="server" />
    <uc1:PLabel ID="lblLimiteDisponivel" runat="server" />
    <uc1:PImage ID="PImage7" runat="server" />
    <uc1:PLabel ID="PLabel7" runat="server" />
    <uc1:PLabel ID="lblLimiteMensalDisponivel" runat="server" />
</asp:Content>
