<%@ Application Codebehind="src/Web/Global.asax.cs" Inherits="Web.MvcApplication" Language="C#" %>
