<%@ Page Language="C#" CodeBehind="FrmCad_ContabilistaPessoaFisica.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Contabilista.FrmCad_ContabilistaPessoaFisica" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

