/*
 * Read-only identity of a session participant: ID, name, avatar and role.
 */
namespace AlriRa.Live.Messenger.Grouping
{
    public interface ILiveMember
    {
        string ID { get; }
        string Name { get; }
        string Avatar { get; }
        Role Role { get; }
    }
}
