<%@ Application Codebehind="Global.asax.cs" Inherits="Torritix.Services.PHome.Web.MvcApplication" Language="C#" %>
