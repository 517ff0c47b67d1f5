using System;

namespace SyraRix.Controls.Events
{
    /// <summary>
    /// Carries an import payload together with the id of the form it belongs to.
    /// </summary>
    public class ImportEventArgs : EventArgs
    {
        public string ImportData { get; private set; }
        public long FormId { get; private set; }

        public ImportEventArgs(long formId, string data)
        {
            this.FormId = formId;
            this.ImportData = data;
        }
    }
}
