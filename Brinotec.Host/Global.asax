<%@ Application Codebehind="Global.asax.cs" Inherits="Brinotec.Host.WebApiApplication" Language="C#" %>
