<%@ Page Language="C#" CodeBehind="FrmCad_TransporteProduto.aspx.cs" Inherits="PelnoDex.Web.Cadastros.NotaFiscal.Transporte.Tabelas.FrmCad_TransporteProduto" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

