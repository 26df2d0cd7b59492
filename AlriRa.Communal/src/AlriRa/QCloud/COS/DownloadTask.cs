/*
 * Downloads the COS object named by the credential's bucket and key to a local file path, with
 * progress and outcome reported through the callbacks wired up by the base class.
 */
using COSXML.CosException;
using COSXML.Model;
using COSXML.Transfer;
using AlriRa.QCloud.COS;
using System.IO;
using System.Threading.Tasks;

namespace AlriRa.QCloud.COS
{
    public class DownloadTask
        : TaskBase<COSXMLDownloadTask, COSXMLDownloadTask.DownloadTaskResult, string>
    {
        public DownloadTask(KeyedSessionCredential credential, string fullName)
            : base(credential, fullName)
        {
        }

        protected override Task<COSXMLDownloadTask.DownloadTaskResult> OnStartAsync(TransferManager transferManager)
        {
            return transferManager.SafelyDownloadAsync(Task);
        }

        protected override void OnSuccess(CosResult cosResult)
        {
            base.OnSuccess(cosResult);
        }

        /// <summary>
        /// The full local path is split for the SDK: "data/a.txt" gives directory "data" and file
        /// name "a.txt", while a bare "a.txt" gives an empty directory.
        /// </summary>
        protected override COSXMLDownloadTask OnCreate(KeyedSessionCredential credential, string args)
        {
            return new COSXMLDownloadTask(credential.Bucket, credential.Key, Path.GetDirectoryName(args), Path.GetFileName(args));
        }
    }
}
