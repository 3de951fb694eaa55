<%@ Page Language="C#" CodeBehind="FrmCad_ImpressoraComanda.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Atendimento.FrmCad_ImpressoraComanda" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

