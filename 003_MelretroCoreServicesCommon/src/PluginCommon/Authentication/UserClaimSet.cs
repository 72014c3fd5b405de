/*
 * A fixed ClaimSet for one user: it copies the given claims once, exposes them by index and
 * enumeration, filters them by type and right, and keeps the user's principal and the issuer
 * beside them.
 */
using System.Collections.Generic;
using System.IdentityModel.Claims;
using System.Linq;

namespace PluginCommon.Authentication
{
    /// <summary>
    /// The claims issued for a request's user, carrying the user's principal.
    /// </summary>
    public class UserClaimSet : ClaimSet
    {
        private readonly List<Claim> claims;
        private readonly ClaimSet issuer;

        public UserClaimSet(UserPrincipal principal, ClaimSet issuer, IList<Claim> claims)
        {
            Principal = principal;
            this.issuer = issuer;
            // Copying means later changes to the caller's list leave this set unchanged; a null
            // list throws.
            this.claims = new List<Claim>(claims);
        }

        public UserPrincipal Principal { get; private set; }

        public override Claim this[int index]
        {
            get { return claims[index]; }
        }

        public override int Count
        {
            get { return claims.Count; }
        }

        public override ClaimSet Issuer
        {
            get { return issuer; }
        }

        public override IEnumerable<Claim> FindClaims(string claimType, string right)
        {
            // A null claimType or right matches any value, so FindClaims(null,
            // Rights.PossessProperty) returns every claim with that right.
            return claims.Where(c => (claimType == null || c.ClaimType == claimType) && (right == null || c.Right == right));
        }

        public override IEnumerator<Claim> GetEnumerator()
        {
            return claims.GetEnumerator();
        }
    }
}
