<%@ Control Language="C#" CodeBehind="UcGenericEntityList.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Generic.UcGenericEntityList" %>

<ext:BorderLayout ID="layoutPrincipal" runat="server" />
<uc1:PPanel ID="pnlPrincipal" runat="server" />
<uc1:PGridPanel ID="gridPanel" runat="server" />
<ext:GridView ID="GridView" runat="server" />
<ext:Store ID="Store" runat="server" />
<ext:RowSelectionModel ID="rowSelModel" runat="server" />
<uc1:PHidden ID="hiddenCommandList" runat="server" />
