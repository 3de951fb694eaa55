<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroCentroCustoGrupo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroCentroCustoGrupo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

