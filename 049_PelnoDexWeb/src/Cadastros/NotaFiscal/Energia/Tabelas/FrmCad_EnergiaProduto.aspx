<%@ Page Language="C#" CodeBehind="FrmCad_EnergiaProduto.aspx.cs" Inherits="PelnoDex.Web.Cadastros.NotaFiscal.Energia.Tabelas.FrmCad_EnergiaProduto" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

