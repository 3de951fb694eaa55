<%@ WebHandler Language="C#" CodeBehind="StatusServidor.ashx.cs" Class="PelnoDex.PDV.Web.Services.StatusServidor" %>
