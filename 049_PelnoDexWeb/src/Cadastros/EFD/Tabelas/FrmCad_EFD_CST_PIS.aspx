<%@ Page Language="C#" CodeBehind="FrmCad_EFD_CST_PIS.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.Tabelas.FrmCad_EFD_CST_PIS" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

