<%@ Page Language="C#" CodeBehind="FrmContasReceberDependencias.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Generico.FrmContasReceberDependencias" MasterPageFile="~/Operacoes/Financeiro/ContasReceber/Master/Pages/WMContaReceberConsulta.Master" %>

<asp:Content ContentPlaceHolderID="contentContasReceber" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="pnlProdutos" runat="server" />
    <uc1:PPanel ID="pnlVendaInfo" runat="server" />
    <uc1:PDynamicLabel ID="lblVenda" runat="server" />
    <uc1:PDynamicLabel ID="lvlTotalVenda" runat="server" />
    <uc1:PDynamicLabel ID="lvlDataVenda" runat="server" />
    <uc1:PPanel ID="pnlGrid" runat="server" />
    <uc1:PHidden ID="hiddenAtendimentoPrimaryKey" runat="server" />
    <uc1:PHidden ID="gridProdutosHiddenPreFilters" runat="server" />
    <uc2:UcConsulta ID="gridProdutos" runat="server" />
</asp:Content>
