<%@ Page Language="C#" CodeBehind="FrmCad_TelecomunicacaoProduto.aspx.cs" Inherits="PelnoDex.Web.Cadastros.NotaFiscal.Telecomunicacao.Tabelas.FrmCad_TelecomunicacaoProduto" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

