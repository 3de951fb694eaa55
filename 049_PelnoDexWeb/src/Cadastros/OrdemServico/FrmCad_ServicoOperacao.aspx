<%@ Page Language="C#" CodeBehind="FrmCad_ServicoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.OrdemServico.FrmCad_ServicoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PTextBox ID="txtValorUnitario" runat="server" />
    <uc1:PTextBox ID="txtValorBaseComissao" runat="server" />
    <uc1:PTextBox ID="txtComissao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtServicoGrupo" runat="server" />
    <uc1:PTextBox ID="txtServicoGrupoDescricao" runat="server" />
    <uc1:PTextBox ID="txtCodigoSPED" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtCfop" runat="server" />
    <uc1:PTextBox ID="txtCfopDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField11" runat="server" />
    <uc1:PEntitySearchField ID="txtCstIssqn" runat="server" />
    <uc1:PTextBox ID="txtCstIssqnDescricao" runat="server" />
    <uc1:PTextBox ID="txtAliquotaIssqn" runat="server" />
    <ext:CompositeField ID="CompositeField13" runat="server" />
    <uc1:PEntitySearchField ID="txtCstPis" runat="server" />
    <uc1:PTextBox ID="txtCstPisDescricao" runat="server" />
    <uc1:PTextBox ID="txtAliquotaPis" runat="server" />
    <ext:CompositeField ID="CompositeField14" runat="server" />
    <uc1:PEntitySearchField ID="txtCstCofins" runat="server" />
    <uc1:PTextBox ID="txtCstCofinsDescricao" runat="server" />
    <uc1:PTextBox ID="txtAliquotaCofins" runat="server" />
</asp:Content>
