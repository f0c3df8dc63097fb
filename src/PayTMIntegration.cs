using System.Runtime.Serialization;

namespace PayTMIntegration
{
    /// <summary>
    /// A merchant's card-terminal account: the ids that are signed and sent, the key that signs them,
    /// and whether the live or the staging gateway is used.
    /// </summary>
    [DataContract]
    public class IntegrationSetup
    {
        [DataMember]
        public string merchant_id;
        [DataMember]
        public string terminal_id;
        [DataMember]
        public string merchant_key;
        [DataMember]
        public bool is_production;
    }
}
