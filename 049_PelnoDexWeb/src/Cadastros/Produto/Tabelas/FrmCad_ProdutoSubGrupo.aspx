<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoSubGrupo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.Tabelas.FrmCad_ProdutoSubGrupo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

