<%@ Page Language="C#" CodeBehind="FrmCad_EFD_VersaoLayoutContribuicoes.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.Tabelas.FrmCad_EFD_VersaoLayoutContribuicoes" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

