<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoObservacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.Tabelas.FrmCad_ProdutoObservacao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

