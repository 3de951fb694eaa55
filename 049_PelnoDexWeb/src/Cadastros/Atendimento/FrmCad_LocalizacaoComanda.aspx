<%@ Page Language="C#" CodeBehind="FrmCad_LocalizacaoComanda.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Atendimento.FrmCad_LocalizacaoComanda" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

<asp:Content ContentPlaceHolderID="contentHolderCadastro" runat="server">
    <uc1:PWindow ID="windowIntervalo" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnConfirmarCadastroIntervalo" runat="server" />
    <uc1:PButton ID="btnCancelarCadastroIntervalo" runat="server" />
    <uc1:PTextBox ID="txtPrefixoDescricao" runat="server" />
    <uc1:PCheckBox ID="chkConcatenarCodigoDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField8" runat="server" />
    <uc1:PTextBox ID="txtCodigoInicial" runat="server" />
    <uc1:PTextBox ID="txtCodigoFinal" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PTextBox ID="txtNumeroInicial" runat="server" />
    <uc1:PTextBox ID="txtNumeroFinal" runat="server" />
</asp:Content>
