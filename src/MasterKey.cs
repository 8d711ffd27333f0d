namespace Helpers {
    /// <summary>
    /// The master key (crowbar) item that sits in the bag.
    /// </summary>
    public class MasterKey : AbstractItem {
    }
}
