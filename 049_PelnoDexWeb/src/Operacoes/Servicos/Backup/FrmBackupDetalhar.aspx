<%@ Page Language="C#" CodeBehind="FrmBackupDetalhar.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Servicos.Backup.FrmBackupDetalhar" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="pnlGenerico" runat="server" />
    <uc2:UcConsulta ID="gridBackup" runat="server" />
</asp:Content>
