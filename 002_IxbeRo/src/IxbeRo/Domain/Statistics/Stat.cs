namespace IxbeRo.Domain.Statistics
{
    /// <summary>
    /// Holds a count and a total per collection type.
    /// </summary>
    public class Stat
    {
        int _count;
        Money _total;

        public Money Total { get { return _total;} set { _total = value;}}

        public int Count { get { return this._count;} set { _count = value;}}

        public Stat(int count, Money total)
        {
            _count = count;
            _total = total;
        }
    }
}
