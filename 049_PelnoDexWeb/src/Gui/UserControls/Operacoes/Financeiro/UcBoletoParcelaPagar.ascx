<%@ Control Language="C#" CodeBehind="UcBoletoParcelaPagar.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro.UcBoletoParcelaPagar" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcGridUnpersistent.ascx" TagPrefix="uc" TagName="UcGridUnpersistent" %>

<uc:UcGridUnpersistent ID="entityDependenciesGrid" runat="server" />
