<%@ Page Language="C#" CodeBehind="FrmAtendimentos.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.FrmAtendimentos" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PWindow ID="windowVendedor" runat="server" />
    <uc1:PPanel ID="pnlLogin" runat="server" />
    <ext:CompositeField ID="cpfVendedor" runat="server" />
    <uc1:PEntitySearchField ID="txtVendedor" runat="server" />
    <uc1:PTextBox ID="txtVendedorNome" runat="server" />
    <uc1:PTextBox ID="txtSenha" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnConfirmarAcesso" runat="server" />
    <uc1:PWindow ID="windowComanda" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:Toolbar ID="Toolbar2" runat="server" />
    <uc1:PButton ID="btnConfirmarAlterarComanda" runat="server" />
    <uc1:PButton ID="btnVoltarAlterarComanda" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtComanda" runat="server" />
    <uc1:PTextBox ID="txtComandaDescricao" runat="server" />
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PPanel ID="panelConsulta" runat="server" />
    <uc1:PLabel ID="lblTitulo" runat="server" />
    <uc2:UcConsulta ID="GridConsulta" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoKeys" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoPreFilters" runat="server" />
</asp:Content>
