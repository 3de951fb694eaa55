<%@ Control Language="C#" CodeBehind="UcGenericEntityList.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Generic.UcGenericEntityList" %>

<ext:BorderLayout ID="layoutPrincipal" runat="server" />
<uc1:PPanel ID="pnlPrincipal" runat="server" />
<uc1:PGridPanel ID="gridPanel" runat="server">
    <Store>
        <ext:Store ID="Store" runat="server" />
    </Store>
    <SelectionModel>
        <ext:RowSelectionModel ID="rowSelModel" runat="server" />
    </SelectionModel>
    <View>
        <ext:GridView ID="GridView" runat="server" />
    </View>
</uc1:PGridPanel>
<uc1:PHidden ID="hiddenCommandList" runat="server" />
