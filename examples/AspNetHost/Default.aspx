<%@ Page Language="C#" %>
<%@ Register TagPrefix="belroria" TagName="StateList" Src="~/StateList.ascx" %>
<html>
<body>
    <form id="form1" runat="server">
        <belroria:StateList ID="States" runat="server" />
    </form>
</body>
</html>
