<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroTesouraria.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroTesouraria" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

