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
        Domain = 1,
        ApplicationDirectory = 2
    }

    public enum IdentityType
    {
        SamAccountName = 0,
        Name = 1,
        UserPrincipalName = 2,
        DistinguishedName = 3,
        Sid = 4,
        Guid = 5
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
            ContextType = contextType;
            Name = name ?? Environment.MachineName;
        }

        public ContextType ContextType { get; private set; }
        public string Name { get; private set; }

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

        /// <summary>The first field of the line in an /etc account file whose name matches (any case).</summary>
        internal static string FindAccount(string file, string identityValue)
        {
            string name = LocalName(identityValue);
            if (string.IsNullOrEmpty(name) || !File.Exists(file))
                return null;
            return File.ReadAllLines(file)
                .Select(line => line.Split(':')[0])
                .FirstOrDefault(account => string.Equals(account, name, StringComparison.OrdinalIgnoreCase));
        }

        public void Dispose()
        {
        }
    }

    public abstract class Principal : IDisposable
    {
        protected Principal(PrincipalContext context, string name)
        {
            Context = context;
            Name = name;
            SamAccountName = name;
        }

        public PrincipalContext Context { get; private set; }
        public string Name { get; private set; }
        public string SamAccountName { get; private set; }

        public void Dispose()
        {
        }
    }

    public class UserPrincipal : Principal
    {
        UserPrincipal(PrincipalContext context, string name) : base(context, name)
        {
        }

        public static UserPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            string name = PrincipalContext.FindAccount("/etc/passwd", identityValue);
            return name == null ? null : new UserPrincipal(context, name);
        }
    }

    public class GroupPrincipal : Principal
    {
        GroupPrincipal(PrincipalContext context, string name) : base(context, name)
        {
        }

        public static GroupPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            string name = PrincipalContext.FindAccount("/etc/group", identityValue);
            return name == null ? null : new GroupPrincipal(context, name);
        }
    }
}
