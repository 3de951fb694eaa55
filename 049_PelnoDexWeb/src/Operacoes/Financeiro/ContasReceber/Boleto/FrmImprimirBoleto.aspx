<%@ Page Language="C#" CodeBehind="FrmImprimirBoleto.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto.FrmImprimirBoleto" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <asp:Panel ID="panelBoleto" runat="server" />
</asp:Content>
