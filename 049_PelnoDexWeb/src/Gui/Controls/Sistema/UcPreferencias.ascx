<%@ Control Language="C#" CodeBehind="UcPreferencias.ascx.cs" Inherits="PelnoDex.Web.Gui.Controls.Sistema.UcPreferencias" %>

