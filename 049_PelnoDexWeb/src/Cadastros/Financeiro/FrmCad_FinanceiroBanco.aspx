<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroBanco.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroBanco" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

