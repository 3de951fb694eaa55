<%@ Page Language="C#" CodeBehind="Widget_DocumentosRecibidos.aspx.cs" Inherits="PelnoDex.Web.Widget.Home.Widget_DocumentosRecibidos" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <div class="css-widget-total"><%= TotalGeral %></div>
    <script type="text/javascript">var dataPoints = [<%= ScriptJson %>];</script>
</asp:Content>
