<%@ Page Language="C#" CodeBehind="FrmCad_PessoaFisicaTrabalhoFuncao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Pessoa.FrmCad_PessoaFisicaTrabalhoFuncao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

