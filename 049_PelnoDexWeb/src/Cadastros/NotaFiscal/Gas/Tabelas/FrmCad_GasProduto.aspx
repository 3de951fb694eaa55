<%@ Page Language="C#" CodeBehind="FrmCad_GasProduto.cs" Inherits="PelnoDex.Web.Cadastros.NotaFiscal.Gas.Tabelas.FrmCad_GasProduto" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

