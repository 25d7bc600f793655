// Stand-in for Nordetra.Identity.Synchronization, the maker's framework (see README.md): a user of an outside directory.
namespace Nordetra.Identity.Synchronization
{
    public class UserInfo
    {
        public string Id { get; set; }
    }
}
