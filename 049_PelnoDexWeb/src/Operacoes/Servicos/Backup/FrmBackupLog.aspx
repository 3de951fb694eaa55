<%@ Page Language="C#" CodeBehind="FrmBackupLog.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Servicos.Backup.FrmBackupLog" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

