/*
 * Holds an interface's authentication settings and keeps them in step with its registry device
 * key. The reading constructor loads the key and the phrase and infers the type from them. Setting
 * a phrase also stores its MD5 hash as the key. Switching to the MD5 key type removes the phrase
 * from the registry but keeps it in memory, so switching back can restore it. Derived classes name
 * the registry value that holds the key.
 */
using System;
using Microsoft.Win32;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// A definition whose connection is authenticated with an MD5 key or a secret phrase (RNI and
    /// IP-852 interfaces). Each setter writes to the device key before it updates the cached field.
    /// </summary>
    internal abstract class AuthenticatedDataConfig : DevInterfaceDataConfig
    {
        private const string KEY_SECRET_PHRASE    = "SharedSecret";

        /// <summary>
        /// Starts empty, so the creating constructor, which reads nothing, leaves the key empty
        /// until a setter runs.
        /// </summary>
        private string authKey = string.Empty;
        private LdvAuthenticationType authType;
        private string secretPhrase;

        /// <summary>
        /// The registry value that holds the MD5 key.
        /// </summary>
        protected abstract string AuthKeyValueName { get; }

        protected AuthenticatedDataConfig(string name, LdvDriverId classID)
            : base(name, classID)
        {
        }

        /// <summary>
        /// Reads the definition of an existing interface; defaultAuthKey stands for a key that
        /// was never stored.
        /// </summary>
        protected AuthenticatedDataConfig(string name, string defaultAuthKey)
            : base(name)
        {
            // Opened read-only. A missing phrase value gives null from GetValue, which
            // Convert.ToString turns into an empty string, so secretPhrase is not null after this
            // constructor.
            using (RegistryKey key = OpenMyDeviceKey(false))
            {
                authKey        = Convert.ToString(key.GetValue(AuthKeyValueName, defaultAuthKey));
                secretPhrase   = Convert.ToString(key.GetValue(KEY_SECRET_PHRASE));
            }

            // An empty phrase means the MD5 key type, and any non-empty phrase means the
            // secret-phrase type.
            authType = string.IsNullOrEmpty(secretPhrase)
                ? LdvAuthenticationType.Md5Key
                : LdvAuthenticationType.SecretPhrase;
        }

        public LdvAuthenticationType AuthType
        {
            get { return authType; }
            set
            {
                // An unchanged type returns before any registry write or notification.
                if (authType == value) return;
                switch (value)
                {
                    case LdvAuthenticationType.Md5Key:
                        // Only the registry value is removed; the phrase field keeps its text, so
                        // a later switch to secret phrase can write it back.
                        SetSecretPhrase(null);
                        break;
                    case LdvAuthenticationType.SecretPhrase:
                        // Writes the remembered phrase back and makes the key its hash, or the
                        // fixed digit string when no phrase is remembered.
                        SetSecretPhrase(secretPhrase);
                        SetAuthKey(string.IsNullOrEmpty(secretPhrase)
                            ? "00000000000000000000000000000000"
                            : AuthenticationOption.CreateMD5String(secretPhrase));
                        break;
                    default:
                        throw new ArgumentException("AuthType", "Unhandled authentication type!");
                }
                // Assigned only after the registry writes return, so a write that throws leaves
                // the previous type in place.
                authType = value;
                NotifyPropertyChanged("AuthType");
            }
        }

        public string AuthKey
        {
            get { return authKey; }
            set
            {
                if (value == null) throw new ArgumentNullException("AuthKey", "Value cannot be null.");
                // Normalization runs before validation and before the equality check, so both of
                // them, and the stored value, use the normalized form.
                NormalizeAuthKey(ref value);
                if (!IsValidMD5AuthenticationKey(value))
                    throw new ArgumentException(RM.GetString("RM_InvalidAuthKey"));

                // A key that is unchanged after normalization writes nothing and raises no
                // notification.
                if (authKey == value) return;
                SetAuthKey(value);
                NotifyPropertyChanged("AuthKey");
            }
        }

        protected void SetAuthKey(string authKey)
        {
            // The field is updated only after SetValue returns, so a failed registry write keeps
            // the old key.
            if (this.authKey == authKey) return;

            using(RegistryKey key = OpenMyDeviceKey(true)) // Open in read/write mode
            {
                key.SetValue(AuthKeyValueName, authKey);
            }
            this.authKey = authKey;
        }

        public string SecretPhrase
        {
            get { return secretPhrase; }
            set
            {
                if (value == null) throw new ArgumentNullException("SecretPhrase", "Value cannot be null.");

                if (!string.IsNullOrEmpty(value))
                {
                    // An empty phrase is allowed; any other phrase must be 16 to 63 characters
                    // long, so 15 characters throws and 16 is accepted.
                    if (value.Length < 16 || value.Length > 63)
                        throw new ArgumentOutOfRangeException("SecretPhrase",
                            "The secret phrase must be empty, or between 16 and 63 characters in length.");
                }

                if (secretPhrase == value) return;
                SetSecretPhrase(value);
                // The key follows the phrase: a non-empty phrase stores the 32 hex digits of its
                // MD5 hash, and an empty phrase stores the fixed digit string.
                SetAuthKey(value.Length == 0
                    ? "00000000000000000000000000000000"
                    : AuthenticationOption.CreateMD5String(value));
                NotifyPropertyChanged("SecretPhrase");
            }
        }

        /// <summary>
        /// Null deletes the registry value, and a missing value is not an error; an empty string is
        /// written as an empty value.
        /// </summary>
        private void SetSecretPhrase(string secretPhrase)
        {
            using(RegistryKey key = OpenMyDeviceKey(true)) // Open in read/write mode
            {
                if (secretPhrase == null)
                {
                    // AuthType == LdvAuthenticationType.Md5Key, so disable secret-phrase
                    key.DeleteValue(KEY_SECRET_PHRASE, false);
                }
                else
                {
                    key.SetValue(KEY_SECRET_PHRASE, secretPhrase);
                }
            }

            // Remember the secret phrase value even when AuthType == LdvAuthenticationType.Md5Key
            if (secretPhrase != null)
                this.secretPhrase = secretPhrase;
        }
    }
}
