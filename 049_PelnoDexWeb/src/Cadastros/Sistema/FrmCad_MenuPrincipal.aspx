<%@ Page Language="C#" CodeBehind="FrmCad_MenuPrincipal.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Sistema.FrmCad_MenuPrincipal" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

