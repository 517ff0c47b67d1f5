using System;
using System.Collections.Generic;
using IxbeRo.Domain;

namespace IxbeRo.Sync
{
    /// <summary>
    /// Payload sent to the server when first loading data. AgentNumber and ID are the same stored
    /// value.
    /// </summary>
    public class BootstrapRequestInfo
    {
        public AgentNumberType AgentNumberStronglyTyped
        {
            get { return AgentNumberType.FromStringNull(AgentNumber); }
            set { AgentNumber = AgentNumberType.ToStringNull(value); }
        }
        public string AgentNumber
        {
            get { return ID; }
            set { ID = value; }
        }
        public String ID { get; set; }
        public String SecretaryPIN { get; set; }
        public String TableName { get; set; }
        public String TableSetJson { get; set; }
        /// <summary>
        /// Only carried in the payload. Nothing in this class reads it.
        /// </summary>
        public bool IsSqlCe { get; set; }

        /// <summary>
        /// Stored as JSON text, so every read parses the text again and returns a new object.
        /// Changing the returned dictionary does not change TableSetJson; assign the property to
        /// save changes. Null stays null in both directions.
        /// </summary>
        public Dictionary<String, Dictionary<string, object>[]> TableSet
        {
            get { return TableSetJson == null ? null : TableSetJson.FromJson<Dictionary<String, Dictionary<string, object>[]>>(); }
            set { TableSetJson = value == null ? null : value.ToJson(); }
        }
    }
}
