<%@ Page Language="C#" CodeBehind="FrmEntrega.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.Entrega.FrmEntrega" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc2:UcConsulta ID="GridConsulta" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
</asp:Content>
