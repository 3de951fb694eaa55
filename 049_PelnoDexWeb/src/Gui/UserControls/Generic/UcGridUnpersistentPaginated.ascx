<%@ Control Language="C#" CodeBehind="UcGridUnpersistentPaginated.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Generic.UcGridUnpersistentPaginated" %>

<ext:BorderLayout ID="layoutPrincipal" runat="server" />
<uc1:PPanel ID="pnlPrincipal" runat="server" />
<uc1:PGridPanel ID="gridPanel" runat="server">
    <Store>
        <ext:Store ID="Store" runat="server" />
    </Store>
</uc1:PGridPanel>
<ext:Toolbar ID="ToolBar" runat="server" />
<ext:RowSelectionModel ID="rowSelModel" runat="server" />
<ext:Toolbar ID="footerToolBar" runat="server" />
<ext:ToolbarFill ID="footerToolbarFill" runat="server" />
<ext:PagingToolbar ID="footerPagingToolBar" runat="server" />
<uc1:PHidden ID="hiddenFatherEntityKeyValues" runat="server" />
<uc1:PHidden ID="hiddenCommandList" runat="server" />
<uc1:PHidden ID="hiddenEntitiesToDelete" runat="server" />
<asp:PlaceHolder ID="WindowsContentHolder" runat="server" />
