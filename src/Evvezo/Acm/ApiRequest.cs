/*
 * Wraps a blocking System.Net web request. The URL constructor creates the request, the method
 * overload allows only GET or POST, and the data overload sends a form-encoded UTF-8 body while
 * the object is still being built. GetResponse then waits for the server's answer, stores its
 * status description in Status and returns the whole body as one string. The constructor chain
 * runs in a fixed order: the method and content headers are set before the request stream is
 * opened, so they are in place when the body is written.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Net.Security;
using UnityEngine;
using System.Security.Cryptography.X509Certificates;

namespace Evvezo.ACM
{
    public class ApiRequest :  MonoBehaviour {
        private WebRequest request;
        private Stream dataStream;

        private string status;

        /// <summary>Create a new web request </summary>
        /// <example>ApiRequest say = new ApiRequest("http://192.168.0.10/api.php?action=vocalize&msg=Hello");</example>
        /// <param name="url">Request URL </param>
        /// <returns>ApiRequest</returns>
        public ApiRequest(string url)
        {
            this.request = System.Net.WebRequest.Create(url);

        }

        public ApiRequest(string url, string method) : this(url)
        {
            // string.Equals here is ordinal and case-sensitive, so "get" or "post" throw. A null
            // method throws NullReferenceException before the check can run.
            if (method.Equals("GET") || method.Equals("POST"))
            {
                this.request.Method = method;
            }
            else
            {
                throw new Exception("Invalid Method Type");
            }

        }

        public ApiRequest(string url, string method, string data) : this(url, method)
        {
            byte[] byteArray = Encoding.UTF8.GetBytes(data);
            this.request.ContentType = "application/x-www-form-urlencoded";
            // The length is counted in UTF-8 bytes, not characters. For example "a=é" has 3
            // characters but 4 bytes.
            this.request.ContentLength = byteArray.Length;
            dataStream = this.request.GetRequestStream();
            dataStream.Write(byteArray, 0, byteArray.Length);
            dataStream.Close();
        }
        /// <summary>
        /// Request state set
        /// </summary>
        public  string Status
        {
            get
            {
                return status;
            }

            set
            {
                status = value;
            }
        }
        
        /// <summary>
        /// Get response
        /// </summary>
        /// <returns></returns>
        public string GetResponse()
        {
            using HttpWebResponse response = (HttpWebResponse)this.request.GetResponse();
            // Status is only filled once a response arrives. Until GetResponse has been called it
            // keeps its default of null.
            Status = response.StatusDescription;
            dataStream = response.GetResponseStream();
            using StreamReader reader = new StreamReader(dataStream);
            string responseFromServer = reader.ReadToEnd();
            reader.Close();
            dataStream.Close();
            response.Close();
            return responseFromServer;
        }
    }
}
