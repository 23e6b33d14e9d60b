// Stand-in for Game Framework's exception type: thrown by the framework for its own errors.
using System;

namespace GameFramework
{
    public class GameFrameworkException : Exception
    {
        public GameFrameworkException(string message)
            : base(message)
        {
        }

        public GameFrameworkException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
