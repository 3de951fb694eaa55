<%@ Control Language="C#" CodeBehind="UcCadUsuarioAcessoMenu.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Seguranca.UcCadUsuarioAcessoMenu" %>

