<%@ Page Language="C#" CodeBehind="FrmRegraTributariaCfop.aspx.cs" Inherits="PelnoDex.Web.Operacoes.EFD.FrmRegraTributariaCfop" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PWindow ID="windowCfop" runat="server" />
    <uc1:PPanel ID="PPanel12" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmarCfop" runat="server" />
    <uc1:PButton ID="btnCancelarCfop" runat="server" />
    <uc1:PPanel ID="PPanel13" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtCfop" runat="server" />
    <uc1:PTextBox ID="txtCfopDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtRegraTributaria" runat="server" />
    <uc1:PTextBox ID="txtRegraTributariaDescricao" runat="server" />
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
</asp:Content>
