/*
 * Tracks one participant's live-session state as observable properties, starting from the identity
 * values of an ILiveMember. Every setter returns early when the new value equals the current one;
 * otherwise it stores the value and raises a change notification, so listeners see only real
 * changes. Three flags cascade into others. Any change of IsActive clears most session flags,
 * IsCalled turning false clears the call-related flags, and any change of IsConnected clears
 * IsRejected. Each cascade finishes before the triggering property's own notification, and no
 * cascade touches IsMuted or IsBlocked.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace AlriRa.Live.Messenger.Grouping
{
    /// <summary>
    /// The debugger's variable view shows role, name and activity instead of the type name.
    /// </summary>
    [DebuggerDisplay("Role: {Role}, Name: {Name}, IsActive: {IsActive}")]
    public sealed class LiveMember : ObservableObject2, ILiveMember
    {
        private string name;
        private string avatar;
        private Role role;

        /// <summary>
        /// ID is fixed at construction. Name, Avatar and Role can be changed only from inside the
        /// assembly.
        /// </summary>
        public string ID { get; }
        public string Name
        {
            get => name;
            internal set
            {
                // The ordinal comparison makes a case-only change such as "ann" to "Ann" still
                // notify, while two nulls count as equal and raise nothing.
                if (string.Equals(name, value, StringComparison.Ordinal))
                    return;
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        public string Avatar
        {
            get => avatar;
            internal set
            {
                if (string.Equals(avatar, value, StringComparison.Ordinal))
                    return;
                avatar = value;
                OnPropertyChanged(nameof(Avatar));
            }
        }
        public Role Role
        {
            get => role;
            internal set
            {
                if (role == value)
                    return;
                role = value;
                OnPropertyChanged(nameof(Role));
            }
        }

        private bool isActive;
        private bool isMuted;
        private bool isCalled;
        private bool isHanded;
        private bool isBlocked;
        private bool isJoined;
        private bool isSelected;
        private bool isRejected;
        private bool isConnected;
        private bool voiceAvailable;
        private bool cameraAvailable;

        /// <summary>
        /// IsActive changing in either direction, not only to false, resets the session flags
        /// before IsActive itself is announced, so a handler for IsActive already sees them
        /// cleared.
        /// </summary>
        public bool IsActive
        {
            get => isActive;
            internal set
            {
                if (isActive == value)
                    return;
                isActive = value;
                OnIsActiveChanged();
                OnPropertyChanged(nameof(IsActive));
            }
        }
        /// <summary>
        /// Unlike the identity values and IsActive, the session flags have public setters.
        /// </summary>
        public bool IsMuted
        {
            get => isMuted;
            set
            {
                if (isMuted == value)
                    return;
                isMuted = value;
                OnPropertyChanged(nameof(IsMuted));
            }
        }
        public bool IsCalled
        {
            get => isCalled;
            set
            {
                if (isCalled == value)
                    return;
                isCalled = value;
                // OnIsCalledChanged runs only on a real change, because the equality check above
                // returns first.
                OnIsCalledChanged();
                OnPropertyChanged(nameof(IsCalled));
            }
        }
        public bool IsHanded
        {
            get => isHanded;
            set
            {
                if (isHanded == value)
                    return;
                isHanded = value;
                OnPropertyChanged(nameof(IsHanded));
            }
        }
        public bool IsBlocked
        {
            get => isBlocked;
            set
            {
                if (isBlocked == value)
                    return;
                isBlocked = value;
                OnPropertyChanged(nameof(IsBlocked));
            }
        }
        public bool IsJoined
        {
            get => isJoined;
            set
            {
                if (isJoined == value)
                    return;
                isJoined = value;
                OnPropertyChanged(nameof(IsJoined));
            }
        }
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value)
                    return;
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        public bool IsRejected
        {
            get => isRejected;
            set
            {
                if (isRejected == value)
                    return;
                isRejected = value;
                OnPropertyChanged(nameof(IsRejected));
            }
        }
        public bool IsConnected
        {
            get => isConnected;
            set
            {
                if (isConnected == value)
                    return;
                isConnected = value;
                // Any change of IsConnected, whether connecting or disconnecting, clears
                // IsRejected before IsConnected is announced.
                OnIsConnectedChanged();
                OnPropertyChanged(nameof(IsConnected));
            }
        }
        public bool VoiceAvailable
        {
            get => voiceAvailable;
            set
            {
                if (voiceAvailable == value)
                    return;
                voiceAvailable = value;
                OnPropertyChanged(nameof(VoiceAvailable));
            }
        }
        public bool CameraAvailable
        {
            get => cameraAvailable;
            set
            {
                if (cameraAvailable == value)
                    return;
                cameraAvailable = value;
                OnPropertyChanged(nameof(CameraAvailable));
            }
        }

        /// <summary>
        /// Copies the four identity values through the setters, so a null member throws before
        /// anything is copied. A Name or Avatar of null, or a Role of zero (未知), matches the
        /// field's default and raises no notification.
        /// </summary>
        internal LiveMember(ILiveMember member)
        {
            ID = member.ID;
            Name = member.Name;
            Avatar = member.Avatar;
            Role = member.Role;
        }

        /// <summary>
        /// Kicking an already inactive member does nothing, since IsActive stays false and no reset
        /// runs.
        /// </summary>
        public void Kick() => IsActive = false;

        /// <summary>
        /// Synchronized locks on this instance for the call. The lock is reentrant, so reaching
        /// OnIsCalledChanged through IsCalled on the same thread does not block. Setters called
        /// from outside these handlers take no lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnIsActiveChanged()
        {
            // If IsCalled was true, clearing it first runs OnIsCalledChanged, which clears
            // IsRejected, IsConnected and both availability flags. That leaves the later
            // assignments here as no-ops that raise no events.
            IsHanded = false;
            IsCalled = false;
            IsJoined = false;
            IsSelected = false;
            IsRejected = false;
            IsConnected = false;
            VoiceAvailable = false;
            CameraAvailable = false;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnIsCalledChanged()
        {
            // Only a call ending clears state; IsCalled becoming true leaves the other flags as
            // they are.
            if (!IsCalled)
            {
                IsRejected = false;
                IsConnected = false;
                VoiceAvailable = false;
                CameraAvailable = false;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnIsConnectedChanged()
        {
            // Because this runs on every connection change, a rejection mark never survives one.
            IsRejected = false;
        }
    }
}
