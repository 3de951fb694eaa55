<%@ Page Language="C#" CodeBehind="FrmCad_PessoaFisicaTrabalhoProfissao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Pessoa.FrmCad_PessoaFisicaTrabalhoProfissao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

