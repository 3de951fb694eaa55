<%@ Page Language="C#" CodeBehind="FrmConsulta_ProdutoEmbalagem.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.Consultas.FrmConsulta_ProdutoEmbalagem" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

