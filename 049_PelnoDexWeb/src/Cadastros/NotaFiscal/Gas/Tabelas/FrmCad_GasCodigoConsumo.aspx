<%@ Page Language="C#" CodeBehind="FrmCad_GasCodigoConsumo.cs" Inherits="PelnoDex.Web.Cadastros.NotaFiscal.Gas.Tabelas.FrmCad_GasCodigoConsumo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

