<%@ Page Language="C#" CodeBehind="FrmCad_OrdemServicoCampo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.OrdemServico.FrmCad_OrdemServicoCampo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

