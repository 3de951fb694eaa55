<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroCentroCustoPrevisao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroCentroCustoPrevisao" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc2:UcConsulta ID="consulta" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc1:PWindow ID="windowPrevisao" runat="server" />
    <uc1:PHidden ID="hiddenPrevisaoPrimaryKey" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <uc1:PEntitySearchField ID="txtCentroCusto" runat="server" />
    <uc1:PTextBox ID="txtCentroCustoDescricao" runat="server" />
    <uc1:PDateBox ID="txtDataInicialPrevisao" runat="server" />
    <uc1:PTextBox ID="txtValorPrevisao" runat="server" />
    <uc1:PTextBox ID="txtQuantidadePrevisao" runat="server" />
    <uc1:PTextBox ID="txtInvervaloPrevisao" runat="server" />
    <uc1:PCheckBox ID="chkMensalPrevisao" runat="server" />
    <uc1:PButton ID="btnConfirmarPrevisao" runat="server" />
    <uc1:PButton ID="btnCancelarPrevisao" runat="server" />
</asp:Content>
