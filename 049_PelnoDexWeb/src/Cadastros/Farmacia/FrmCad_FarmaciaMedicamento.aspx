<%@ Page Language="C#" CodeBehind="FrmCad_FarmaciaMedicamento.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Farmacia.FrmCad_FarmaciaMedicamento" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

