<%@ Page Language="C#" CodeBehind="FrmCad_EFD_NCMOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.Tabelas.FrmCad_EFD_NCMOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlMain" runat="server" />
    <ext:TabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PTextBox ID="txtAliqNac" runat="server" />
    <uc1:PTextBox ID="txtAliqImp" runat="server" />
    <uc1:PPanel ID="pnlSPEDTabelas" runat="server" />
    <ext:CompositeField ID="cpfTabela4310" runat="server" />
    <uc1:PEntitySearchField ID="txtTabela4310" runat="server" />
    <uc1:PTextBox ID="txtTabela4310Descricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtTabela4311" runat="server" />
    <uc1:PTextBox ID="txtTabela4311Descricao" runat="server" />
    <ext:CompositeField ID="cpfTabela4312" runat="server" />
    <uc1:PEntitySearchField ID="txtTabela4312" runat="server" />
    <uc1:PTextBox ID="txtTabela4312Descricao" runat="server" />
    <ext:CompositeField ID="cpfTabela4313" runat="server" />
    <uc1:PEntitySearchField ID="txtTabela4313" runat="server" />
    <uc1:PTextBox ID="txtTabela4313Descricao" runat="server" />
    <ext:CompositeField ID="cpfTabela4314" runat="server" />
    <uc1:PEntitySearchField ID="txtTabela4314" runat="server" />
    <uc1:PTextBox ID="txtTabela4314Descricao" runat="server" />
    <ext:CompositeField ID="cpfTabela4315" runat="server" />
    <uc1:PEntitySearchField ID="txtTabela4315" runat="server" />
    <uc1:PTextBox ID="txtTabela4315Descricao" runat="server" />
    <ext:CompositeField ID="cpfTabela4316" runat="server" />
    <uc1:PEntitySearchField ID="txtTabela4316" runat="server" />
    <uc1:PTextBox ID="txtTabela4316Descricao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtCest" runat="server" />
    <uc1:PTextBox ID="txtCestDescricao" runat="server" />
    <uc1:PTextBox ID="txtExTipi" runat="server" />
</asp:Content>
