<%@ Page Language="C#" CodeBehind="FrmCad_GradeProdutoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Grade.FrmCad_GradeProdutoOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>
<%@ Register TagPrefix="pw1" Namespace="PelnoDex.Web.Gui.Controls.Cadastro.Grade" Assembly="PelnoDex.Web" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PWindow ID="windowGradeEmbalagem" runat="server" />
    <uc1:PPanel ID="PPanel11" runat="server" />
    <ext:Toolbar ID="Toolbar3" runat="server" />
    <uc1:PButton ID="btnConfirmarEmbalagem" runat="server" />
    <uc1:PButton ID="btnCancelarEmbalagem" runat="server" />
    <uc1:PButton ID="btnPreencherDescricaoNovaEmbalagem" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtProdutoEmbalagemGrade" runat="server" />
    <uc1:PTextBox ID="txtProdutoEmbalagemGradeDescricao" runat="server" />
    <uc1:PTextBox ID="txtProdutoEmbalagemCadastroGradeDescricao" runat="server" />
    <ext:CompositeField ID="cpfEAN" runat="server" />
    <uc1:PTextBox ID="txtProdutoEmbalagemCadastroGradeEAN" runat="server" />
    <uc1:PLinkButton ID="linkGeraNovoEAN" runat="server" />
    <uc1:PPanel ID="pnlGrade" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout2" runat="server" />
    <uc1:PPanel ID="PPanel" runat="server" />
    <uc1:PHidden ID="hiddenGradePrimaryKey" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField4" runat="server" />
    <uc1:PEntitySearchField ID="txtProdutoEmbalagemBase" runat="server" />
    <uc1:PTextBox ID="txtProdutoEmbalagemBaseDescricao" runat="server" />
    <uc1:PPanel ID="PPanel4" runat="server" />
    <uc1:PPanel ID="pnlGradeMontada" runat="server" />
    <pw1:GridGrade ID="gridGradeMontada" runat="server" />
</asp:Content>
