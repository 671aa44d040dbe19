using System;
using System.Collections;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The authentication of an RNI or IP-852 interface in the grid: the type (MD5 key or secret
    /// phrase) and the key or the phrase, read from and written to the owner's data config.
    /// </summary>
    [TypeConverter(typeof(AuthenticationOptionConverter))]
    internal class AuthenticationOption
    {
        public const string MD5_KEY = "MD5 Key";
        public const string SECRET_PHRASE = "Secret Phrase";

        private readonly PropertiesBase owner;

        static AuthenticationOption()
        {
            // The drop-down of AuthenticationType.
            AuthenticationList.listValues = new ArrayList { MD5_KEY, SECRET_PHRASE };
        }

        public AuthenticationOption(PropertiesBase owner)
        {
            this.owner = owner;
        }

        [TypeConverter(typeof(AuthenticationList))]
        [RefreshProperties(RefreshProperties.Repaint)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string AuthenticationType
        {
            get { return Data.AuthType == LdvAuthenticationType.SecretPhrase ? SECRET_PHRASE : MD5_KEY; }
            set
            {
                try
                {
                    if (value == MD5_KEY)
                        Data.AuthType = LdvAuthenticationType.Md5Key;
                    else if (value == SECRET_PHRASE)
                        Data.AuthType = LdvAuthenticationType.SecretPhrase;
                    else
                        throw new ArgumentException(string.Format(
                            "The authentication type must be \"{0}\" or \"{1}\".", MD5_KEY, SECRET_PHRASE));
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// The MD5 key (32 hex digits) or the secret phrase, as AuthenticationType says.
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string AuthenticationString
        {
            get { return Data.AuthType == LdvAuthenticationType.SecretPhrase ? Data.SecretPhrase : Data.AuthKey; }
            set
            {
                try
                {
                    if (Data.AuthType == LdvAuthenticationType.SecretPhrase)
                        Data.SecretPhrase = value;
                    else
                        Data.AuthKey = value;
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// The 32 upper-case hex digits of the MD5 hash of the phrase's UTF-8 bytes.
        /// </summary>
        public static string CreateMD5String(string secretPhrase)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(secretPhrase));
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }

        /// <summary>
        /// The data config of the RNI or IP-852 interface that the owner shows.
        /// </summary>
        private AuthenticatedDataConfig Data
        {
            get
            {
                var rni = owner as RniBaseProperties;
                return rni != null ? (AuthenticatedDataConfig) rni.RniDataConfig : ((Ip852Properties) owner).Ip852DataConfig;
            }
        }
    }
}
