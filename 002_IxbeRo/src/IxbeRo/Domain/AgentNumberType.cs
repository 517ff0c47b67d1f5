using System;

namespace IxbeRo.Domain
{
    /// <summary>
    /// Value object for an agent number: exactly four characters that parse as an integer of at
    /// least 1.
    /// </summary>
    public class AgentNumberType
    {
        public const int AGENT_NUMBER_MAX_LENGTH = 4;
        public readonly string Value;

        /// <summary>
        /// Constructor for AgentNumberType. Does not accept null.
        /// </summary>
        public AgentNumberType(string value)
        {
            if (value== null)
                throw new Exception("Null Argument: value");
            // Null is already rejected above, so this checks only the length and the numeric
            // value.
            if (!IsValidAgentNumberOrNull(value))
                throw new Exception("Invalid agent number: "+value);
            this.Value = value;
        }

        /// <summary>
        /// Equality is by Value only, which matches GetHashCode, so instances with the same Value
        /// collapse in sets and dictionaries.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var other = obj as AgentNumberType;
            return other != null && other.Value == this.Value;
        }

        public override int GetHashCode() { return Value.GetHashCode();}

        public override string ToString()
        {
            return Value;
        }

        public static AgentNumberType FromStringNull(string agentNumber)
        {
            if (agentNumber== null)
                return null;
            return new AgentNumberType(agentNumber);
        }

        public static string ToStringNull(AgentNumberType num)
        {
            if (num== null)
                return null;
            return num.Value;
        }

        /// <summary>
        /// Null counts as valid. "0000" fails the &gt;= 1 check. A value that does not parse is
        /// caught and returns false.
        /// </summary>
        public static bool IsValidAgentNumberOrNull(string agentNumber)
        {
            if (agentNumber == null) return true;
            try
            {
                return agentNumber.Length == AGENT_NUMBER_MAX_LENGTH && int.Parse(agentNumber) >= 1;
            }
            catch { return false;}
        }
    }
}
