<%@ Page Language="C#" CodeBehind="FrmConferencia.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.Conferencia.FrmConferencia" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
</asp:Content>
