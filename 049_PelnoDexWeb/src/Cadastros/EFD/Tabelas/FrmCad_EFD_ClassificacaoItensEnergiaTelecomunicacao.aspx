<%@ Page Language="C#" CodeBehind="FrmCad_EFD_ClassificacaoItensEnergiaTelecomunicacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.Tabelas.FrmCad_EFD_ClassificacaoItensEnergiaTelecomunicacao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

