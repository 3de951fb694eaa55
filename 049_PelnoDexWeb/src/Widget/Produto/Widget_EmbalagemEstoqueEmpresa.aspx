<%@ Page Language="C#" CodeBehind="Widget_EmbalagemEstoqueEmpresa.aspx.cs" Inherits="PelnoDex.Web.Widget.Produto.Widget_EmbalagemEstoqueEmpresa" %>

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
        <ext:Panel ID="pnlTotal" runat="server" />
        <uc1:PLabelBlock ID="lblTotal" runat="server" />
    </form>
</body>
</html>
