<%@ Page Language="C#" CodeBehind="FrmCad_TransporteTipoRedespacho.aspx.cs" Inherits="PelnoDex.Web.Cadastros.NotaFiscal.Transporte.Tabelas.FrmCad_TransporteTipoRedespacho" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

