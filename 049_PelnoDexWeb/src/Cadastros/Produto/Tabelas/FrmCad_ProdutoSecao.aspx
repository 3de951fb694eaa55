<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoSecao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.Tabelas.FrmCad_ProdutoSecao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

