<%@ Page Language="C#" CodeBehind="FrmCad_ChatGrupoUsuario.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Chat.FrmCad_ChatGrupoUsuario" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

