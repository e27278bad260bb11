/*
 * Groups per-region settings for third-party SDKs: Google Play sender id and key, a FoxPlugin
 * environment with conversion point ids, CAReward key hashing, and AdStir ids. Each
 * region-switched facade holds one implementation chosen at type initialization, and every such
 * facade here uses the Taiwan one. Some Japan values also switch on AppConfig.Environment.Current
 * at read time.
 */
using System;

public class NativeConfig
{
    private interface IGooglePlaySetting
    {
        string senderId{ get; }
        string publicKey{ get; }
    }
    private class JapanGooglePlaySetting : IGooglePlaySetting
    {
        public string senderId { get { return "YOUR_JAPAN_GCM_SENDER_ID"; } }
        public string publicKey { get { return "YOUR_JAPAN_GOOGLE_PLAY_PUBLIC_KEY";}}
    }
    private class TaiwanGooglePlaySetting : IGooglePlaySetting
    {
        public string senderId { get { return "YOUR_TAIWAN_GCM_SENDER_ID"; } }
        public string publicKey { get { return "YOUR_TAIWAN_GOOGLE_PLAY_PUBLIC_KEY";}}
    }

    public class GooglePlay
    {
        /// <summary>
        /// Fixed at type initialization to the Taiwan setting, so both properties always give the
        /// Taiwan values.
        /// </summary>
        private static IGooglePlaySetting setting = new TaiwanGooglePlaySetting();
        public static string senderId { get { return setting.senderId; } }
        public static string publicKey { get { return setting.publicKey; } }
    }

    public class FoxPlugin
    {
        /// <summary>
        /// This is a compile-time constant, while the point ids below are mutable static ints.
        /// </summary>
        public const FoxEnvironment ENVIRONMENT = FoxEnvironment.Production;
        public static int CVPOINT_ID_TUTORIAL = 7477;
        public static int CVPOINT_ID_PURCHASE = 7478;
        public static int CVPOINT_ID_LVUP = 7479;
        public static int CVPOINT_ID_LV10 = 7942;
    }



    private interface ICARewardKey
    {
        string ApiKey { get; }
    }
    public class JapanCARewardKey : ICARewardKey
    {
        public string ApiKey { 
            get {
                // Only Production gets the production key; Review, Staging, Development and Local
                // all get the development one.
                if (AppConfig.Environment.Current == AppEnvironment.Option.Production)
                {
                    return "YOUR_CAREWARD_PRODUCTION_API_KEY";
                } else {
                    return "YOUR_CAREWARD_DEVELOPMENT_API_KEY";
                }
            }
        }
    }
    public class TaiwanCARewardKey : ICARewardKey
    {
        /// <summary>
        /// This throws on every read, and CAReward's key is of this type, so Crypt throws before
        /// hashing anything.
        /// </summary>
        public string ApiKey { get { throw new Exception("TaiwanにおいてCARewardは未使用"); } }
    }
    public class CAReward
    {
        private static ICARewardKey key;

        static CAReward()
        {
            key = new TaiwanCARewardKey();
        }

        private static string ApiKey { get { return key.ApiKey; } }

        /// <summary>
        /// Appends the API key to userId and SHA-1 hashes the UTF-8 bytes. Each of the 20 bytes is
        /// written as two lower-case hex digits, giving 40 characters; a byte of 10 becomes 0a.
        /// </summary>
        public static string Crypt(string userId)
        {
            var value = userId + ApiKey;

            var crypt = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            var encoding = new System.Text.UTF8Encoding();
            byte[] inputval = (encoding.GetBytes(value));
            byte[] hashed = crypt.ComputeHash(inputval);
            var sb = new System.Text.StringBuilder();
            foreach (var val in hashed)
            {
                sb.Append(string.Format("{0,0:x2}", val));
            }

            return sb.ToString();
        }
    }

    private interface IAdStirContent
    {
        string MediaId { get; }
        int SpotId { get; }
    }
    public class TaiwanAdStirContent : IAdStirContent
    {
        /// <summary>
        /// Taiwan has no AdStir values: it gives an empty media id and spot 0.
        /// </summary>
        public string MediaId { get { return string.Empty; } }
        public int SpotId { get { return 0; } }
    }
    public class JapanAdStirContent : IAdStirContent
    {
        public string MediaId {
            get {
                if (AppConfig.Environment.Current == AppEnvironment.Option.Production)
                {
                    return "YOUR_ADSTIR_PRODUCTION_MEDIA_ID";
                } else {
                    return "YOUR_ADSTIR_DEVELOPMENT_MEDIA_ID";
                }
            }
        }
        public int SpotId {
            get {
                // Both branches give 1, so SpotId is 1 in every environment.
                if (AppConfig.Environment.Current == AppEnvironment.Option.Production)
                {
                    return 1;
                } else {
                    return 1;
                }
            }
        }
    }
    public class AdStir
    {
        private static IAdStirContent content;

        static AdStir()
        {
            // Set once to the Taiwan content, so MediaId is empty and SpotId is 0.
            content = new TaiwanAdStirContent();
        }
        public static string MediaId { get { return content.MediaId; } }
        public static int SpotId { get { return content.SpotId; } }
    }
}
