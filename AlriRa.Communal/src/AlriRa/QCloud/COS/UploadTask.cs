/*
 * Uploads a local file to the object named by the credential's bucket and key. That object's
 * address is exposed through Url so it is serialised with the task's other properties.
 */
using COSXML.CosException;
using COSXML.Model;
using COSXML.Transfer;
using AlriRa.QCloud.COS;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace AlriRa.QCloud.COS
{
    public class UploadTask
        : TaskBase<COSXMLUploadTask, COSXMLUploadTask.UploadTaskResult, string>
    {
        [JsonProperty("Url")]
        public virtual string Url => Credential.Url;

        public UploadTask(KeyedSessionCredential credential, string fullName)
            : base(credential, fullName)
        {
        }

        protected override Task<COSXMLUploadTask.UploadTaskResult> OnStartAsync(TransferManager transferManager)
        {
            return transferManager.SafelyUploadAsync(Task);
        }

        protected override void OnSuccess(CosResult cosResult)
        {
            base.OnSuccess(cosResult);
        }

        protected override COSXMLUploadTask OnCreate(KeyedSessionCredential credential, string args)
        {
            // The SDK task is created for the destination first; SetSrcPath then points it at the
            // local file given as the full name.
            var task = new COSXMLUploadTask(credential.Bucket, credential.Key);
            task.SetSrcPath(args);
            return task;
        }
    }
}
