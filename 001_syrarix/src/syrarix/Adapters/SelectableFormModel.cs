namespace SyraRix.Adapters
{
    /// <summary>
    /// Holds a form's name, number and whether it is required or selected.
    /// </summary>
    public class SelectableFormModel
    {
        public bool Required { get; set; }
        public bool Selected { get; set; }
        public string Name { get; set; }
        public int Number { get; set; }
    }
}
