<%@ Page Language="C#" CodeBehind="Widget_UltimasVendas.aspx.cs" Inherits="PelnoDex.Web.Widget.Home.Widget_UltimasVendas" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <div class="css-widget-total"><%= ValorTotal %></div>
    <script type="text/javascript">var dataPoints = [<%= ScriptJson %>];</script>
</asp:Content>
