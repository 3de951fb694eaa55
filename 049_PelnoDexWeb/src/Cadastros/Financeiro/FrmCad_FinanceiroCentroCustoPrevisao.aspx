<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroCentroCustoPrevisao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroCentroCustoPrevisao" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

