<%@ Page Language="C#" CodeBehind="FrmCad_FornecedorSegmento.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Fornecedor.Tabelas.FrmCad_FornecedorSegmento" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

