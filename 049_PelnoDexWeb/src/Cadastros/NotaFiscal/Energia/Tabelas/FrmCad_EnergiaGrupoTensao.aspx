<%@ Page Language="C#" CodeBehind="FrmCad_EnergiaGrupoTensao.cs" Inherits="PelnoDex.Web.Cadastros.NotaFiscal.Energia.Tabelas.FrmCad_EnergiaGrupoTensao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

