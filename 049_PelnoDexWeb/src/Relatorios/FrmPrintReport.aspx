<%@ Page Language="C#" CodeBehind="FrmPrintReport.aspx.cs" Inherits="PelnoDex.Web.Relatorios.FrmPrintReport" %>

<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
        <ext:ResourceManager ID="resourceManagerGenerico" runat="server" />
    </form>
</body>
</html>
