<%@ Page Language="C#" CodeBehind="FrmImportarAcesso.aspx.cs" Inherits="PelnoDex.Web.Operacoes.ImportarAcesso.FrmImportarAcesso" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <ext:CompositeField ID="cpfUsuarioOrigem" runat="server" />
    <uc1:PEntitySearchField ID="txtUsuarioOrigem" runat="server" />
    <uc1:PTextBox ID="txtUsuarioDescricaoOrigem" runat="server" />
    <ext:CompositeField ID="cpfUsuarioDestino" runat="server" />
    <uc1:PEntitySearchField ID="txtUsuarioDestino" runat="server" />
    <uc1:PTextBox ID="txtUsuarioDescricaoDestino" runat="server" />
    <uc1:PCheckBox ID="chAcessoMenu" runat="server" />
    <uc1:PCheckBox ID="chAcessoRelatorio" runat="server" />
    <uc1:PCheckBox ID="chAcessoWidget" runat="server" />
    <uc1:PCheckBox ID="chAcessoMenuMobile" runat="server" />
    <uc1:PCheckBox ID="chPreferenciasUsuario" runat="server" />
</asp:Content>
