// Stand-in for MaterialDesignThemes.Wpf: SnackbarMessageQueue as a plain queue that feeds its Snackbar one message at a time; no Material Design styling.
using System.Collections.Generic;
using System.Windows.Threading;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>Holds messages until the attached <see cref="Snackbar"/> is free to show them.</summary>
    public class SnackbarMessageQueue
    {
        private static readonly TimeSpan DefaultDuration = TimeSpan.FromSeconds(3);

        private readonly LinkedList<Message> pending = new();
        private Snackbar host;
        private Message showing;

        /// <summary>
        /// Queues <paramref name="content"/>. With <paramref name="actionContent"/> set, the snackbar also shows a
        /// button that calls <paramref name="actionHandler"/> with <paramref name="actionArgument"/>.
        /// <paramref name="promote"/> puts it ahead of the waiting messages; unless
        /// <paramref name="neverConsiderToBeDuplicate"/> is set, content equal to a message shown or waiting is
        /// dropped. <paramref name="durationOverride"/> replaces the default three seconds on screen.
        /// </summary>
        public void Enqueue(object content, object actionContent, Action<object> actionHandler, object actionArgument, bool promote, bool neverConsiderToBeDuplicate, TimeSpan? durationOverride)
        {
            ArgumentNullException.ThrowIfNull(content);
            var message = new Message(content, actionContent, actionHandler, actionArgument, durationOverride ?? DefaultDuration);
            Snackbar target;
            lock (pending)
            {
                if (!neverConsiderToBeDuplicate && IsDuplicate(content))
                {
                    return;
                }
                if (promote)
                {
                    pending.AddFirst(message);
                }
                else
                {
                    pending.AddLast(message);
                }
                target = host;
            }
            target?.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(ShowNext));
        }

        internal void Attach(Snackbar snackbar)
        {
            lock (pending)
            {
                host = snackbar;
            }
            snackbar.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(ShowNext));
        }

        internal void Detach(Snackbar snackbar)
        {
            lock (pending)
            {
                if (ReferenceEquals(host, snackbar))
                {
                    host = null;
                }
            }
        }

        private bool IsDuplicate(object content)
        {
            if (showing is not null && Equals(showing.Content, content))
            {
                return true;
            }
            foreach (Message message in pending)
            {
                if (Equals(message.Content, content))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Runs on the snackbar's thread: shows the next message when nothing is on screen.</summary>
        private void ShowNext()
        {
            Snackbar target;
            Message next;
            lock (pending)
            {
                target = host;
                if (target is null || showing is not null || pending.First is null)
                {
                    return;
                }
                next = pending.First.Value;
                pending.RemoveFirst();
                showing = next;
            }
            target.Show(next.Content, next.ActionContent, next.ActionHandler, next.ActionArgument, next.Duration, () =>
            {
                lock (pending)
                {
                    showing = null;
                }
                ShowNext();
            });
        }

        private sealed record Message(object Content, object ActionContent, Action<object> ActionHandler, object ActionArgument, TimeSpan Duration);
    }
}
