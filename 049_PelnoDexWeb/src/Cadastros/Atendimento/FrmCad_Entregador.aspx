<%@ Page Language="C#" CodeBehind="FrmCad_Entregador.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Atendimento.FrmCad_Entregador" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

