<%@ Control Language="C#" CodeBehind="UcCartaoParcelaPagar.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro.UcCartaoParcelaPagar" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcGridUnpersistent.ascx" TagPrefix="uc" TagName="UcGridUnpersistent" %>

<uc:UcGridUnpersistent ID="entityDependenciesGrid" runat="server" />
