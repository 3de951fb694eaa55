<%@ Page Language="C#" CodeBehind="FrmEstoqueBalanco.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Estoque.FrmEstoqueBalanco" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PWindow ID="windowBalanco" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmarBalanco" runat="server" />
    <uc1:PButton ID="btnCancelarBalanco" runat="server" />
    <uc1:PHidden ID="hiddenBalanco" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoKeys" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoPreFilters" runat="server" />
    <uc1:PDateBox ID="txtDataPrevisao" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
    <uc1:PHidden ID="hiddenPreFilters" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
</asp:Content>
