<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroChequeTipoSituacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroChequeTipoSituacao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

