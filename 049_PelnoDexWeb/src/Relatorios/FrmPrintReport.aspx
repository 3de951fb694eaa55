<%@ Page Language="C#" CodeBehind="FrmPrintReport.aspx.cs" Inherits="PelnoDex.Web.Relatorios.FrmPrintReport" %>
<%@ Register Assembly="FastReport" Namespace="FastReport.Web" TagPrefix="cc1" %>

<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
        <ext:ResourceManager ID="resourceManagerGenerico" runat="server" />
        <cc1:WebReport ID="reportViewer" runat="server" />
    </form>
</body>
</html>
