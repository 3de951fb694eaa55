<%@ WebHandler Language="C#" Class="PelnoDex.PDV.Web.Services.ConfirmaCargaOperador" %>
