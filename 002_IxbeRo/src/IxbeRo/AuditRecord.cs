namespace IxbeRo
{
    /// <summary>
    /// Holds the audit types. Cancel has the value 1.
    /// </summary>
    public class AuditRecord
    {
        public enum AuditTypes
        {
            Cancel = 1
        }

        public AuditRecord()
        {

        }

        /// <summary>
        /// Only Cancel has a name here. Any other value returns null.
        /// </summary>
        private string GetType(AuditTypes type)
        {
            string typeStr = null;

            if (type == AuditTypes.Cancel)
            {
                typeStr = "Cancel";
            }

            return typeStr;
        }
    }
}
