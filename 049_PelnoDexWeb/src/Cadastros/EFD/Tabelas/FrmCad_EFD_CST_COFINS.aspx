<%@ Page Language="C#" CodeBehind="FrmCad_EFD_CST_COFINS.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.Tabelas.FrmCad_EFD_CST_COFINS" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

