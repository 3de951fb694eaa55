<%@ Control Language="C#" CodeBehind="UcCadGridUnpersistentPaginated.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistentPaginated" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcGridUnpersistentPaginated.ascx" TagPrefix="uc" TagName="UcGridUnpersistentPaginated" %>

<uc1:PHidden ID="hiddenOperacao" runat="server" />
<uc:UcGridUnpersistentPaginated ID="EntityGridUnpersistent" runat="server" />
<uc1:PButton ID="btnIncluir" runat="server" />
<uc1:PButton ID="btnEditar" runat="server" />
<uc1:PButton ID="btnDetalhar" runat="server" />
<uc1:PButton ID="btnExcluir" runat="server" />
<uc1:PWindow ID="winCadastro" runat="server" />
<uc1:PPanel ID="PPanel1" runat="server" />
<ext:Toolbar ID="WindowToolbar" runat="server" />
<uc1:PButton ID="BtnConfirmar" runat="server" />
<uc1:PButton ID="btnCancelar" runat="server" />
<asp:PlaceHolder ID="WindowContentHolder" runat="server" />
<uc1:PPanel ID="pnlErrorNotification" runat="server" />
<uc1:PHidden ID="dependentPrimaryKey" runat="server" />
