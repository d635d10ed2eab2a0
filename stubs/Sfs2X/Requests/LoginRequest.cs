// Replacement for the SmartFox 2X client API (Sfs2X): logging into a zone, written for this project's callers.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public class LoginRequest : BaseRequest
    {
        public const string TYPE = "login";
        public const string KEY_ZONE = "zone";
        public const string KEY_USER_NAME = "userName";
        public const string KEY_PASSWORD = "password";
        public const string KEY_PARAMS = "params";

        public LoginRequest(string userName)
            : this(userName, "", "", null)
        {
        }

        public LoginRequest(string userName, string password)
            : this(userName, password, "", null)
        {
        }

        public LoginRequest(string userName, string password, string zoneName)
            : this(userName, password, zoneName, null)
        {
        }

        public LoginRequest(string userName, string password, string zoneName, ISFSObject parameters)
            : base(TYPE)
        {
            Data.PutUtfString(KEY_USER_NAME, userName ?? "");
            Data.PutUtfString(KEY_PASSWORD, password ?? "");
            Data.PutUtfString(KEY_ZONE, zoneName ?? "");
            if (parameters != null)
            {
                Data.PutSFSObject(KEY_PARAMS, AsSFSObject(parameters));
            }
        }

        /// <summary>An empty zone name means the zone of the client's ConfigData.</summary>
        public override void Prepare(SmartFox sfs)
        {
            // With no zone here or in the config, this stub sends an empty zone, while SmartFox 2X
            // rejects that login with a validation error, as it does a login made while already
            // logged in.
            if (string.IsNullOrEmpty(Data.GetUtfString(KEY_ZONE)) && sfs != null && sfs.Config != null
                && !string.IsNullOrEmpty(sfs.Config.Zone))
            {
                Data.PutUtfString(KEY_ZONE, sfs.Config.Zone);
            }
        }
    }
}
