<%@ Application Inherits="WebApiPorcOcupacion.WebApiApplication" Language="C#" %>
