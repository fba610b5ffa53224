/*
 * Event data carrying a single read-only text set at construction.
 */
using System;

namespace TcIoTCommunicator
{
    public class PromptEventArgs : EventArgs
    {

        public string Text { get; }

        public PromptEventArgs(string text)
        {
            Text = text;
        }
    }
}
