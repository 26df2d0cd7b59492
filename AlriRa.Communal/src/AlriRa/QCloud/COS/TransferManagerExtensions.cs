using COSXML.CosException;
using COSXML.Model;
using COSXML.Transfer;
using System;
using System.Threading.Tasks;

namespace AlriRa.QCloud.COS
{
    /// <summary>
    /// Awaitable transfers that add their completion handlers to the task's callbacks instead of
    /// replacing them, so the handlers <see cref="TaskBase{TTask, TResult, TArgs}"/> attached
    /// keep running.
    /// </summary>
    public static class TransferManagerExtensions
    {
        public static Task<COSXMLUploadTask.UploadTaskResult> SafelyUploadAsync(this TransferManager transferManager, COSXMLUploadTask task)
        {
            return Await<COSXMLUploadTask.UploadTaskResult>(task, () => transferManager.Upload(task));
        }

        public static Task<COSXMLDownloadTask.DownloadTaskResult> SafelyDownloadAsync(this TransferManager transferManager, COSXMLDownloadTask task)
        {
            return Await<COSXMLDownloadTask.DownloadTaskResult>(task, () => transferManager.Download(task));
        }

        public static Task<COSXMLCopyTask.CopyTaskResult> SafelyCopyAsync(this TransferManager transferManager, COSXMLCopyTask task)
        {
            return Await<COSXMLCopyTask.CopyTaskResult>(task, () => transferManager.Copy(task));
        }

        /// <summary>
        /// The task ends with the result on success, with the client exception (else the server
        /// one) on failure, and as cancelled when the transfer is cancelled.
        /// </summary>
        private static Task<TResult> Await<TResult>(COSXMLTask task, Action start) where TResult : CosResult
        {
            var tcs = new TaskCompletionSource<TResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            task.successCallback += result => tcs.TrySetResult((TResult)result);
            task.failCallback += (clientException, serverException) => tcs.TrySetException((Exception)clientException ?? serverException);
            task.onState += state =>
            {
                if (state == TaskState.Cancel)
                {
                    tcs.TrySetCanceled();
                }
            };
            start();
            return tcs.Task;
        }
    }
}
