<%@ Page Language="C#" CodeBehind="FrmConsulta_PessoaEmail.aspx.cs" Inherits="PelnoDex.Web.Consultas.Pessoa.FrmConsulta_PessoaEmail" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

