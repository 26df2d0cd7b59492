/*
 * Base for observable COS transfer jobs that each wrap one COSXML task. The constructor asks the
 * subclass to build the SDK task through OnCreate, then attaches handlers to that task's
 * callbacks. Those handlers copy state, progress and error text into properties that raise change
 * notifications and are serialised to JSON. StartAsync turns the stored credential into a
 * TransferManager and lets the subclass start the transfer once, caching the returned task.
 * Success, failure or a CANCEL state detaches the handlers, after which SDK callbacks no longer
 * update this object.
 */
using COSXML.CosException;
using COSXML.Model;
using COSXML.Transfer;
using AlriRa.QCloud.COS;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

namespace AlriRa.QCloud.COS
{
    public abstract class TaskBase<TTask, TResult, TArgs> : ObservableObject
        where TTask : COSXMLTask
        where TResult : CosResult
    {
        private TaskState state;
        private string message;
        private double progress;
        private long completed;
        private long total;
        private Task<TResult> result;

        [JsonProperty("ID")]
        public virtual string ID { get; }

        /// <summary>
        /// Only string args fill this; any other TArgs leaves it null, and so FileName and
        /// Extension too.
        /// </summary>
        [JsonProperty("FullName")]
        public virtual string FullName { get; }

        [JsonProperty("FileName")]
        public string FileName => Path.GetFileName(FullName);

        [JsonProperty("Extension")]
        public string Extension => Path.GetExtension(FullName);

        [JsonProperty("State")]
        public virtual TaskState State
        {
            get => state;
            // A change notification is raised only when the value actually differs; the other
            // setters below follow the same rule.
            private set
            {
                if (state == value)
                {
                    return;
                }
                state = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(State)));
            }
        }

        [JsonProperty("Message")]
        public virtual string Message
        {
            get => message;
            protected set
            {
                if (string.Equals(message, value, StringComparison.Ordinal))
                {
                    return;
                }
                message = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Message)));
            }
        }

        [JsonProperty("Progress")]
        public virtual double Progress
        {
            get => progress;
            private set
            {
                if (progress == value)
                {
                    return;
                }
                progress = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Progress)));
            }
        }

        [JsonProperty("Completed")]
        public virtual long Completed
        {
            get => completed;
            private set
            {
                if (completed == value)
                {
                    return;
                }
                completed = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Completed)));
            }
        }

        [JsonProperty("Total")]
        public virtual long Total
        {
            get => total;
            private set
            {
                if (total == value)
                {
                    return;
                }
                total = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Total)));
            }
        }

        [JsonIgnore]
        protected TTask Task { get; }

        [JsonIgnore]
        protected Task<TResult> Result
        {
            get => result;
            private set
            {
                // Tasks compare by reference here, so only assigning a different task instance
                // raises a notification.
                if (Equals(Result, value))
                {
                    return;
                }
                result = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Result)));
            }
        }

        [JsonIgnore]
        protected KeyedSessionCredential Credential { get; }

        protected TaskBase(KeyedSessionCredential credential, TArgs args)
        {
            // A fresh GUID per instance, so two tasks for the same path still get distinct IDs.
            ID = Guid.NewGuid().ToString();
            FullName = args as string;

            Credential = credential ?? throw new ArgumentNullException(nameof(credential));

            // OnCreate runs from the base constructor, before the subclass constructor body, so an
            // override must work only from its arguments and not from subclass fields. A null
            // result is rejected here, before any handlers are attached.
            Task = OnCreate(credential, args);
            if (Task is null)
            {
                throw new NullReferenceException(nameof(OnCreate));
            }

            Subscribe();
        }

        protected abstract TTask OnCreate(KeyedSessionCredential credential, TArgs args);

        protected abstract Task<TResult> OnStartAsync(TransferManager transferManager);

        /// <summary>
        /// The first call converts Credential into a new TransferManager and starts the transfer.
        /// Later calls return the cached task instead of starting another.
        /// </summary>
        public Task<TResult> StartAsync() => Result ?? (Result = OnStartAsync(Credential));

        public void Cancel()
        {
            Task.Cancel();
        }

        public void Pause()
        {
            Task.Pause();
        }

        public void Resume()
        {
            Task.Resume();
        }

        protected virtual void OnInternalHandle(COSXML.Model.CosRequest cosRequest)
        {
        }

        protected virtual void OnProgressChanged(long completed, long total)
        {
            // A fraction from 0 to 1, e.g. 250 of 1000 bytes gives 0.25. With total 0 the double
            // division yields NaN or infinity rather than throwing.
            Progress = completed * 1d / total;
            Completed = completed;
            Total = total;
        }

        protected virtual void OnStateChanged(TaskState state)
        {
            // State is assigned before the comparison, so listeners see CANCEL even though the
            // handlers are removed right after.
            if ((State = state) == TaskState.CANCEL)
            {
                Unsubscribe();
            }
        }

        protected virtual void OnSuccess(CosResult cosResult)
        {
            Unsubscribe();
        }

        protected virtual void OnFail(CosClientException clientException, CosServerException serverException)
        {
            // The client exception wins when both are present. An empty or missing message leaves
            // the previous Message in place.
            if (((Exception)clientException ?? serverException) is Exception ex && ex.Message is string message && message.Length > 0)
            {
                Message = message;
            }
            Unsubscribe();
        }

        private void Subscribe()
        {
            if (Task is COSXMLTask task)
            {
                // Handlers are added and removed under a lock on the SDK task, so a Subscribe and
                // an Unsubscribe on the same task do not interleave.
                lock (task)
                {
                    task.onInternalHandle += OnInternalHandle;
                    task.progressCallback += OnProgressChanged;
                    task.onState += OnStateChanged;
                    task.successCallback += OnSuccess;
                    task.failCallback += OnFail;
                }
            }
        }

        private void Unsubscribe()
        {
            if (Task is COSXMLTask task)
            {
                lock (task)
                {
                    task.onInternalHandle -= OnInternalHandle;
                    task.progressCallback -= OnProgressChanged;
                    task.onState -= OnStateChanged;
                    task.successCallback -= OnSuccess;
                    task.failCallback -= OnFail;
                }
            }
        }
    }
}
