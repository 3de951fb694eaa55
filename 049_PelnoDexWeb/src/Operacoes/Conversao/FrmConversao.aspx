<%@ Page Language="C#" CodeBehind="FrmConversao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Conversao.FrmConversao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="PPanelPrincipal" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc2:UcConsulta ID="gridPessoa" runat="server" />
    <uc1:PHidden ID="gridPessoaHiddenPreFilters" runat="server" />
    <uc2:UcConsulta ID="gridPessoaConvertida" runat="server" />
    <uc1:PHidden ID="gridPessoaConvertidaHiddenPreFilters" runat="server" />
</asp:Content>
