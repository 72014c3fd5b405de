using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace PluginCommon
{
    /// <summary>
    /// The claims a user holds on one application (product).
    /// </summary>
    [DataContract]
    public class UserApplication
    {
        [DataMember] public int ApplicationId { get; set; }
        [DataMember] public List<UserApplicationClaim> Claims { get; set; } = new List<UserApplicationClaim>();
    }

    [DataContract]
    public class UserApplicationClaim
    {
        [DataMember] public string ClaimType { get; set; }
        [DataMember] public string Resource { get; set; }
        [DataMember] public string Right { get; set; }
    }

    /// <summary>
    /// The signed part of a token: the user and its application claims. Text keeps the encoded form read
    /// from a header, so the signature is checked over exactly what was signed.
    /// </summary>
    public class UserClaims
    {
        public User User { get; set; }
        public List<UserApplication> ApplicationClaims { get; set; } = new List<UserApplication>();
        [JsonIgnore] public string Text { get; set; }
    }

    /// <summary>
    /// An authenticated user and its token. The token header is
    /// "ICSToken {claims}:{expiry}:{signature}": the claims as Base64 JSON, the expiry as UTC ticks, and an
    /// HMAC-SHA256 of "{claims}:{expiry}" under the token signing key, in Base64.
    /// </summary>
    [DataContract]
    public class AuthenticatedUser
    {
        public const string Scheme = "ICSToken";

        private string serializedClaims;

        public AuthenticatedUser()
        {
        }

        public AuthenticatedUser(UserClaims claims, string signature)
        {
            User = claims.User;
            ApplicationClaims = claims.ApplicationClaims ?? new List<UserApplication>();
            serializedClaims = claims.Text;
            HeaderSignature = signature;
        }

        [DataMember] public User User { get; set; }
        [DataMember] public DateTime ExpiryTime { get; set; }
        [DataMember] public string HeaderSignature { get; set; }
        [DataMember] public string AuthorizationHeader { get; set; }
        [DataMember] public List<UserApplication> ApplicationClaims { get; set; } = new List<UserApplication>();

        public string GetSerializedClaims()
        {
            if (serializedClaims != null)
                return serializedClaims;
            var claims = new UserClaims { User = User, ApplicationClaims = ApplicationClaims };
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(claims)));
        }

        public string GetSerializedExpiryTime()
        {
            return ExpiryTime.Ticks.ToString();
        }

        public string GetSerializedClaimsSignature(byte[] key)
        {
            using (var hmac = new HMACSHA256(key))
            {
                byte[] data = Encoding.UTF8.GetBytes(GetSerializedClaims() + ":" + GetSerializedExpiryTime());
                return Convert.ToBase64String(hmac.ComputeHash(data));
            }
        }

        public bool IsSignatureValid(byte[] key)
        {
            return !string.IsNullOrEmpty(HeaderSignature) && HeaderSignature == GetSerializedClaimsSignature(key);
        }

        public string GetAuthorizationHeader()
        {
            return string.Format("{0} {1}:{2}:{3}", Scheme, GetSerializedClaims(), GetSerializedExpiryTime(), HeaderSignature ?? "");
        }

        public static UserClaims GetDeserializedClaims(string text)
        {
            var claims = JsonConvert.DeserializeObject<UserClaims>(Encoding.UTF8.GetString(Convert.FromBase64String(text)));
            claims.Text = text;
            return claims;
        }

        public static DateTime GetDeserializedExpiryTime(string text)
        {
            return new DateTime(long.Parse(text), DateTimeKind.Utc);
        }
    }
}
