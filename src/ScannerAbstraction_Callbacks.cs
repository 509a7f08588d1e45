using System.Windows.Forms;

namespace Scanalyzer {
    /// <summary>
    /// Callback that receives a message to be sent again.
    /// </summary>
    public delegate void ResendMessage(string message);

    public delegate void StateChanged();

    public delegate void UpdateEvent();
}
