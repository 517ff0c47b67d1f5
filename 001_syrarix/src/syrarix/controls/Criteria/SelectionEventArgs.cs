using System;

namespace SyraRix.Controls.Criteria
{
    /// <summary>
    /// Reports one option being checked or unchecked.
    /// </summary>
    public class SelectionEventArgs : EventArgs
    {

        public bool IsChecked { get; set; }
        public string Option { get; set; }
    }
}
