<%@ Page Language="C#" CodeBehind="FrmCad_Servico.aspx.cs" Inherits="PelnoDex.Web.Cadastros.OrdemServico.FrmCad_Servico" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

