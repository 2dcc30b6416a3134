using System.ComponentModel;

namespace TorleVio.Framework.UI {
    /// <summary>
    /// Event data of IClosableControl.ControlClosing; a handler sets Cancel to keep the control open.
    /// </summary>
    public class ControlClosingEventArgs : CancelEventArgs {
    }
}
