// Stand-in for the Siaqodb object database: the error it raises.
using System;

namespace Sqo.Exceptions {
    public class SiaqodbException : Exception {
        public SiaqodbException(string message) : base(message) {
        }

        public SiaqodbException(string message, Exception inner) : base(message, inner) {
        }
    }
}
