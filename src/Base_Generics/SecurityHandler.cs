using System;

namespace Scanalyzer.Base_Generics
{
    /// <summary>
    /// The licence gate: the stored security key gives secure status only while it decodes to
    /// this computer's token and is not revoked.
    /// </summary>
    public static class SecurityHandler
    {
        // A group of its own: the settings dialog asks for these while it holds the root group
        // open, and under Mono closing a second handle on the same group breaks the first.
        private const string Group = "Security";
        internal const string KeyName = "SecurityKey";
        private const string LevelName = "SecureUser";

        /// <summary>
        /// Raised only by IsValidKey.
        /// </summary>
        public static bool userHasSecureStatus { get; set; }

        /// <summary>
        /// The stored level counts only while the stored key is valid, so editing the store by
        /// hand opens nothing.
        /// </summary>
        public static bool SecurityLevelInRegistry
        {
            get
            {
                bool stored;
                using (DataSaver ds = new DataSaver(Group))
                {
                    stored = ds.GetInt(LevelName, 0) != 0;
                }
                return stored && KeyIsValid();
            }
            set
            {
                using (DataSaver ds = new DataSaver(Group))
                {
                    ds.SetBool(LevelName, value);
                }
            }
        }

        public static string SecurityKeyTextValueInRegistry
        {
            get
            {
                using (DataSaver ds = new DataSaver(Group))
                {
                    return ds.GetString(KeyName, "");
                }
            }
            set
            {
                using (DataSaver ds = new DataSaver(Group))
                {
                    ds.SetString(KeyName, value);
                }
            }
        }

        /// <summary>
        /// Checks the stored key afresh and sets userHasSecureStatus to the result.
        /// </summary>
        public static bool IsValidKey()
        {
            userHasSecureStatus = KeyIsValid();
            return userHasSecureStatus;
        }

        private static bool KeyIsValid()
        {
            string key = SecurityKeyTextValueInRegistry;
            return key != "" && !RevokedSecurityKeysReader.RevokedKeys.Contains(key)
                && EncryptDecrypter.DecryptKey(key) == GetUnprocessedComputerToken();
        }

        /// <summary>
        /// The computer's name, which the user sends to support to ask for a key.
        /// </summary>
        public static string GetUnprocessedComputerToken()
        {
            return Environment.MachineName;
        }
    }
}
