namespace formbuilder.controls
{
    /// <summary>
    /// An immutable label/value pair for a dropdown choice.
    /// </summary>
    public class DropdownItem
    {
        public string Label { get; private set; }
        public string Value { get; private set; }

        public DropdownItem(string label, string value)
        {
            Label = label;
            Value = value;
        }
    }
} 
