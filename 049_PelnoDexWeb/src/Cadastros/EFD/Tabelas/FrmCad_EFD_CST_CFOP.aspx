<%@ Page Language="C#" CodeBehind="FrmCad_EFD_CST_CFOP.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.Tabelas.FrmCad_EFD_CST_CFOP" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

