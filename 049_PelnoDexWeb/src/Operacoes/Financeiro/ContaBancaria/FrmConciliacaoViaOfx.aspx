<%@ Page Language="C#" CodeBehind="FrmConciliacaoViaOfx.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContaBancaria.FrmConciliacaoViaOfx" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PEntitySearchField ID="txtContaBancaria" runat="server" />
    <uc1:PTextBox ID="txtContaBancariaDescricao" runat="server" />
    <ext:FileUploadField ID="fileUploadExtratoOfx" runat="server" />
    <ext:Toolbar ID="toolbarConciliacao" runat="server" />
    <uc2:UcGridPanel ID="gridArquivoExtratoOfx" runat="server" />
    <uc2:UcConsulta ID="consultaConciliacoes" runat="server" />
</asp:Content>
