<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoUnidade.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.Tabelas.FrmCad_ProdutoUnidade" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

