<%@ Page Language="C#" CodeBehind="Widget_EmbalagemUltimosClientesCompra.aspx.cs" Inherits="PelnoDex.Web.Widget.Produto.Widget_EmbalagemUltimosClientesCompra" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
        <ext:ResourceManager runat="server" />
        <uc1:PHidden ID="HiddenPreFilters" runat="server" />
        <ext:Viewport ID="Viewport1" runat="server" />
        <ext:BorderLayout ID="layoutPrincipal" runat="server" />
        <uc2:UcGridPanel ID="GridPanel" runat="server" />
    </form>
</body>
</html>
