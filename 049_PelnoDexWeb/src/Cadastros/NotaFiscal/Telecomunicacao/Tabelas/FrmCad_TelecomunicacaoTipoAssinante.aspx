<%@ Page Language="C#" CodeBehind="FrmCad_TelecomunicacaoTipoAssinante.aspx.cs" Inherits="PelnoDex.Web.Cadastros.NotaFiscal.Telecomunicacao.Tabelas.FrmCad_TelecomunicacaoTipoAssinante" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

