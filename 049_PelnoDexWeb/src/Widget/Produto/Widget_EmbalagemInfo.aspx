<%@ Page Language="C#" CodeBehind="Widget_EmbalagemInfo.aspx.cs" Inherits="PelnoDex.Web.Widget.Produto.Widget_EmbalagemInfo" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
        <ext:ResourceManager runat="server" />
        <ext:Viewport ID="Viewport1" runat="server" />
        <ext:Panel ID="pnlPrincipal" runat="server" />
        <uc1:PLabel ID="lblCodigo" runat="server" />
        <uc1:PLabel ID="lblDescricao" runat="server" />
        <uc1:PLabel ID="lblEan" runat="server" />
        <uc1:PLabel ID="lblUnidade" runat="server" />
        <uc1:PLabel ID="lblPrecoCompra" runat="server" />
        <uc1:PLabel ID="lblEstoqueInicial" runat="server" />
        <uc1:PLabel ID="lblFornecedor" runat="server" />
    </form>
</body>
</html>
