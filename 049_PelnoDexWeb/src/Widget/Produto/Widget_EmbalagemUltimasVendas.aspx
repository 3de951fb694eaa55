<%@ Page Language="C#" CodeBehind="Widget_EmbalagemUltimasVendas.aspx.cs" Inherits="PelnoDex.Web.Widget.Produto.Widget_EmbalagemUltimasVendas" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <div class="css-widget-total"><%= ValorTotal %></div>
    <script type="text/javascript">var dataPoints = [<%= ScriptJson %>];</script>
</asp:Content>
