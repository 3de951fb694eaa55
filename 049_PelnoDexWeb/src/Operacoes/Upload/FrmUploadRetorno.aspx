<%@ Page Language="C#" CodeBehind="FrmUploadRetorno.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Upload.FrmUploadRetorno" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PWindow ID="windowRetorno" runat="server" />
    <uc1:PPanel ID="pnlRetorno" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnWindowDownload" runat="server" />
    <uc1:PButton ID="btnWindowVoltar" runat="server" />
    <uc1:PPanel ID="pnlImagem" runat="server" />
    <ext:SplitButton ID="btnPorcentagem" runat="server" />
    <uc1:PMenuItem ID="menuItem20" runat="server" />
    <uc1:PMenuItem ID="menuItem50" runat="server" />
    <uc1:PMenuItem ID="menuItem70" runat="server" />
    <uc1:PMenuItem ID="menuItem100" runat="server" />
    <uc1:PMenuItem ID="menuItem150" runat="server" />
    <uc1:PMenuItem ID="menuItem200" runat="server" />
    <uc1:PMenuItem ID="menuItem400" runat="server" />
    <uc1:PLabel ID="lblPorcentagemAtual" runat="server" />
    <ext:Image ID="imageSelected" runat="server" />
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:Toolbar ID="toolBar1" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <ext:BorderLayout ID="BorderLayout" runat="server" />
    <uc1:PPanel ID="PanelUpload" runat="server" />
    <uc2:UcConsulta ID="GridUpload" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc1:PHidden ID="hiddenArquivoOperacaoPrimaryKey" runat="server" />
    <uc1:PPanel ID="panelDetail" runat="server" />
    <ext:FieldSet ID="commentsSelected" runat="server" />
</asp:Content>
