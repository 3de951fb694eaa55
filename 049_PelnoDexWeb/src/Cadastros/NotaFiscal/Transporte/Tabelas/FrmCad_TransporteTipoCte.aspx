<%@ Page Language="C#" CodeBehind="FrmCad_TransporteTipoCte.aspx.cs" Inherits="PelnoDex.Web.Cadastros.NotaFiscal.Transporte.Tabelas.FrmCad_TransporteTipoCte" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

