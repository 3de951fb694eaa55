<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoEmbalagemTabelaDois.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.FrmCad_ProdutoEmbalagemTabelaDois" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

