<%@ Page Language="C#" CodeBehind="FrmCad_TransporteTipoFrete.aspx.cs" Inherits="PelnoDex.Web.Cadastros.NotaFiscal.Transporte.Tabelas.FrmCad_TransporteTipoFrete" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

