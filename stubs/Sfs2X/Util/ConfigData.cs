// Replacement for the SmartFox 2X client API (Sfs2X): connection settings (set in code or read by
// SmartFox.LoadConfig), written for this project's callers.
namespace Sfs2X.Util
{
    public class ConfigData
    {
        public ConfigData()
        {
            Host = "127.0.0.1";
            Port = 9933;
            UdpHost = "127.0.0.1";
            UdpPort = 9933;
            HttpPort = 8080;
            HttpsPort = 8443;
        }

        public string Host { get; set; }
        public int Port { get; set; }
        public string UdpHost { get; set; }
        public int UdpPort { get; set; }
        public string Zone { get; set; }
        public bool Debug { get; set; }
        public int HttpPort { get; set; }
        public int HttpsPort { get; set; }

        public ConfigData Clone()
        {
            return (ConfigData)MemberwiseClone();
        }

        public override string ToString()
        {
            return "[ConfigData: " + Host + ":" + Port + ", zone: " + Zone + "]";
        }
    }
}
