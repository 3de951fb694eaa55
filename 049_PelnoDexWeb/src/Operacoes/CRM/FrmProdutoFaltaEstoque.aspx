<%@ Page Language="C#" CodeBehind="FrmProdutoFaltaEstoque.aspx.cs" Inherits="PelnoDex.Web.Operacoes.CRM.FrmProdutoFaltaEstoque" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="PPanel3" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc1:PWindow ID="window" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnCancelar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="panelForm" runat="server" />
    <ext:CompositeField ID="cpfEmpresa" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <ext:CompositeField ID="cpfProdutoEmbalagem" runat="server" />
    <uc1:PEntitySearchField ID="txtProdutoEmbalagem" runat="server" />
    <uc1:PTextBox ID="txtProdutoEmbalagemDescricao" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <ext:CompositeField ID="cpfCliente" runat="server" />
    <uc1:PEntitySearchField ID="txtCliente" runat="server" />
    <uc1:PTextBox ID="txtClienteDescricao" runat="server" />
    <ext:CompositeField ID="cpfVendedor" runat="server" />
    <uc1:PEntitySearchField ID="txtVendedor" runat="server" />
    <uc1:PTextBox ID="txtVendedorDescricao" runat="server" />
    <uc1:PTextBox ID="txtQuantidade" runat="server" />
    <uc1:PTextBox ID="txtEstoque" runat="server" />
    <uc1:PDateBox ID="txtData" runat="server" />
    <uc1:PTextBox ID="txtHora" runat="server" />
</asp:Content>
