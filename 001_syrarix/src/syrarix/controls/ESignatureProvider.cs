using System;

namespace SyraRix.Controls
{
    public interface ESignatureProvider
    {
        /// <summary>
        /// Returns a signature for an agent and sequence number.
        /// </summary>
        String Sign(String agentNumber, String sequenceNumber);
    }
}
