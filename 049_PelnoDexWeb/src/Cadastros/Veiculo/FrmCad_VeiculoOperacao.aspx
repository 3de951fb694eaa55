<%@ Page Language="C#" CodeBehind="FrmCad_VeiculoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Veiculo.FrmCad_VeiculoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PTextBox ID="txtPlaca" runat="server" />
    <uc1:PTextBox ID="txtModelo" runat="server" />
    <uc1:PTextBox ID="txtMarca" runat="server" />
    <uc1:PTextBox ID="txtAno" runat="server" />
    <uc1:PTextBox ID="txtCor" runat="server" />
    <uc1:PComboBox ID="cmbCombustivel" runat="server" />
    <uc1:PTextBox ID="txtRenavam" runat="server" />
    <uc1:PTextBox ID="txtChassi" runat="server" />
    <uc1:PEntitySearchField ID="txtMunicipio" runat="server" />
    <uc1:PTextBox ID="txtMunicipioDescricao" runat="server" />
    <uc1:PEntitySearchField ID="txtEntregador" runat="server" />
    <uc1:PTextBox ID="txtEntregadorDescricao" runat="server" />
</asp:Content>
