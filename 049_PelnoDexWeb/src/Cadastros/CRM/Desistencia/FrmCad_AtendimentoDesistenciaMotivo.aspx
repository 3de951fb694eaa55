<%@ Page Language="C#" CodeBehind="FrmCad_AtendimentoDesistenciaMotivo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.CRM.Desistencia.FrmCad_AtendimentoDesistenciaMotivo" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
</asp:Content>
