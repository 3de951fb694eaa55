<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoLinha.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.Tabelas.FrmCad_ProdutoLinha" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

