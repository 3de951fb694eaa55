<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroMeioPagamento.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroMeioPagamento" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

