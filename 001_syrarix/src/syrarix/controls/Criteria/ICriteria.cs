namespace SyraRix.Controls.Criteria
{
    /// <summary>
    /// A rule that shows or hides a dependent control from the value of the control it depends on.
    /// </summary>
    public interface ICriteria
    {
    }
}
