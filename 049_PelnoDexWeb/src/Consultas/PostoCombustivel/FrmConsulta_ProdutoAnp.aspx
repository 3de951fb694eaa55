<%@ Page Language="C#" CodeBehind="FrmConsulta_ProdutoAnp.aspx.cs" Inherits="PelnoDex.Web.Consultas.PostoCombustivel.FrmConsulta_ProdutoAnp" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

