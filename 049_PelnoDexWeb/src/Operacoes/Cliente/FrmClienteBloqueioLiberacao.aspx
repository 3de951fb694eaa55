<%@ Page Language="C#" CodeBehind="FrmClienteBloqueioLiberacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Cliente.FrmClienteBloqueioLiberacao" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
    <uc1:PWindow ID="window" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" OnDirectClick="btnConfirmar_DirectClick" />
    <uc1:PButton ID="btnCancelar" runat="server" OnDirectClick="btnCancelar_DirectClick" />
    <uc1:PPanel ID="panelForm" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtCliente" runat="server" />
    <uc1:PTextBox ID="txtClienteDescricao" runat="server" />
    <uc1:PSmallButton ID="btnClienteSearchComplete" runat="server" />
    <uc1:PTextArea ID="txtHistorico" runat="server" />
    <uc1:PLabel ID="lblAcao" runat="server" />
</asp:Content>
