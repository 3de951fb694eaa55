<%@ Page Language="C#" CodeBehind="FrmConsulta_SolicitacaoMudanca.aspx.cs" Inherits="PelnoDex.Web.Consultas.Dev.FrmConsulta_SolicitacaoMudanca" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

