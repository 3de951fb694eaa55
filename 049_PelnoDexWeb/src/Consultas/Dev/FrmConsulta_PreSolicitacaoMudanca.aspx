<%@ Page Language="C#" CodeBehind="FrmConsulta_PreSolicitacaoMudanca.aspx.cs" Inherits="PelnoDex.Web.Consultas.Dev.FrmConsulta_PreSolicitacaoMudanca" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

