<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoEmbalagemFornecedor.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.FrmCad_ProdutoEmbalagemFornecedor" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

