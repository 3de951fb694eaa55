<%@ Page Language="C#" CodeBehind="FrmCad_FarmaciaPrincipioAtivo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Farmacia.FrmCad_FarmaciaPrincipioAtivo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

