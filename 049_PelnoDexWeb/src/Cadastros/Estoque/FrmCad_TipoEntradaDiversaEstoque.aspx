<%@ Page Language="C#" CodeBehind="FrmCad_TipoEntradaDiversaEstoque.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Estoque.FrmCad_TipoEntradaDiversaEstoque" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

