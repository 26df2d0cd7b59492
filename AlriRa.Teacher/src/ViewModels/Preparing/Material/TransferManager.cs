/*
 * Queues file transfers to and from COS and keeps them in two observable task lists that the UI
 * can bind to. UploadAsync and DownloadAsync start background work that asks the gateway for a
 * temporary session credential. That work then creates a task, adds it to its list and awaits the
 * transfer; an upload that returns HTTP 200 is afterwards recorded with the gateway. Changes to
 * either list, and state changes of its items, raise UploadCollectionNotify or
 * DownloadCollectionNotify, and other item property changes are throttled to one notification per
 * 512 ms. Every add or remove locks the list itself, which is also the lock object registered with
 * WPF for collection synchronization.
 */
using COSXML.Transfer;
using AlriRa.Logger;
using AlriRa.Net.Http;
using AlriRa.QCloud.COS;
using AlriRa.Teacher.Models.QCloud.COS;
using AlriRa.Teacher.Net.Http;
using AlriRa.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Data;

namespace AlriRa.Teacher.ViewModels.Preparing.Material
{
    /// <summary>
    /// 传输管理器静态类。
    /// </summary>
    public static class TransferManager
    {
        /// <summary>
        /// Holds the Environment.TickCount64 value of the last unforced notification that passed
        /// CanNotify. It starts at zero and is never updated by forced notifications.
        /// </summary>
        private static long uploadCollectionNotify;
        private static long downloadCollectionNotify;
        /// <summary>
        /// These mutable lists sit behind the read-only public properties, and each add or remove
        /// in this class locks the list itself.
        /// </summary>
        private static readonly ItemObservableCollection<UploadTask> uploadCollection;
        private static readonly ItemObservableCollection<DownloadTask> downloadCollection;
        /// <summary>
        /// 获取待上传的任务列表。
        /// </summary>
        public static System.Collections.ObjectModel.ReadOnlyObservableCollection<UploadTask> UploadCollection { get; }
        /// <summary>
        /// 获取待下载的任务列表。
        /// </summary>
        public static System.Collections.ObjectModel.ReadOnlyObservableCollection<DownloadTask> DownloadCollection { get; }
        /// <summary>
        /// 当上传集合通知时发生。
        /// </summary>
        public static event Action<IEnumerable<UploadTask>> UploadCollectionNotify;
        /// <summary>
        /// 当下载集合通知时发生。
        /// </summary>
        public static event Action<IEnumerable<DownloadTask>> DownloadCollectionNotify;

        /// <summary>
        /// Wraps each private list in its read-only view and wires list and item events to the
        /// notify handlers. It also registers each list as its own lock with WPF, so bindings and
        /// the lock statements below share one lock while tasks are added from pool threads.
        /// </summary>
        static TransferManager()
        {
            UploadCollection = new(uploadCollection = new());
            DownloadCollection = new(downloadCollection = new());
            uploadCollection.CollectionChanged += UploadCollection_CollectionChanged;
            downloadCollection.CollectionChanged += DownloadCollection_CollectionChanged;
            uploadCollection.ItemPropertyChanged += UploadCollection_ItemPropertyChanged;
            downloadCollection.ItemPropertyChanged += DownloadCollection_ItemPropertyChanged;
            BindingOperations.EnableCollectionSynchronization(uploadCollection, uploadCollection);
            BindingOperations.EnableCollectionSynchronization(downloadCollection, downloadCollection);
        }

        /// <summary>
        /// 异步上传指定的文件。
        /// </summary>
        /// <param name="parentID">获取或设置上级目录的 ID 。</param>
        /// <param name="fullName">获取或设置要上传的文件的全名称。</param>
        public static void UploadAsync(string parentID, string fullName) =>
            Task.Factory.StartNew(() => UploadCore((parentID, fullName)));
        /// <summary>
        /// 异步下载指定的文件。
        /// </summary>
        /// <param name="key">获取或设置要下载的文件的键。</param>
        /// <param name="fullName">获取或设置要保存的文件的全名称。</param>
        public static void DownloadAsync(string key, string fullName) =>
            Task.Factory.StartNew(() => DownloadCore((key, fullName)));
        /// <summary>
        /// 取消上传指定的任务。
        /// </summary>
        /// <param name="task">获取或设置要取消的任务。</param>
        public static void Cancel(UploadTask task)
        {
            // Removes the task under the shared list lock. The resulting collection change forces
            // a notification through the CollectionChanged handler.
            lock (uploadCollection)
            {
                uploadCollection.Remove(task);
            }
        }
        /// <summary>
        /// 取消下载指定的任务。
        /// </summary>
        /// <param name="task">获取或设置要取消的任务。</param>
        public static void Cancel(DownloadTask task)
        {
            lock (downloadCollection)
            {
                downloadCollection.Remove(task);
            }
        }

        /// <summary>
        /// Any add or remove forces a notification and skips the 512 ms throttle.
        /// </summary>
        private static void DownloadCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) =>
            OnDownloadCollectionNotify(true);

        private static void UploadCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) =>
            OnUploadCollectionNotify(true);

        /// <summary>
        /// Running and Failed force a notification, while Completed and Cancel remove the task from
        /// the list, and Completed also forces one. Cancel leans on the removal's collection change
        /// to notify. Every property change, state or not, ends in the throttled call, so a state
        /// change can notify twice.
        /// </summary>
        private static void UploadCollection_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UploadTask.State) && e is ItemPropertyChangedEventArgs<UploadTask> { Item: UploadTask target })
            {
                switch (target.State)
                {
                    case TaskState.Waiting:
                    case TaskState.Pause:
                    case TaskState.Resume:
                        break;
                    case TaskState.Running:
                        OnUploadCollectionNotify(true);
                        break;
                    case TaskState.Completed:
                        RemoveUploadTask(target);
                        OnUploadCollectionNotify(true);
                        break;
                    case TaskState.Failed:
                        OnUploadCollectionNotify(true);
                        break;
                    case TaskState.Cancel:
                        RemoveUploadTask(target);
                        break;
                    default:
                        break;
                }
            }
            OnUploadCollectionNotify(false);
        }

        /// <summary>
        /// Unlike uploads, Completed tasks stay in the list and only Cancel removes one. Running,
        /// Completed and Failed each force a notification.
        /// </summary>
        private static void DownloadCollection_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DownloadTask.State) && e is ItemPropertyChangedEventArgs<DownloadTask> { Item: DownloadTask target })
            {
                switch (target.State)
                {
                    case TaskState.Waiting:
                    case TaskState.Pause:
                    case TaskState.Resume:
                        break;
                    case TaskState.Running:
                    case TaskState.Completed:
                    case TaskState.Failed:
                        OnDownloadCollectionNotify(true);
                        break;
                    case TaskState.Cancel:
                        RemoveDownloadTask(target);
                        break;
                    default:
                        break;
                }
            }
            OnDownloadCollectionNotify(false);
        }

        /// <summary>
        /// Raises the event while holding the list's lock, so handlers see no concurrent add or
        /// remove. Any thread adding or removing a task waits until the handlers return.
        /// </summary>
        private static void OnUploadCollectionNotify(bool force)
        {
            if (CanNotify(force, ref uploadCollectionNotify))
            {
                lock (uploadCollection)
                {
                    UploadCollectionNotify?.Invoke(uploadCollection.AsReadOnly());
                }
            }
        }

        private static void OnDownloadCollectionNotify(bool force)
        {
            if (CanNotify(force, ref downloadCollectionNotify))
            {
                lock (downloadCollection)
                {
                    DownloadCollectionNotify?.Invoke(downloadCollection.AsReadOnly());
                }
            }
        }

        /// <summary>
        /// A forced call always passes and leaves the timestamp alone. Otherwise it passes only
        /// once 512 ms have elapsed since the last unforced pass. For example, with previous at
        /// 1000, a call at 1400 (400 elapsed) is dropped and previous stays 1000, while a call at
        /// 1600 (600 elapsed) passes and sets previous to 1600.
        /// </summary>
        private static bool CanNotify(bool force, ref long previous)
        {
            if (force)
            {
                return true;
            }

            long current = Environment.TickCount64;
            bool canNotify = current - previous >= 512;
            if (canNotify)
            {
                previous = current;
            }

            return canNotify;
        }

        private static void RemoveUploadTask(UploadTask uploadTask)
        {
            lock (uploadCollection)
            {
                uploadCollection.Remove(uploadTask);
            }
        }

        /// <summary>
        /// Returns the same instance so the caller can add and start the task in one expression.
        /// </summary>
        private static UploadTask AddUploadTask(UploadTask uploadTask)
        {
            lock (uploadCollection)
            {
                uploadCollection.Add(uploadTask);
            }
            return uploadTask;
        }

        private static void RemoveDownloadTask(DownloadTask downloadTask)
        {
            lock (downloadCollection)
            {
                downloadCollection.Remove(downloadTask);
            }
        }

        private static DownloadTask AddDownloadTask(DownloadTask downloadTask)
        {
            lock (downloadCollection)
            {
                downloadCollection.Add(downloadTask);
            }
            return downloadTask;
        }

        /// <summary>
        /// Runs as async void from UploadAsync, so no caller observes its outcome and exceptions
        /// are only logged. A missing credential, an HTTP code other than 200 and a rejected record
        /// each fall through to the failure toast. Full success returns before the toast.
        /// </summary>
        private static async void UploadCore((string parentID, string fullName) state)
        {
            try
            {
                SessionCredential? credential = await GetSessionCredentialAsync(new("fz-exercises-provider", Path.GetExtension(state.fullName))).ConfigureAwait(false);
                if (credential is not null)
                {
                    // The task joins the list before it starts, so bindings see it while it runs.
                    // Once its State becomes Completed, the item handler removes it.
                    UploadTask task = AddUploadTask(new(credential, state.fullName));
                    COSXMLUploadTask.UploadTaskResult result = await task.StartAsync().ConfigureAwait(false);
                    if (result.httpCode == 200)
                    {
                        // Records the upload with the parent ID, file name and size, sending
                        // credential.Key as the COS path. The ETag is sent without its surrounding
                        // quote characters, so "\"abc\"" becomes "abc".
                        RequestResult<bool> recordResult = await App.Gateway.PostAsync<bool>(URLs.Exercises.Record, new
                        {
                            prID = state.parentID,
                            prName = Path.GetFileName(state.fullName),
                            prLength = new FileInfo(state.fullName).Length,
                            cosPath = credential.Key,
                            etag = result.eTag.Trim('"')
                        }).ConfigureAwait(false);
                        // RequestResult converts to bool here, and its string form goes into the
                        // warning when recording fails.
                        if (recordResult)
                        {
                            Log<Logger.Default>.Info($"已成功将“{Path.GetFileName(state.fullName)}”上传并纪录至“{state.parentID}”目录...");
                            return;
                        }
                        else
                        {
                            Log<Logger.Default>.Warn(string.Format("将“{0}”文件纪录至“{1}”时发生错误：{2}", Path.GetFileName(state.fullName), state.parentID, recordResult));
                        }
                    }
                    else
                    {
                        Log<Logger.Default>.Warn($"将“{Path.GetFileName(state.fullName)}”文件上传至 COS 时发生错误：{result.GetResultInfo()}");
                    }
                }
                Toast.Show($"文件“{Path.GetFileName(state.fullName)}”上传失败！", 2048);
            }
            catch (Exception e)
            {
                Log<Logger.Default>.Warn($"上传“{Path.GetFileName(state.fullName)}”文件时产生异常：", e);
            }
        }

        /// <summary>
        /// Unlike uploads, the failure toast appears only when no credential is obtained. A non-200
        /// result or an exception is only logged.
        /// </summary>
        private static async void DownloadCore((string key, string fullName) state)
        {
            try
            {
                SessionCredential? credential = await GetSessionCredentialAsync(new(state.key)).ConfigureAwait(false);
                if (credential is not null)
                {
                    // The task joins the list before starting and stays there after Completed or
                    // Failed, because the download item handler removes only cancelled tasks.
                    DownloadTask task = AddDownloadTask(new(credential, GetUniqueFileName(state.fullName)));
                    COSXMLDownloadTask.DownloadTaskResult result = await task.StartAsync().ConfigureAwait(false);
                    if (result.httpCode != 200)
                    {
                        Log<Logger.Default>.Warn($"下载“{state.key}”文件时发生错误：{result.GetResultInfo()}");
                    }
                }
                else
                {
                    Toast.Show($"文件“{Path.GetFileName(state.fullName)}”下载失败！", 2048);
                }
            }
            catch (Exception e)
            {
                Log<Logger.Default>.Warn($"下载“{state.key}”文件时产生异常：", e);
            }
        }

        /// <summary>
        /// Returns the credential data on a successful request, and null on a failed request or any
        /// exception, logging both. Callers therefore need only a null check.
        /// </summary>
        private static async Task<SessionCredential?> GetSessionCredentialAsync(SessionCredentialParameter parameter)
        {
            try
            {
                var requestResult = await App.Gateway
                    .PostAsync<SessionCredential>(URLs.Exercises.GetTempCredentials, parameter.ToStringContent())
                    .ConfigureAwait(false);
                if (requestResult)
                {
                    return requestResult.Data;
                }

                Log<Logger.Default>.Warn($"获取 COS 临时密钥凭证时发生错误：{requestResult}");
                return null;
            }
            catch (Exception e)
            {
                Log<Logger.Default>.Warn($"获取 COS 临时密钥凭证时产生异常：", e);
                return null;
            }
        }

        /// <summary>
        /// Combines the folder from Settings.Default.EnsureDownloads() with the name before passing
        /// it to StringExtensions.GetUniqueFileName. Path.Combine returns a rooted second argument
        /// unchanged, so an absolute name ignores that folder.
        /// </summary>
        private static string GetUniqueFileName(string fileName) => StringExtensions.GetUniqueFileName(
            Path.Combine(Properties.Settings.Default.EnsureDownloads(), fileName));
    }
}
