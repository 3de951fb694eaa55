<%@ Page Language="C#" CodeBehind="FrmCad_AguaProduto.aspx.cs" Inherits="PelnoDex.Web.Cadastros.NotaFiscal.Agua.Tabelas.FrmCad_AguaProduto" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

