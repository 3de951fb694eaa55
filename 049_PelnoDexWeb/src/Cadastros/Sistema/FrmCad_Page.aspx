<%@ Page Language="C#" CodeBehind="FrmCad_Page.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Sistema.FrmCad_Page" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

