using System;

namespace AlriRa.QCloud.TIM
{
    // The IM SDK's enumerations, with the values its C interface uses. They travel as integers
    // in JSON and across the native calls.

    /// <summary>Synchronous result of an SDK call.</summary>
    public enum Result
    {
        Success = 0,
        Uninitialized = -1,
        NotLoggedIn = -2,
        InvalidJson = -3,
        InvalidParameter = -4,
        InvalidConversation = -5,
        InvalidGroup = -6,
    }

    public enum ConvType
    {
        Invalid = 0,
        C2C = 1,
        Group = 2,
        System = 3,
        /// <summary>
        /// GROUP and SYSTEM share the values of Group and System. Which name formatting yields for
        /// 2 or 3 is not fixed, so compare values, not names.
        /// </summary>
        GROUP = Group,
        SYSTEM = System,
    }

    public enum ConvEvent
    {
        Add = 0,
        Del = 1,
        Update = 2,
    }

    public enum NetworkStatus
    {
        Connected = 0,
        Disconnected = 1,
        Connecting = 2,
        Failed = 3,
    }

    public enum Priority
    {
        High = 0,
        Normal = 1,
        Low = 2,
        Lowest = 3,
    }

    /// <summary>Message status.</summary>
    public enum Status
    {
        Sending = 1,
        Sent = 2,
        Failed = 3,
        Deleted = 4,
        Imported = 5,
        Revoked = 6,
    }

    public enum ElemType
    {
        /// <summary>Not an SDK value: an element whose type could not be read.</summary>
        Invalid = -1,
        Text = 0,
        Image = 1,
        Sound = 2,
        Custom = 3,
        File = 4,
        GroupTips = 5,
        Face = 6,
        Location = 7,
        GroupReport = 8,
        Video = 9,
    }

    public enum LogLevel
    {
        Off = 0,
        Test = 1,
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Assert = 7,
    }

    public enum GroupType
    {
        Public = 0,
        Private = 1,
        ChatRoom = 2,
        BChatRoom = 3,
        AVChatRoom = 4,
    }

    /// <summary>How users may join a group.</summary>
    public enum AddOption
    {
        Forbid = 0,
        Auth = 1,
        Any = 2,
    }

    /// <summary>The same options under their older name.</summary>
    public static class GroupAddOption
    {
        public const AddOption Any = AddOption.Any;
    }

    [Flags]
    public enum GroupMemberRoleFlag
    {
        /// <summary>
        /// All is 0, so HasFlag(All) is true for any value; the other members are single bits that
        /// combine.
        /// </summary>
        All = 0,
        Owner = 1,
        Admin = 2,
        Member = 4,
    }

    public enum GroupMemberRole
    {
        None = 0,
        /// <summary>
        /// These are not flags but single values spaced by 100, so Owner &gt; Admin &gt; Normal
        /// numerically, and Admin | Owner names no role.
        /// </summary>
        Normal = 200,
        Admin = 300,
        Owner = 400,
    }

    [Flags]
    public enum ModifyGroupInfoFlag
    {
        None = 0,
        Name = 1,
        Notification = 1 << 1,
        Introduction = 1 << 2,
        FaceUrl = 1 << 3,
        AddOption = 1 << 4,
        MaxMemberNumber = 1 << 5,
        Visible = 1 << 6,
        Searchable = 1 << 7,
        ShutupAll = 1 << 8,
        Custom = 1 << 9,
        /// <summary>
        /// 1 &lt;&lt; 31 is int.MinValue, so any mask holding Owner is negative as a signed
        /// integer; for example, Owner | Name is -2147483647.
        /// </summary>
        Owner = 1 << 31,
    }

    [Flags]
    public enum ModifyGroupMemberInfoFlag
    {
        None = 0,
        MessageFlag = 1,
        MemberRole = 1 << 1,
        ShutupTime = 1 << 2,
        NameCard = 1 << 3,
        Custom = 1 << 4,
    }

    public enum GroupTipType
    {
        None = 0,
        Join = 1,
        /// <summary>
        /// Invite shares Join's value 1, so a tip of 1 cannot tell joining from inviting.
        /// </summary>
        Invite = Join,
        Quit = 2,
        Kick = 3,
        SetAdmin = 4,
        CancelAdmin = 5,
        GroupInfoChange = 6,
        MemberInfoChange = 7,
    }

    public enum GroupChangeFlag
    {
        Unknown = 0,
        /// <summary>
        /// These values start at 0xa (10), not 1.
        /// </summary>
        Name = 0xa,
        Introduction = 0xb,
        Notification = 0xc,
        FaceUrl = 0xd,
        Owner = 0xe,
        Custom = 0xf,
    }

    public enum GroupReportType
    {
        None = 0,
        AddRequest = 1,
        AddAccept = 2,
        AddRefuse = 3,
        BeKicked = 4,
        Delete = 5,
        Create = 6,
        Invite = 7,
        Quit = 8,
        GrantAdmin = 9,
        CancelAdmin = 10,
        RevokeAdmin = 11,
        Custom = 255,
    }

    public enum GenderType
    {
        Unknown = 0,
        Male = 1,
        Female = 2,
    }

    public enum ProfileAddPermission
    {
        Unknown = 0,
        AllowAny = 1,
        NeedConfirm = 2,
        DenyAny = 3,
    }

    public enum OfflinePushFlag
    {
        Default = 0,
        NoPush = 1,
    }

    public enum AndroidOfflinePushNotifyMode
    {
        Normal = 0,
        Custom = 1,
    }
}

namespace AlriRa.QCloud.TIM.Grouping
{
    /// <summary>
    /// The kind of a group notice, under the names its subscribers use; the values are those of
    /// <see cref="GroupTipType"/>.
    /// </summary>
    public enum GroupNoticeType
    {
        /// <summary>
        /// Casting a GroupTipType of 1 or 2 gives a named notice; other tip values have no name
        /// here.
        /// </summary>
        JoinGroup = GroupTipType.Join,
        MemberJoined = JoinGroup,
        MEMBER_ADD = JoinGroup,
        Quit = GroupTipType.Quit,
        MemberQuit = Quit,
        MEMBER_QUIT = Quit,
    }
}
