namespace IxbeRo.Domain
{
    /// <summary>
    /// Encapsulates all the possible PDA batch status flags
    /// </summary>
    public class PDABatchStatus
    {
        public const string PDABATCHSTATUS_CLOSED_VALUE = "C";
        public const string PDABATCHSTATUS_PROCESSED_VALUE = "P";
        public const string PDABATCHSTATUS_OPEN_VALUE = "O";
        public const string PDABATCHSTATUS_IMPORTED_VALUE = "I";
        public const string PDABATCHSTATUS_MAN477SAVED_VALUE = "S";
        public const string PDABATCHSTATUS_RECONCILE_VALUE = "R";

    }
}
