<%@ Page Language="C#" CodeBehind="Widget_EmbalagemQtdVendida.aspx.cs" Inherits="PelnoDex.Web.Widget.Produto.Widget_EmbalagemQtdVendida" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <div class="css-widget-total"><%= QuantidadeTotal %></div>
    <script type="text/javascript">var dataPoints = [<%= ScriptJson %>];</script>
</asp:Content>
