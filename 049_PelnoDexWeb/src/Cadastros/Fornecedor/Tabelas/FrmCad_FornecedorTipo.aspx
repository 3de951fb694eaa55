<%@ Page Language="C#" CodeBehind="FrmCad_FornecedorTipo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Fornecedor.Tabelas.FrmCad_FornecedorTipo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

