/*
 * Plain data holders describing the running environment: EnvInfo groups account fields, device
 * fields, and package, build and resource version strings together with a run id.
 */
namespace NativeLib.Core
{
    public class EnvInfo
    {
        public AccInfo accInfo;
        public DevInfo devInfo;
        public GmInfo gmInfo;
        public string runId;
    }

    public class AccInfo
    {
        public string userType;
        public string creator;
        public string accountId;
    }

    public class DevInfo
    {
        public string deviceId;
        public string os;
        public string model;
        public string brand;
    }

    public class GmInfo
    {
        public string pkgName;
        public string appVer;
        public string buildVer;
        public string resVer;
    }
}
