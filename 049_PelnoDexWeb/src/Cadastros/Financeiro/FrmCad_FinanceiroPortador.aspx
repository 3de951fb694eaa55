<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroPortador.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroPortador" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

