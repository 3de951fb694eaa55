<%@ Page Language="C#" CodeBehind="FrmCad_EFD_CST_CFOPOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.Tabelas.FrmCad_EFD_CST_CFOPOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtContaContabil" runat="server" />
    <uc1:PTextBox ID="txtContaContabilDescricao" runat="server" />
    <uc1:PCheckBox ID="chkSemPagamento" runat="server" />
    <uc1:PCheckBox ID="chkEntrada" runat="server" />
    <uc1:PCheckBox ID="chkBonificacao" runat="server" />
    <uc1:PCheckBox ID="chkDevolucao" runat="server" />
    <uc1:PCheckBox ID="chkTransferencia" runat="server" />
    <uc1:PCheckBox ID="chkForaUF" runat="server" />
    <uc1:PCheckBox ID="chkCombustivel" runat="server" />
    <uc1:PCheckBox ID="chkServicoEnergiaEletrica" runat="server" />
    <uc1:PCheckBox ID="chkServicoComunicacao" runat="server" />
    <uc1:PCheckBox ID="chkTransporte" runat="server" />
    <uc1:PCheckBox ID="chkImobilizado" runat="server" />
    <uc1:PCheckBox ID="chkConsumo" runat="server" />
    <uc1:PCheckBox ID="chkComodato" runat="server" />
    <uc1:PCheckBox ID="chkReferenciado" runat="server" />
    <uc1:PCheckBox ID="chkVendaEntregaFutura" runat="server" />
    <uc1:PCheckBox ID="chkVendaRetirada" runat="server" />
    <uc1:PCheckBox ID="chkIsNaoContabilizaEstoqueNFFornecedor" runat="server" />
    <ext:RadioGroup ID="RadioGroup1" runat="server" />
    <ext:Radio ID="rdPrecoVenda" runat="server" />
    <ext:Radio ID="rdPrecoCompra" runat="server" />
    <ext:Radio ID="rdPrecoCusto" runat="server" />
</asp:Content>
