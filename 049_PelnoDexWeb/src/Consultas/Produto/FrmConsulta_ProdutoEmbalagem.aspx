<%@ Page Language="C#" CodeBehind="FrmConsulta_ProdutoEmbalagem.aspx.cs" Inherits="PelnoDex.Web.Consultas.Produto.FrmConsulta_ProdutoEmbalagem" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

