<%@ Page Language="C#" CodeBehind="FrmCad_PessoaFisicaEstadoCivil.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Pessoa.Tabelas.FrmCad_PessoaFisicaEstadoCivil" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

