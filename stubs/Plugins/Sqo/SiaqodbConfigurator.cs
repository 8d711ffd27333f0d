// Stand-in for the Siaqodb object database: the configurator keeps the licence key it is given (no key is made or checked here).
namespace Sqo {
    public static class SiaqodbConfigurator {
        static string licenseKey;

        public static void SetLicense(string licenseKey) {
            SiaqodbConfigurator.licenseKey = licenseKey;
        }
    }
}
