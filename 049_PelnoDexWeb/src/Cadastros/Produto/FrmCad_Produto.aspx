<%@ Page Language="C#" CodeBehind="FrmCad_Produto.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.FrmCad_Produto" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

