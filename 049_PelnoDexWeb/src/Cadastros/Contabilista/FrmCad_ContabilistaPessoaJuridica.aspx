<%@ Page Language="C#" CodeBehind="FrmCad_ContabilistaPessoaJuridica.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Contabilista.FrmCad_ContabilistaPessoaJuridica" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

