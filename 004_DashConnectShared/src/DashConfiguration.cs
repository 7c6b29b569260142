/*
 * Holds the practice id, name and API key read by RegistryManager.
 */
namespace DashConnectShared {
    public class DashConfiguration {
        public string PracticeId { get; set;}
        public string PracticeName { get; set;}
        public string ApiKey { get; set;}
    }
}
