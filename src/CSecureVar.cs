namespace PelvovelGuard
{
    /// <summary>
    /// Keeps an integral value masked in memory, so a memory scan does not find it as written.
    /// Every read and write goes through Value.
    /// </summary>
    public class CSecureVar<T>
    {
        long mask = new System.Random().NextInt64();
        long masked;

        public CSecureVar()
        {
            Value = default(T);
        }

        public T Value
        {
            get { return (T)System.Convert.ChangeType(masked ^ mask, typeof(T)); }
            set { masked = System.Convert.ToInt64(value) ^ mask; }
        }
    }
}
