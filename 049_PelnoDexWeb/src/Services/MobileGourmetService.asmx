<%@ WebService Language="C#" CodeBehind="MobileGourmetService.cs" Class="PelnoDex.Web.Services.MobileGourmetService" %>
