/*
 * Defines controls that close on request and raise closing and closed events; the derived
 * interface sets whether cancel or continue closes them.
 */
using System;

namespace TorleVio.Framework.UI {
    public interface IClosableControl {
        void CloseControl(bool forceClose);

        event EventHandler ControlClosed;

        event EventHandler<ControlClosingEventArgs> ControlClosing;

        Boolean ParentCanClose { get; }
    }

    public interface IClosableCancelControl : IClosableControl {
        void SetCancelCloses(bool cancelCloses);
        void SetContinueCloses(bool continueCloses);
    }
}
