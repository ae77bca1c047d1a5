/*
 * Maps the first command-line argument to an OperationType by comparing it, upper-cased, against a
 * fixed set of switches; later arguments are ignored and anything unmatched yields
 * OperationType.UnDefined.
 */
namespace DalreNo
{
    public static class CMDLineParser
    {
        private static readonly string InstallCmdSwitch = "/I";
        private static readonly string ReApplyCmdSwitch = "/R";
        private static readonly string SetUserProfile = "/SU";
        private static readonly string SetSysProfile = "/SS";
        private static readonly string SetOrAssociateSysProfile = "/SA"; //This is an Internal command
        private static readonly string ResetSysProfile = "/RS";
        private static readonly string DisAssociateProfile = "/DP";
        private static readonly string RemoveProfile = "/RP"; //Only for Test
        private static readonly string UserAgent = "/usragent";
        private static readonly string VerifyProfile = "/verifyprofile"; //Only for Test

        /// <summary>
        /// Matching ignores case because both sides are upper-cased: "/usragent", "/UsrAgent" and
        /// "/USRAGENT" all give UserAgent. The first match in the chain wins, and an unknown switch
        /// never throws.
        /// </summary>
        public static OperationType Parse(string[] cmdLineArgs)
        {
            OperationType operationType = OperationType.UnDefined;
            // An empty argument list returns UnDefined before cmdLineArgs[0] is read, which would
            // otherwise throw.
            if (cmdLineArgs.Length < 1)
            {
                return operationType;
            }
            //Check the command here
            string cmdArg = cmdLineArgs[0].ToUpper();

            if (cmdArg.Equals(InstallCmdSwitch.ToUpper()))
            {
                operationType = OperationType.Install;
            }
            else if (cmdArg.Equals(ReApplyCmdSwitch.ToUpper()))
            {
                operationType = OperationType.ReApply;
            }
            else if (cmdArg.Equals(UserAgent.ToUpper()))
            {
                operationType = OperationType.UserAgent;
            }
            // User Agent will call the config tool with the below commands
            // and will block if there is already and instance of config tool running.
            else if (cmdArg.Equals(SetUserProfile.ToUpper()))
            {
                operationType = OperationType.SetUsrProfile;
            }
            else if (cmdArg.Equals(SetSysProfile.ToUpper()))
            {
                operationType = OperationType.SetSysProfile;
            }
            else if (cmdArg.Equals(SetOrAssociateSysProfile))
            {
                operationType = OperationType.SetOrAssociateSysProfile;
            }
            else if (cmdArg.Equals(ResetSysProfile.ToUpper()))
            {
                operationType = OperationType.ResetSysProfile;
            }
            else if (cmdArg.Equals(DisAssociateProfile.ToUpper()))
            {
                operationType = OperationType.DisAssociateProfiles;
            }
            else if (cmdArg.Equals(RemoveProfile.ToUpper()))
            {
                operationType = OperationType.RemoveProfile;
            }
            // UnDefined comes back for any switch not listed above, including one with extra
            // characters such as "/I2", because Equals needs an exact match.
            return operationType;
        }
    }
}
