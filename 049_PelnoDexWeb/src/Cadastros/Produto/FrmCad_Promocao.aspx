<%@ Page Language="C#" CodeBehind="FrmCad_Promocao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.FrmCad_Promocao" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PHidden ID="DuplicarPromocaoPreFilters" runat="server" />
    <uc1:PHidden ID="hiddenWindowOperacao" runat="server" />
    <uc1:PWindow ID="windowDuplicarPromocao" runat="server" />
    <uc1:PPanel ID="panelDuplicarPromocao" runat="server" />
    <uc1:PDateBox ID="txtDataAgendamento" runat="server" />
    <uc1:PDateBox ID="txtDataEncerramento" runat="server" />
    <uc1:PButton ID="btnConfirmarWindowPromocao" runat="server" />
    <uc1:PButton ID="btnCancelarWindowPromocao" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
</asp:Content>
