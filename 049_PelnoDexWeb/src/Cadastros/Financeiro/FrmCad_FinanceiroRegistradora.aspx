<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroRegistradora.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroRegistradora" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

