<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroTaxaCartao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroTaxaCartao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

