<%@ Page Language="C#" CodeBehind="Widget_Calendario.aspx.cs" Inherits="PelnoDex.Web.Widget.Home.Widget_Calendario" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
        <ext:ResourceManager runat="server" />
        <ext:Viewport ID="Viewport1" runat="server" />
        <ext:BorderLayout ID="layoutPrincipal" runat="server" />
        <ext:DatePicker ID="widgetCalendario" runat="server" />
    </form>
</body>
</html>
