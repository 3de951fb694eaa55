<%@ Page Language="C#" CodeBehind="FrmRetornos.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto.FrmRetornos" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PTabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="panelRealizarRetorno" runat="server" />
    <ext:Toolbar ID="toolbarRetorno" runat="server" />
    <ext:Panel ID="panelPrincipal" runat="server" />
    <ext:CompositeField ID="cpfCedente" runat="server" />
    <uc1:PEntitySearchField ID="txtCedente" runat="server" />
    <uc1:PTextBox ID="txtCedenteDescricao" runat="server" />
    <ext:FileUploadField ID="fileUploadRetorno" runat="server" />
    <ext:Panel ID="panelGridDetalhes" runat="server" />
    <uc2:UcGridPanel ID="gridRetornoArquivo" runat="server" />
    <uc1:PPanel ID="panelRetornos" runat="server" />
    <uc2:UcConsulta ID="consultaRetornos" runat="server" />
</asp:Content>
