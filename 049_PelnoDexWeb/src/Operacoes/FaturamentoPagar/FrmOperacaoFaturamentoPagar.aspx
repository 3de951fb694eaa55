<%@ Page Language="C#" CodeBehind="FrmOperacaoFaturamentoPagar.aspx.cs" Inherits="PelnoDex.Web.Operacoes.FaturamentoPagar.FrmOperacaoFaturamentoPagar" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="pnlMeioPagamento" runat="server" />
    <uc1:PButton ID="btnDinheiro" runat="server" />
    <uc1:PButton ID="btnDuplicata" runat="server" />
    <uc1:PButton ID="btnBoleto" runat="server" />
    <uc1:PButton ID="btnCheque" runat="server" />
    <uc1:PButton ID="btnCartao" runat="server" />
    <uc1:PButton ID="btnCredito" runat="server" />
    <uc1:PButton ID="btnVale" runat="server" />
    <uc1:PButton ID="btnMostrarResumo" runat="server" />
    <uc1:PPanel ID="pnlAcoes" runat="server" />
    <uc1:PPanel ID="pnlCard" runat="server" />
    <uc1:PPanel ID="pnlResumoFaturamento" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <ext:BorderLayout ID="borderLayout1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc2:UcGridPanel ID="GridConsulta" runat="server" />
    <uc1:PPanel ID="panelInfos" runat="server" />
    <uc1:PPanel ID="panelSubtotal" runat="server" />
    <uc1:PLabel ID="lblSubtotal" runat="server" />
    <uc1:PPanel ID="panelFormas" runat="server" />
    <uc1:PLabel ID="PLabel1" runat="server" />
    <uc1:PLabel ID="lblDinheiro" runat="server" />
    <uc1:PLabel ID="PLabel8" runat="server" />
    <uc1:PLabel ID="lblCredito" runat="server" />
    <uc1:PLabel ID="PLabel3" runat="server" />
    <uc1:PLabel ID="lblDuplicata" runat="server" />
    <uc1:PLabel ID="PLabel2" runat="server" />
    <uc1:PLabel ID="lblCartao" runat="server" />
    <uc1:PLabel ID="PLabel4" runat="server" />
    <uc1:PLabel ID="lblCheque" runat="server" />
    <uc1:PLabel ID="PLabel5" runat="server" />
    <uc1:PLabel ID="lblBoleto" runat="server" />
    <uc1:PLabel ID="PLabel9" runat="server" />
    <uc1:PLabel ID="lblVale" runat="server" />
    <uc1:PPanel ID="panelValorLancado" runat="server" />
    <uc1:PLabel ID="PLabel7" runat="server" />
    <uc1:PLabel ID="lblValorAConfirmar" runat="server" />
    <uc1:PLabel ID="PLabel6" runat="server" />
    <uc1:PLabel ID="lblValorConfirmado" runat="server" />
    <uc1:PPanel ID="pnlRestanteTroco" runat="server" />
    <uc1:PLabel ID="lblRestanteTrocoTitle" runat="server" />
    <uc1:PLabel ID="lblRestanteTroco" runat="server" />
    <uc1:PPanel ID="pnlFaturarMeioPagamento" runat="server" />
</asp:Content>
