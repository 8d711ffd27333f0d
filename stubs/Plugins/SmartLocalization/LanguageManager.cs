// Stand-in for the SmartLocalization plug-in: the language manager (no language file ships, so a key reads as itself).
namespace SmartLocalization {
    public class LanguageManager {
        static LanguageManager instance;

        public static LanguageManager Instance {
            get {
                if (instance == null)
                    instance = new LanguageManager();
                return instance;
            }
        }

        /// <summary>
        /// Returns the key's text in the loaded language; with no language loaded, the key.
        /// </summary>
        public string GetTextValue(string key) {
            return key;
        }
    }
}
