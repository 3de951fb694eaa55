<%@ Page Language="C#" CodeBehind="FrmConsulta_ProdutoConsulta.aspx.cs" Inherits="PelnoDex.Web.Consultas.Produto.FrmConsulta_ProdutoConsulta" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

