// Stands in for the realtime messaging SDK (PubnubApi): the connection settings and the user id a client subscribes as.
// Settings only; the subscribing itself is done by the caller (035's PlantPubnubClient) against the service's address.
namespace PubnubApi
{
    public class UserId
    {
        public UserId(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString() => Value;
    }

    public class PNConfiguration
    {
        public PNConfiguration(UserId userId)
        {
            UserId = userId;
        }

        public UserId UserId { get; }

        public bool Secure { get; set; } = true;

        public string Origin { get; set; }

        public bool UseRandomInitializationVector { get; set; } = true;

        public string SubscribeKey { get; set; }

        public string CipherKey { get; set; }
    }
}
