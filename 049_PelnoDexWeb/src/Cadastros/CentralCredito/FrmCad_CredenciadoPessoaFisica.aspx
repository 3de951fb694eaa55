<%@ Page Language="C#" CodeBehind="FrmCad_CredenciadoPessoaFisica.aspx.cs" Inherits="PelnoDex.Web.Cadastros.CentralCredito.FrmCad_CredenciadoPessoaFisica" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

