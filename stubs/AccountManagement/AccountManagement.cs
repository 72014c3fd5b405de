// Stand-in for System.DirectoryServices.AccountManagement of .NET, which Mono lacks. Only this machine's
// accounts are known: users from /etc/passwd, groups from /etc/group. A domain context is served when the
// domain is this machine (its name or Environment.UserDomainName); any other domain cannot be reached.
using System.IO;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine = 0,
        Domain = 1
    }

    public enum IdentityType
    {
        SamAccountName = 0,
        Name = 1
    }

    public class PrincipalServerDownException : Exception
    {
        public PrincipalServerDownException(string message) : base(message)
        {
        }
    }

    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType) : this(contextType, null)
        {
        }

        public PrincipalContext(ContextType contextType, string name)
        {
            if (contextType == ContextType.Domain && !IsThisMachine(name))
                throw new PrincipalServerDownException(string.Format("The server could not be contacted for domain '{0}'.", name));
        }

        internal static bool IsThisMachine(string name)
        {
            return string.IsNullOrEmpty(name) || name == "." ||
                string.Equals(name, Environment.MachineName, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(name, Environment.UserDomainName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The account name without a "machine\" prefix; null when the prefix names another machine.</summary>
        internal static string LocalName(string identityValue)
        {
            if (identityValue == null)
                return null;
            int slash = identityValue.IndexOf('\\');
            if (slash < 0)
                return identityValue;
            return IsThisMachine(identityValue.Substring(0, slash)) ? identityValue.Substring(slash + 1) : null;
        }

        /// <summary>True when the first field of a line in the /etc account file matches the name (any case).</summary>
        internal static bool HasAccount(string file, string identityValue)
        {
            string name = LocalName(identityValue);
            if (string.IsNullOrEmpty(name) || !File.Exists(file))
                return false;
            return File.ReadAllLines(file)
                .Any(line => string.Equals(line.Split(':')[0], name, StringComparison.OrdinalIgnoreCase));
        }

        public void Dispose()
        {
        }
    }

    public abstract class Principal : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class UserPrincipal : Principal
    {
        public static UserPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            return PrincipalContext.HasAccount("/etc/passwd", identityValue) ? new UserPrincipal() : null;
        }
    }

    public class GroupPrincipal : Principal
    {
        public static GroupPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            return PrincipalContext.HasAccount("/etc/group", identityValue) ? new GroupPrincipal() : null;
        }
    }
}
