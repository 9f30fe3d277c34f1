<%@ Page Language="C#" AutoEventWireup="true" Inherits="BelnoNex.BelnoNexWebServer" %>
<!DOCTYPE html>
<html>
<head>
    <title>MineNo</title>
</head>
<body>
    <form id="aspForm" runat="server">
        <asp:Button ID="saveFileBtn" runat="server" Text="Download" OnClick="DownloadSaveFile" />
    </form>
    <%= BelnoNex.BelnoNexWebServer.AddScripts() %>
</body>
</html>
