<%@ Page Language="C#" CodeBehind="FrmCad_FornecedorPessoaFisica.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Fornecedor.FrmCad_FornecedorPessoaFisica" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

