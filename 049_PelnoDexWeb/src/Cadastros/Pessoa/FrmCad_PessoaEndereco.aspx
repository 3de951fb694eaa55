<%@ Page Language="C#" CodeBehind="FrmCAD_PessoaEndereco.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Pessoa.FrmCad_PessoaEndereco" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

