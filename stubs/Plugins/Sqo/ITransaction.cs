// Stand-in for the Siaqodb object database: a transaction.
namespace Sqo.Transactions {
    public interface ITransaction {
        void Commit();
        void Rollback();
    }
}
