/*
 * Builds request URLs by appending an endpoint name to a static BaseUrl, with no separator added.
 */
namespace Zaltavik
{
    public class AlmeliaAPISettings
    {
        public static string BaseUrl { get; set; }


        public static string GetFullUrl(string apiCall)
        {
            return BaseUrl + apiCall;
        }
    }
}
