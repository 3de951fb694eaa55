<%@ Page Language="C#" CodeBehind="FrmCad_EFD_NCM.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.Tabelas.FrmCad_EFD_NCM" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

