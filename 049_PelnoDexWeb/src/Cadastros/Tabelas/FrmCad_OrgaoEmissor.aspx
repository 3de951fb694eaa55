<%@ Page Language="C#" CodeBehind="FrmCad_OrgaoEmissor.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Tabelas.FrmCad_OrgaoEmissor" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

