<%@ Page Language="C#" CodeBehind="FrmConsulta_Produto.aspx.cs" Inherits="PelnoDex.Web.Consultas.Produto.FrmConsulta_ProdutoConsulta" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

