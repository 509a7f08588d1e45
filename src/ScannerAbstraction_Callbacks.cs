/*
 * Parameterless callback signatures for state-change and update notifications.
 */
using System.Windows.Forms;

namespace Scanalyzer {
    public delegate void StateChanged();

    public delegate void UpdateEvent();
}
