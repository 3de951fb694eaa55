<%@ Control Language="C#" CodeBehind="UcGridUnpersistent.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Generic.UcGridUnpersistent" %>

<ext:BorderLayout ID="layoutPrincipal" runat="server" />
<uc1:PPanel ID="pnlPrincipal" runat="server" />
<uc1:PGridPanel ID="gridPanel" runat="server">
    <Store>
        <ext:Store ID="Store" runat="server" />
    </Store>
    <SelectionModel>
        <ext:RowSelectionModel ID="rowSelModel" runat="server" />
    </SelectionModel>
</uc1:PGridPanel>
<ext:Toolbar ID="ToolBar" runat="server" />
<ext:Toolbar ID="footerToolBar" runat="server" />
<ext:ToolbarFill ID="footerToolbarFill" runat="server" />
<ext:PagingToolbar ID="footerPagingToolBar" runat="server" />
<uc1:PHidden ID="hiddenFatherEntityKeyValues" runat="server" />
<uc1:PHidden ID="hiddenCommandList" runat="server" />
<uc1:PHidden ID="hiddenEntitiesToDelete" runat="server" />
<asp:PlaceHolder ID="WindowsContentHolder" runat="server" />
