/*
 * A serializable exception type that only passes an optional message and inner exception to
 * Exception through the usual set of constructors.
 */
using System;

namespace PelvoFen.Domain.Calculator
{
    [Serializable]
    public class InvalidParameterOnQuickQuotePolicyException : Exception
    {
        public InvalidParameterOnQuickQuotePolicyException() { }

        public InvalidParameterOnQuickQuotePolicyException(string message) : base(message) { }

        /// <summary>
        /// Keeps the causing exception as InnerException, so a catcher can still reach the original
        /// failure.
        /// </summary>
        public InvalidParameterOnQuickQuotePolicyException(string message, Exception inner) : base(message, inner) { }

        protected InvalidParameterOnQuickQuotePolicyException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) { }
    }
}
