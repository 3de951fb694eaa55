<%@ Page Language="C#" CodeBehind="FrmCad_Pessoa.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Pessoa.FrmCad_Pessoa" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

