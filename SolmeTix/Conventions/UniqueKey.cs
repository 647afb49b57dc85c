/*
 * Each instance takes the next integer from a shared counter starting at 1024 and uses it for both
 * equality and hashing.
 */
namespace SolmeTix.Conventions
{
    internal class UniqueKey
    {
        private static volatile int _idGenerator = 1024;
        private readonly int _id = _idGenerator++;

        public override bool Equals(object obj)
        {
            return obj is UniqueKey && ((UniqueKey) obj)._id == _id;
        }

        public override int GetHashCode()
        {
            return _id;
        }
    }
}
