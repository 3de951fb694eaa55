<%@ Page Language="C#" CodeBehind="FrmCAD_PessoaFone.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Pessoa.FrmCad_PessoaFone" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

