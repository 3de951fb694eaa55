<%@ Page Language="C#" CodeBehind="FrmCad_PessoaJuridica.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Pessoa.FrmCad_PessoaJuridica" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

