/*
 * Builds an S3 client from App.config and keeps the client and bucket name in fields, so
 * getS3Client must run before uploads or copies. Each upload is one PutObject call that carries
 * three metadata entries. getPreviousYear pages through the whole bucket and copies each matching
 * zip into a PreviousYear folder under the key's first segment. The School and Private College
 * wrappers call that same routine.
 */
using System;
using System.Configuration;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;

namespace OnlineBackUpE.Class
{
    //Amazon S3 uploads: <organisation>/<folder>/<file> in the bucket of App.config
    public class clsAWS_S3
    {
        private AmazonS3Client client;
        private string bucketName;

        public AmazonS3Client getS3Client()
        {
            AmazonS3Config config = new AmazonS3Config();
            string serviceURL = ConfigurationManager.AppSettings["AWSServiceURL"];
            // Without AWSServiceURL the region named by AWSRegion picks the endpoint. With a URL,
            // requests go to it, signed for AWSRegion, and ForcePathStyle puts the bucket in the
            // URL path instead of the host name.
            if (string.IsNullOrEmpty(serviceURL))
            {
                config.RegionEndpoint = RegionEndpoint.GetBySystemName(ConfigurationManager.AppSettings["AWSRegion"]);
            }
            else
            {
                config.ServiceURL = serviceURL;
                config.AuthenticationRegion = ConfigurationManager.AppSettings["AWSRegion"];
                config.ForcePathStyle = true;
            }
            bucketName = ConfigurationManager.AppSettings["AWSBucketName"];
            // Also sets the fields that the other methods read.
            client = new AmazonS3Client(ConfigurationManager.AppSettings["AWSAccessKey"], ConfigurationManager.AppSettings["AWSSecretKey"], config);
            return client;
        }

        //A failure throws: the caller keeps what was not sent
        public void uploadFilestoAmazonS3(string folderName, string subFolder, string filePath, string fileKey, string type, string moduleName, string companyName)
        {
            // For example, "1001", "PayrollDaily" and "SALARY.Zip" give the key
            // "1001/PayrollDaily/SALARY.Zip", which OnlineTests expects.
            PutObjectRequest request = new PutObjectRequest
            {
                BucketName = bucketName,
                Key = folderName + "/" + subFolder + "/" + fileKey,
                FilePath = filePath
            };
            // The SDK stores each entry as an x-amz-meta- header on the object.
            request.Metadata.Add("type", type);
            request.Metadata.Add("module", moduleName);
            request.Metadata.Add("company", companyName);
            client.PutObject(request);
        }

        //Keeps the previous year's zip: each object named zipName is copied to <organisation>/PreviousYear/zipName
        public void getPreviousYear(string zipName)
        {
            try
            {
                // A listing returns at most 1000 keys per page, so the loop follows continuation
                // tokens until IsTruncated is false.
                ListObjectsV2Request request = new ListObjectsV2Request { BucketName = bucketName };
                ListObjectsV2Response response;
                do
                {
                    response = client.ListObjectsV2(request);
                    foreach (S3Object obj in response.S3Objects)
                    {
                        string[] parts = obj.Key.Split('/');
                        // Take "1001/SchoolDaily/SCHOOL2526.Zip": it splits into 3 parts, the last
                        // part matches and "SchoolDaily" is not "PreviousYear", so it is copied to
                        // "1001/PreviousYear/SCHOOL2526.Zip". The copy itself is then skipped, and
                        // so are keys with fewer than three parts. Several matches overwrite the
                        // same target.
                        if (parts.Length > 2 && parts[parts.Length - 1] == zipName && parts[1] != "PreviousYear")
                        {
                            client.CopyObject(bucketName, obj.Key, bucketName, parts[0] + "/PreviousYear/" + zipName);
                        }
                    }
                    // Copies already made stay if a later page or copy throws.
                    request.ContinuationToken = response.NextContinuationToken;
                } while (response.IsTruncated);
            }
            catch (Exception)
            {
                //the backup goes on without the copy
            }
        }

        /// <summary>
        /// Applies the same key-name match as the other modules, with no folder filter.
        /// </summary>
        public void getPreviousYearSchool(string zipName)
        {
            getPreviousYear(zipName);
        }

        public void getPreviousYearPvtCollege(string zipName)
        {
            getPreviousYear(zipName);
        }
    }
}
