<%@ Page Language="C#" CodeBehind="FrmCad_FormacaoPrecoSimples.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.FrmCad_FormacaoPrecoSimples" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

