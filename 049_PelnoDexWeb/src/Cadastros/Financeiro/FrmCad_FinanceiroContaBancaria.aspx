<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroContaBancaria.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroContaBancaria" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

