<%@ Control Language="C#" CodeBehind="UcCadCredenciadoUsuario.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Usuario.UcCadCredenciadoUsuario" %>

