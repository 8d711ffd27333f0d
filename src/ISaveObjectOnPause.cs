namespace Assets.Scripts {
    /// <summary>
    /// An object that writes its state when the app pauses (DBController.SaveOnExit).
    /// </summary>
    public interface ISaveObjectOnPause {
        void Save();
    }
}
