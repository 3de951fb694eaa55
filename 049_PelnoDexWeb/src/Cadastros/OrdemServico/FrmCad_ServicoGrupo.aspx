<%@ Page Language="C#" CodeBehind="FrmCad_ServicoGrupo.aspx.cs" Inherits="PelnoDex.Web.Cadastros.OrdemServico.FrmCad_ServicoGrupo" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

