<%@ WebHandler Language="C#" Class="Melretro.SQLdm.Mobile.Images" %>
