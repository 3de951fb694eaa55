<%@ Page Language="C#" CodeBehind="FrmLiberacaoSafe.aspx.cs" Inherits="PelnoDex.Web.Sistema.Liberacao.FrmLiberacaoSafe" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="viewPort" runat="server" />
    <uc1:PTabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="panelLiberacao" runat="server" />
    <uc1:PButton ID="btnConfirmarLiberacao" runat="server" />
    <uc1:PPanel ID="mesPanel" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtClienteLiberacao" runat="server" />
    <uc1:PTextBox ID="txtClienteLiberacaoDescricao" runat="server" />
    <uc1:PTextBox ID="txtCnpj" runat="server" />
    <uc1:PTextBox ID="txtSenha" runat="server" />
    <uc1:PTextBox ID="txtContraSenha" runat="server" />
    <uc1:PTextBox ID="txtContraSenha2017" runat="server" />
    <uc1:PPanel ID="panelSerial" runat="server" />
    <uc1:PButton ID="btnConfirmarSerial" runat="server" />
    <uc1:PPanel ID="serialPanel" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtClienteSerial" runat="server" />
    <uc1:PTextBox ID="txtClienteSerialDescricao" runat="server" />
    <uc1:PTextBox ID="txtSerial" runat="server" />
    <uc1:PTextBox ID="txtSerialLiberacao" runat="server" />
</asp:Content>
