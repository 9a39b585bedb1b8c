using Velledex.CCS.Common.Contexts;

namespace DeviceHost
{
    /// <summary>The host's user of a call context; two contexts are the same user when their names are equal.</summary>
    public class UserContext : IUserContext
    {
        public UserContext(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool IsEqual(IUserContext other)
        {
            return other is UserContext user && user.Name == Name;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
