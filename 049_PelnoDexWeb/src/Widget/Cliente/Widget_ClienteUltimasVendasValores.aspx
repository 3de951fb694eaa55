<%@ Page Language="C#" CodeBehind="WidgetClienteUltimasVendasValores.aspx.cs" Inherits="PelnoDex.Web.Widget.Cliente.Widget_ClienteUltimasVendasValores" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <div class="css-widget-total"><%= TotalGeral %></div>
    <script type="text/javascript">var dataPoints = [<%= ScriptJson %>];</script>
</asp:Content>
