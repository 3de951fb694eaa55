<%@ Control Language="C#" CodeBehind="UcCadGridUnpersistent.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistent" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcGridUnpersistent.ascx" TagPrefix="uc" TagName="UcGridUnpersistent" %>

<uc1:PHidden ID="hiddenOperacao" runat="server" />
<uc:UcGridUnpersistent ID="EntityGridUnpersistent" runat="server" />
<uc1:PButton ID="btnIncluir" runat="server" Text="Incluir" OnDirectClick="itemToolbar_DirectClick" />
<uc1:PButton ID="btnEditar" runat="server" Text="Editar" OnDirectClick="itemToolbar_DirectClick" />
<uc1:PButton ID="btnDetalhar" runat="server" Text="Detalhar" OnDirectClick="itemToolbar_DirectClick" />
<uc1:PButton ID="btnExcluir" runat="server" Text="Excluir" OnDirectClick="btnExcluir_DirectClick" />
<uc1:PPanel ID="pnlMenuPlaceHolder" runat="server" />
<asp:PlaceHolder ID="MenuPlaceHolder" runat="server" />
<uc1:PWindow ID="winCadastro" runat="server">
    <ContentControls>
        <asp:PlaceHolder ID="WindowContentHolder" runat="server" />
    </ContentControls>
</uc1:PWindow>
<uc1:PPanel ID="PPanel1" runat="server" />
<ext:Toolbar ID="WindowToolbar" runat="server" />
<uc1:PButton ID="BtnConfirmar" runat="server" Text="Confirmar" OnDirectClick="btnConfirmar_DirectClick" />
<uc1:PButton ID="btnCancelar" runat="server" />
<uc1:PPanel ID="pnlErrorNotification" runat="server" />
<uc1:PHidden ID="dependentPrimaryKey" runat="server" />
