<%@ Page Language="C#" CodeBehind="Widget_EmbalagemProximosVencimentos.aspx.cs" Inherits="PelnoDex.Web.Widget.Produto.Widget_EmbalagemProximosVencimentos" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
        <ext:ResourceManager runat="server" />
        <uc1:PHidden ID="widGetGridPanelHiddenField" runat="server" />
        <ext:Viewport ID="Viewport1" runat="server" />
        <ext:BorderLayout ID="layoutPrincipal" runat="server" />
        <uc2:UcGridPanel ID="WidGetGridPanel" runat="server" />
    </form>
</body>
</html>
