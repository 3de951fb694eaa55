<%@ Page Language="C#" CodeBehind="FrmCad_AguaCodigoConsumo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.NotaFiscal.Agua.Tabelas.FrmCad_AguaCodigoConsumo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

