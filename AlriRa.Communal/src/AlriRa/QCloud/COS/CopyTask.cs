/*
 * Copies an object inside COS. The base constructor calls OnCreate to build a COSXMLCopyTask from
 * the copy source and the credential's bucket and key. StartAsync later hands that task to the
 * transfer manager.
 */
using COSXML.CosException;
using COSXML.Model;
using COSXML.Model.Tag;
using COSXML.Transfer;
using COSXML.Utils;
using AlriRa.QCloud.COS;
using Newtonsoft.Json;
using System.Security;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace AlriRa.QCloud.COS
{
    public class CopyTask
        : TaskBase<COSXMLCopyTask, COSXMLCopyTask.CopyTaskResult, CopySourceStruct>
    {
        public CopyTask(KeyedSessionCredential credential, CopySourceStruct copySource)
            : base(credential, copySource)
        {
        }

        protected override Task<COSXMLCopyTask.CopyTaskResult> OnStartAsync(TransferManager transferManager)
        {
            return transferManager.SafelyCopyAsync(Task);
        }

        protected override void OnSuccess(CosResult cosResult)
        {
            base.OnSuccess(cosResult);
        }

        /// <summary>
        /// The destination is the credential's bucket and key. Because args is not a string, the
        /// base leaves FullName, FileName and Extension null.
        /// </summary>
        protected override COSXMLCopyTask OnCreate(KeyedSessionCredential credential, CopySourceStruct args)
        {
            return new COSXMLCopyTask(credential.Bucket, credential.Key, args);
        }
    }
}
