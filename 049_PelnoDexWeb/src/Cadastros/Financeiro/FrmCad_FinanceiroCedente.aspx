<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroCedente.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroCedente" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

