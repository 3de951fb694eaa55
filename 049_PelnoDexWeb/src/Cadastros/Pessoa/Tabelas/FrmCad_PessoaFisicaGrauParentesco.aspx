<%@ Page Language="C#" CodeBehind="FrmCad_PessoaFisicaGrauParentesco.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Pessoa.Tabelas.FrmCad_PessoaFisicaGrauParentesco" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

