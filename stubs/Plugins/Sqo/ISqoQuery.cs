// Stand-in for the Siaqodb object database: a query over the stored objects of one type.
using System.Collections.Generic;

namespace Sqo {
    public interface ISqoQuery<T> : IEnumerable<T> {
    }
}
