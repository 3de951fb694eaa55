<%@ Page Language="C#" CodeBehind="FrmCad_ChatGrupo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Chat.FrmCad_ChatGrupo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

