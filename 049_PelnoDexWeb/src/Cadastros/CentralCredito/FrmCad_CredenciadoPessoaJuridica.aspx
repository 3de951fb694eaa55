<%@ Page Language="C#" CodeBehind="FrmCad_CredenciadoPessoaJuridica.aspx.cs" Inherits="PelnoDex.Web.Cadastros.CentralCredito.FrmCad_CredenciadoPessoaJuridica" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

