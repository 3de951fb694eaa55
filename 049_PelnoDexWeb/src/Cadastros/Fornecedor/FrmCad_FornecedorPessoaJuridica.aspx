<%@ Page Language="C#" CodeBehind="FrmCad_FornecedorPessoaJuridica.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Fornecedor.FrmCad_FornecedorPessoaJuridica" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

