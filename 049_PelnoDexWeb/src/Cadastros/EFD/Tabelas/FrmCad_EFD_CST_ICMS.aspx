<%@ Page Language="C#" CodeBehind="FrmCad_EFD_CST_ICMS.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.Tabelas.FrmCad_EFD_CST_ICMS" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

