<%@ Page Language="C#" CodeBehind="FrmCad_PostoCombustivelBomba.aspx.cs" Inherits="PelnoDex.Web.Cadastros.PostoCombustivel.FrmCad_PostoCombustivelBomba" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
</asp:Content>
