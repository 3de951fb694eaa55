<%@ Page Language="C#" CodeBehind="FrmCad_AgendaContato.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Pessoa.FrmCad_AgendaContato" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

