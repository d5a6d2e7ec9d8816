using System.Windows.Forms;

namespace ALRADEX
{
    /// <summary>
    /// The renderer Main sets for all tool strips of the program.
    /// </summary>
    public class CustomToolStripRenderer : ToolStripProfessionalRenderer
    {
    }
}
