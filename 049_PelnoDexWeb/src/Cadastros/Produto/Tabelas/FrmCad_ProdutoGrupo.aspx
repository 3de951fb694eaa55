<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoGrupo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.Tabelas.FrmCad_ProdutoGrupo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

