<%@ Page Language="C#" CodeBehind="FrmImpressaoComandaAutomatico.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Servicos.Comanda.FrmImpressaoComandaAutomatico" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <uc1:PCheckBox ID="chkImpressaoComandaAutomatico" runat="server" />
    <uc1:PTextBox ID="txtNumeroTentativas" runat="server" />
    <uc1:PTextBox ID="txtTimeout" runat="server" />
</asp:Content>
