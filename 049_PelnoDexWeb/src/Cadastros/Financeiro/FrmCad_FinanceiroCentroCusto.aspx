<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroCentroCusto.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroCentroCusto" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

