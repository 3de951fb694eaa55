<%@ Page Language="C#" CodeBehind="FrmCad_EnergiaCodigoConsumo.cs" Inherits="PelnoDex.Web.Cadastros.NotaFiscal.Energia.Tabelas.FrmCad_EnergiaCodigoConsumo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

