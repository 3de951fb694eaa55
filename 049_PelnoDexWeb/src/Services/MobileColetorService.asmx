<%@ WebService Language="C#" CodeBehind="MobileColetorService.asmx.cs" Class="PelnoDex.Web.Services.MobileColetorService" %>
