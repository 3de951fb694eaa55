<%@ Page Language="C#" CodeBehind="FrmCad_MedicoPessoaFisica.aspx.cs" Inherits="PelnoDex.Web.Cadastros.CentralCredito.FrmCad_MedicoPessoaFisica" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

