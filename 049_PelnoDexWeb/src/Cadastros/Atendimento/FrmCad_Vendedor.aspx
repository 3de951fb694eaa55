<%@ Page Language="C#" CodeBehind="FrmCad_Vendedor.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Atendimento.FrmCad_Vendedor" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

