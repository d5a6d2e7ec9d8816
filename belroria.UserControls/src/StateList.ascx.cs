/*
 * Abstract ASP.NET user control base that gives derived controls one protected drop-down list,
 * US_CAN.
 */
using System.Web.UI;
using System.Web.UI.WebControls;


using belroria;

namespace belroria.UserControls
{
    public abstract class StateList : System.Web.UI.UserControl
    {

        protected System.Web.UI.WebControls.DropDownList US_CAN;

        protected StateList()
        {
            // The base constructor runs first, so derived constructors can already use US_CAN.
            US_CAN = new System.Web.UI.WebControls.DropDownList();
        }

    }
}
