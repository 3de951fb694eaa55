<%@ Page Language="C#" CodeBehind="FrmCorrigirChecksum.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Upload.FrmCorrigirChecksum" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="pnlGenerico" runat="server" />
    <ext:Toolbar ID="toolBarButtons" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PLabel ID="lblTotalArquivos" runat="server" />
    <uc1:PLabel ID="lblArquivosFaltandoChecksum" runat="server" />
    <uc1:PCheckBox ID="chkCorrigirTodos" runat="server" />
    <uc1:PButton ID="btnCorrigirChecksum" runat="server" />
</asp:Content>
