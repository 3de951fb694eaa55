<%@ Control Language="C#" CodeBehind="UcCadContabilistaPessoaJuridicaPessoaFisica.ascx.cs" Inherits="PelnoDex.Web.Gui.UserControls.Cadastros.Contabilista.UcCadContabilistaPessoaJuridicaPessoaFisica" %>

