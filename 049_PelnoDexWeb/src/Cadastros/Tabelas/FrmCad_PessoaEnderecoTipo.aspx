<%@ Page Language="C#" CodeBehind="FrmCad_PessoaEnderecoTipo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Tabelas.FrmCad_PessoaEnderecoTipo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

