<%@ Page Language="C#" CodeBehind="FrmShellReport.aspx.cs" Inherits="PelnoDex.Web.Relatorios.FrmShellReport" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="pnlGenerico" runat="server" />
    <ext:Toolbar ID="Toobar1" runat="server" />
    <uc1:PButton ID="btnEnviarEmail" runat="server" />
    <uc1:PButton ID="btnImprimir" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PHidden ID="hiddenReportUid" runat="server" />
    <uc1:PPanel ID="pnlContent" runat="server" />
</asp:Content>
