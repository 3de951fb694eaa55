<%@ Page Language="C#" CodeBehind="FrmAgenda.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Agenda.FrmAgenda" MasterPageFile="~/Gui/Master/Pages/WMGenericRoot.master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:ResourceManager ID="resourceManager" runat="server" />
    <uc1:PWindow ID="windowCompromisso" runat="server" />
    <uc1:PPanel ID="PPanel12" runat="server" />
    <uc1:PButton ID="btnConfirmarCompromisso" runat="server" />
    <uc1:PButton ID="btnExcluirCompromisso" runat="server" />
    <uc1:PButton ID="btnFecharCompromisso" runat="server" />
    <uc1:PHidden ID="hiddenCompromisso" runat="server" />
    <uc1:PTextBox ID="txtTitulo" runat="server" />
    <uc1:PDateBox ID="txtDataInicio" runat="server" />
    <uc1:PTimeBox ID="txtHoraInicio" runat="server" />
    <uc1:PDateBox ID="txtDataFim" runat="server" />
    <uc1:PTimeBox ID="txtHoraFim" runat="server" />
    <uc1:PCheckBox ID="chkDiaTodo" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
    <ext:Panel ID="PanelCalendar" runat="server" />
    <ext:DatePicker ID="DatePicker" runat="server" />
    <ext:CalendarPanel ID="calendar" runat="server" />
</asp:Content>
