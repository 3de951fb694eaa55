<%@ Page Language="C#" CodeBehind="FrmCad_TabelaPreco.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.FrmCad_TabelaPreco" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

