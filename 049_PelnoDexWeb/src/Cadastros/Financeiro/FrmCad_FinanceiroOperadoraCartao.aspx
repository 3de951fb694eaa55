<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroOperadoraCartao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroOperadoraCartao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

