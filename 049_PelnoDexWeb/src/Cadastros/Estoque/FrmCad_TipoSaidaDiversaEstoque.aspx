<%@ Page Language="C#" CodeBehind="FrmCad_TipoSaidaDiversaEstoque.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Estoque.FrmCad_TipoSaidaDiversaEstoque" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

