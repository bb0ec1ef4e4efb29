// Stand-in for the host's instance lending: an instance borrowed from a manager, given back to it
// when disposed.
using System;

namespace Melmedex.Artemis.Module.Contracts.Instances
{
    public class BorrowedInstance<T> : IDisposable
    {
        private readonly Action<T> _giveBack;
        private bool _givenBack;

        public BorrowedInstance(T instance, Action<T> giveBack)
        {
            Instance = instance;
            _giveBack = giveBack;
        }

        public T Instance { get; }

        public void Dispose()
        {
            if (_givenBack)
            {
                return;
            }

            _givenBack = true;
            _giveBack(Instance);
        }
    }
}
