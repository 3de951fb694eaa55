<%@ Page Language="C#" CodeBehind="FrmCad_EnergiaTipoLigacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.NotaFiscal.Energia.Tabelas.FrmCad_EnergiaTipoLigacao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

