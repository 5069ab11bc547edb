/*
 * Passes each received message string to subscribers through one event.
 */
using System;

namespace transcmd
{
    public class CmdEventArgs : EventArgs
    {
        public string msg { get; set; }
    }
    public class CmdEventCenter
    {
        public event EventHandler<CmdEventArgs> CmdEvent = delegate { };
        public void OnCmdEvent(CmdEventArgs e)
        {
            CmdEvent?.Invoke(this, e);
        }
    }
}
