/*
 * Data contracts for the JSON bodies returned by the login and key endpoints. DashRestApi fills
 * them with DataContractJsonSerializer. Each property name must equal its JSON key exactly,
 * because no DataMember sets its own Name. A response nests its payload under data, next to status
 * and context strings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DashConnectShared {
    [DataContract]
    public class RootLoginResponse {
        [DataMember]
        public string status { get; set; }

        [DataMember]
        public string context { get; set; }

        [DataMember]
        public LoginData data { get; set; }
    }

    [DataContract]
    public class LoginData {
        [DataMember]
        public string uid { get; set; }

        [DataMember]
        public string email { get; set; }

        [DataMember]
        public string firstName { get; set; }

        [DataMember]
        public string lastName { get; set; }

        [DataMember]
        public string idToken { get; set; }

        /// <summary>
        /// Stays null when the JSON has no practices key, so check it before iterating.
        /// </summary>
        [DataMember]
        public List<PracticeInfo> practices { get; set; }
    }

    [DataContract]
    public class PracticeInfo {
        [DataMember]
        public string practiceId { get; set; }

        [DataMember]
        public string name { get; set; }

        [DataMember]
        public string role { get; set; }
    }

    [DataContract]
    public class ExactKeyResponse {
        [DataMember]
        public string status { get; set; }

        [DataMember]
        public string context { get; set; }

        [DataMember]
        public ExactKeyData data { get; set; }
    }

    [DataContract]
    public class ExactKeyData {
        [DataMember]
        public string integration { get; set; }

        [DataMember]
        public string practiceId { get; set; }

        [DataMember]
        public string apiKey { get; set; }
    }
}
