using Android.Text;

namespace SyraRix.Utils.IntentFilters
{
    /// <summary>
    /// The input filters by what they let through; the container hands out one of each.
    /// </summary>
    public interface INumbersOnly : IInputFilter
    {
    }

    public interface IDecimalsOnly : IInputFilter
    {
    }

    public interface IPersonNameInputFilter : IInputFilter
    {
    }

    public interface ICharactersAndNumbersOnlyInputFilter : IInputFilter
    {
    }
}
