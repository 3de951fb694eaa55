<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoMarca.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.Tabelas.FrmCad_ProdutoMarca" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

