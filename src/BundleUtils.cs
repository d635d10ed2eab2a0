/*
 * URLs of the asset bundles. getURLAssetBundleLang gives the language bundle of the client config:
 * the config is read for the selected language, which sets its assetName, and the bundle lies under
 * LoginConfig's asset-bundle folder. Empty when the config or its asset name is missing.
 */
public static class BundleUtils
{
    public static string getURLAssetBundleLang(string langSelect)
    {
        ClientConfig clientConfig = ConfigClientManager.ClientConfig;
        if (clientConfig == null || string.IsNullOrEmpty(clientConfig.assetName))
        {
            return string.Empty;
        }
        return LoginConfig.getURLAssetBundleLanguage(clientConfig.assetName);
    }
}
