<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroBandeiraCartao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroBandeiraCartao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

