<%@ Page Language="C#" CodeBehind="FrmCad_Transportadora.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Transportadora.FrmCad_Transportadora" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

