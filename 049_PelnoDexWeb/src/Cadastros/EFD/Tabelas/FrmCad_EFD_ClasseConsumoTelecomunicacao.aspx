<%@ Page Language="C#" CodeBehind="FrmCad_EFD_ClasseConsumoTelecomunicacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.Tabelas.FrmCad_EFD_ClasseConsumoTelecomunicacao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

