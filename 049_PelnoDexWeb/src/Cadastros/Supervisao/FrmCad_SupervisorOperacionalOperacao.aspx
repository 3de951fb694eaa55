<%@ Page Language="C#" CodeBehind="FrmCad_SupervisorOperacionalOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Supervisao.FrmCad_SupervisorOperacionalOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:Menu ID="TreeContextMenu" runat="server" />
    <ext:MenuItem ID="marcarTodos" runat="server" />
    <ext:MenuItem ID="desmarcarTodos" runat="server" />
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PTabPanel ID="tabSupervisor" runat="server" />
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtUsuario" runat="server" />
    <uc1:PTextBox ID="txtUsuarioDescricao" runat="server" />
    <uc1:PTextBox ID="txtSenha" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PTextBox ID="txtQtdDiasLiberarClienteComDplEmAtraso" runat="server" />
    <uc1:PCheckBox ID="ckbLiberarClienteContasEmAtraso" runat="server" />
    <uc1:PCheckBox ID="ckbLiberarLimiteCliente" runat="server" />
    <uc1:PCheckBox ID="ckbLiberarClienteBloqueado" runat="server" />
    <uc1:PCheckBox ID="ckbLiberarEstoqueProduto" runat="server" />
    <uc1:PCheckBox ID="ckbCancelamentoVenda" runat="server" />
    <uc1:PCheckBox ID="ckbCancelamentoVendaItem" runat="server" />
    <uc1:PCheckBox ID="ckbLiberarImpressaoSaldoCaixa" runat="server" />
    <uc1:PCheckBox ID="ckbLiberarAberturaRegistradora" runat="server" />
    <uc1:PCheckBox ID="ckbLiberarEncerramentoRegistradora" runat="server" />
    <uc1:PCheckBox ID="ckbLiberarSangriaRegistradora" runat="server" />
    <uc1:PCheckBox ID="ckbLiberarSuprimentoRegistradora" runat="server" />
    <uc1:PCheckBox ID="ckbLiberarAberturaGaveta" runat="server" />
    <uc1:PCheckBox ID="ckbLiberarAlteracaoEncerrantes" runat="server" />
    <uc1:PCheckBox ID="ckbLiberarAfericao" runat="server" />
    <uc1:PCheckBox ID="ckbLiberarVendaChequeClienteSemCadastro" runat="server" />
    <uc1:PCheckBox ID="ckbLiberarRetornoPreVendaBalcao" runat="server" />
    <uc1:PCheckBox ID="ckbLiberarReimpressaoVenda" runat="server" />
    <uc1:PCheckBox ID="ckbLiberarRecebimento" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <uc1:PTextBox ID="txtDescontoMaximoGeral" runat="server" />
    <uc1:PTextBox ID="txtDescontoMaximoRecebimento" runat="server" />
    <uc1:PTextBox ID="txtJurosMinimoRecebimento" runat="server" />
    <uc1:PTextBox ID="txtMultaMinimaRecebimento" runat="server" />
    <uc1:PTextBox ID="txtToleranciaLimiteCliente" runat="server" />
    <uc1:PPanel ID="pnlAcessoLiberacao" runat="server" />
    <uc1:PTreePanel ID="treePanelSupervisorAcessos" runat="server" />
</asp:Content>
