<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoFamilia.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.Tabelas.FrmCad_ProdutoFamilia" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

