<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroFormaPagamento.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroFormaPagamento" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

