<%@ Page Language="C#" CodeBehind="FrmCad_FormacaoPrecoSimplificadaOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.FrmCad_FormacaoPrecoSimplificadaOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel4" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PTextBox ID="txtPrecoCompra" runat="server" />
    <ext:CompositeField ID="CompositeField34" runat="server" />
    <uc1:PTextBox ID="txtMarkUpPercentual" runat="server" />
    <ext:CompositeField ID="CompositeField31" runat="server" />
    <uc1:PTextBox ID="txtPrecoVenda" runat="server" />
    <ext:CompositeField ID="CompositeField33" runat="server" />
    <uc1:PTextBox ID="txtPrecoVendaTabelaDois" runat="server" />
    <ext:CompositeField ID="CompositeField35" runat="server" />
    <uc1:PFormButton ID="btnCalcularValores" runat="server" />
    <ext:DisplayField ID="DisplayField6" runat="server" />
</asp:Content>
