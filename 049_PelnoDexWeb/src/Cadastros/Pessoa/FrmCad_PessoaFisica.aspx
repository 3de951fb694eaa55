<%@ Page Language="C#" CodeBehind="FrmCad_PessoaFisica.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Pessoa.FrmCad_PessoaFisica" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

