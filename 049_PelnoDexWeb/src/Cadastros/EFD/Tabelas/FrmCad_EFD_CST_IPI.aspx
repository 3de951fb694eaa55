<%@ Page Language="C#" CodeBehind="FrmCad_EFD_CST_IPI.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.Tabelas.FrmCad_EFD_CST_IPI" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

