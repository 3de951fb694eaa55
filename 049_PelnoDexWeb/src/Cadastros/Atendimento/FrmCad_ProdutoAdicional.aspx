<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoAdicional.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Atendimento.FrmCad_ProdutoAdicional" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

