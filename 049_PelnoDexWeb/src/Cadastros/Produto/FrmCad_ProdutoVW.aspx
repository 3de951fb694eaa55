<%@ Page Language="C#" CodeBehind="FrmCad_FormacaoPrecoHistorico.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.FrmCad_ProdutoVW" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

