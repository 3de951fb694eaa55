<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroCentroCustoSubGrupo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroCentroCustoSubGrupo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

