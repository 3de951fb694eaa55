<%@ Page Language="C#" CodeBehind="FrmUploadDetalhar.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Servicos.Backup.FrmUploadDetalhar" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

