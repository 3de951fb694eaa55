<%@ Page Language="C#" CodeBehind="FrmCad_EFD_CST_ISSQN.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.Tabelas.FrmCad_EFD_CST_ISSQN" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

