/*
 * Supplies the service base URL: the KimoService setting if non-null, otherwise the built-in
 * constant.
 */
namespace com.dalvarel.kimo
{
    internal class Config
    {
        private const string apiUrl = "https://service.example";

        public static string getApiUrl()
        {
            var url = com.dalvarel.kimo.Properties.Settings.Default.KimoService;
            if (url != null)
                return url;

            return apiUrl;
        }
    }
}
