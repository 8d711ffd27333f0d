// Stand-in for the Siaqodb object database: a transaction (LiteDB holds it for the calling thread).
using System;

namespace Sqo.Transactions {
    internal class Transaction : ITransaction {
        readonly Action<bool> end;

        public Transaction(Action<bool> end) {
            this.end = end;
        }

        public void Commit() {
            end(true);
        }

        public void Rollback() {
            end(false);
        }
    }
}
