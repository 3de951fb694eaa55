<%@ Page Language="C#" CodeBehind="FrmCorrecaoNCM.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.FrmCorrecaoNCM" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PWindow ID="windowCorrecaoNcm" runat="server" />
    <uc1:PButton ID="btnConfirmarCorrecaoNcm" runat="server" />
    <uc1:PButton ID="btnCancelarCorrecaoNcm" runat="server" />
    <uc1:PEntitySearchField ID="txtNCM" runat="server" />
    <uc1:PTextBox ID="txtNCMDescricao" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc2:UcConsulta ID="consultaNCM" runat="server" />
    <uc1:PHidden ID="HiddenConsultaNcmPreFilters" runat="server" />
    <uc2:UcConsulta ID="consultaProduto" runat="server" />
    <uc1:PHidden ID="HiddenConsultaProdutoPreFilters" runat="server" />
    <uc1:PHidden ID="HiddenNcmSelecionado" runat="server" />
</asp:Content>
