<%@ Page Language="C#" CodeBehind="FrmPrincipal.aspx.cs" Inherits="PelnoDex.Web.Sistema.FrmPrincipal" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PWindow ID="windowLiberacao" runat="server" />
    <asp:Literal ID="lbIntervensao" runat="server" />
    <asp:Literal ID="lbEmpresaNome" runat="server" />
    <asp:Literal ID="lbUsuarioSaudacao" runat="server" />
    <uc1:PButton ID="btnFavoritosRelatorio" runat="server" />
    <uc1:PButton ID="btnPesquisarFuncao" runat="server" />
    <ext:Viewport ID="vpPrincipal" runat="server" />
    <uc1:PPanel ID="pnlSideBar" runat="server" />
    <uc1:PButton ID="btnIniciar" runat="server" />
    <uc1:PButton ID="btnPesquisar" runat="server" />
    <ext:Menu ID="menuFuncao" runat="server" />
    <ext:ComponentMenuItem ID="ComponentMenuItem1" runat="server" />
    <uc1:PMenuTriggerTextBox ID="txtFuncao" runat="server" />
    <uc1:PButton ID="btnFavoritos" runat="server" />
    <uc1:PButton ID="btnNovoAtendimento" runat="server" />
    <uc1:PButton ID="btnAtendimentoMesa" runat="server" />
    <uc1:PButton ID="btnNotificacao" runat="server" />
    <uc1:PButton ID="btnMensagem" runat="server" />
    <uc1:PButton ID="btnNotificacaoSupervicao" runat="server" />
    <uc1:PButton ID="btnCalculadoraHtml" runat="server" />
    <uc1:PButton ID="btnEnvioEmail" runat="server" />
    <uc1:PButton ID="btnTrocarEmpresa" runat="server" />
    <ext:Menu ID="menuTrocaEmpresa" runat="server" />
    <ext:ComponentMenuItem ID="ComponentMenuItem2" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <uc1:PButton ID="btnTrocar" runat="server" />
    <uc1:PButton ID="btnLogout" runat="server" />
    <uc1:PPanel ID="pnlTopo" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout1" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <uc1:PPanel ID="PPanel4" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout2" runat="server" />
    <ext:Image ID="Image1" runat="server" />
    <uc1:PTabPanel ID="tabPanelPrincipal" runat="server" />
</asp:Content>
