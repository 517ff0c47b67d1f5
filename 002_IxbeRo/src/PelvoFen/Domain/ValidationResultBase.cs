namespace PelvoFen.Domain
{
    class ValidationResultBase
    {
        private class FieldValidationData
        {
            public readonly string FieldName;
            public string ValidationError;
            /// <summary>
            /// A field counts as valid when it has no error text; null, empty and whitespace-only
            /// errors all mean valid.
            /// </summary>
            public bool IsValid { get { return string.IsNullOrWhiteSpace(this.ValidationError); } }


            public FieldValidationData(string fieldName)
            {
                FieldName = fieldName;
            }


            public override string ToString()
            {
                return this.FieldName + ": " + this.ValidationError;
            }
        }
    }
}
