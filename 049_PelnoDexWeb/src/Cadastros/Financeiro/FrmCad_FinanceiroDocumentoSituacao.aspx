<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroDocumentoSituacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroDocumentoSituacao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

