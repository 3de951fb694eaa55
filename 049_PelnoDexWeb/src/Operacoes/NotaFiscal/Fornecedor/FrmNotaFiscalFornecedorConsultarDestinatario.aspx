<%@ Page Language="C#" CodeBehind="FrmNotaFiscalFornecedorConsultarDestinatario.aspx.cs" Inherits="PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor.FrmNotaFiscalFornecedorConsultarDestinatario" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="viewPort" runat="server" />
    <uc1:PPanel ID="panelRealizarRetorno" runat="server" />
    <ext:Toolbar ID="toolbarRetorno" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PHidden ID="hiddenUltimoNSU" runat="server" />
    <ext:Panel ID="panelGridDetalhes" runat="server" />
    <uc2:UcConsulta ID="gridNotasDestinatario" runat="server" />
    <uc1:PWindow ID="windowManifestarEvento" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <uc1:PComboBox ID="cmbTipoEvento" runat="server" />
    <uc1:PFormButton ID="btnManifestarEvento" runat="server" />
</asp:Content>
