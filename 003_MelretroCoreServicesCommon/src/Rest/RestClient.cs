using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Security.Authentication;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Melretro.CoreServices.Common.Rest
{
    public class RestClient
    {
        public string EndPoint { get; set; }
        public HttpVerb Method { get; set; }
        public string ContentType { get; set; }
        public string PostData { get; set; }

        private string authHeader;

        /// <summary>
        /// Public and mutable, so changing it affects every RestClient in the process for requests
        /// made afterwards.
        /// </summary>
        public static int TIMEOUT_MS = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;

        /// <summary>
        /// Shared by all instances and added only to requests without an authentication header;
        /// edits here are process-wide.
        /// </summary>
        public static WebHeaderCollection StandardHeaders = new WebHeaderCollection();

        public RestClient()
        {
            EndPoint = "";
            Method = HttpVerb.GET;
            ContentType = "application/json";
            PostData = "";
        }

        public RestClient(string endpoint)
        {
            EndPoint = endpoint;
            Method = HttpVerb.GET;
            ContentType = "application/json";
            PostData = "";
        }

        public RestClient(string endpoint, HttpVerb method)
        {
            EndPoint = endpoint;
            Method = method;
            ContentType = "application/json";
            PostData = "";
        }

        public RestClient(string endpoint, HttpVerb method, string postData)
        {
            EndPoint = endpoint;
            Method = method;
            ContentType = "application/json";
            PostData = postData;
        }
        public void SetAuthenticationHeader(string userId, string password)
        {
            // UTF-8 bytes of "user:password" in Base64, e.g. "a:b" becomes "Basic YTpi". A colon
            // inside userId would split the pair at the wrong place on the server.
            authHeader = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(userId + ":" + password));
        }


        public string MakeRequest()
        {
            return MakeRequest("");
        }

        public string MakeRequest(string parameters)
        {
            // The final URL is EndPoint with parameters appended verbatim, so parameters must
            // carry their own leading "?" or "/" and any escaping.
            var request = (HttpWebRequest)WebRequest.Create(EndPoint + parameters);
            request.Method = Method.ToString();
            request.ContentLength = 0;

            request.ContentType = ContentType;
            // The timeout is only ever raised to TIMEOUT_MS, never lowered; with the framework
            // default of 100000 ms this leaves the default in place.
            if (request.Timeout < TIMEOUT_MS)
            {
                request.Timeout = TIMEOUT_MS;
            }

            // An explicit credential replaces the shared StandardHeaders entirely; the two sets
            // are never sent together.
            if (!string.IsNullOrEmpty(authHeader))
            {
                request.Headers.Add("Authorization", authHeader);
            }
            else
            {
                request.Headers.Add(StandardHeaders);
            }


            if (!string.IsNullOrEmpty(PostData))
            {
                // A body is written only for POST, PUT and DELETE; PostData on a GET is silently
                // ignored and ContentLength stays 0.
                if (Method == HttpVerb.POST || Method == HttpVerb.PUT || Method == HttpVerb.DELETE)
                {
                    var encoding = new UTF8Encoding();
                    // The body is encoded as UTF-8 (without a byte order mark), and ContentLength
                    // counts its bytes.
                    byte[] bytes = encoding.GetBytes(PostData);
                    request.ContentLength = bytes.Length;
                    try
                    {
                        using (var writeStream = request.GetRequestStream())
                        {

                            writeStream.Write(bytes, 0, bytes.Length);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure writing the body is printed and passed on to the caller, so the
                        // request stops here with its real cause.
                        Console.Write(ex.Message);
                        throw;
                    }

                }
            }

            // GetResponse throws WebException for 4xx and 5xx statuses, so the check below only
            // sees non-error statuses other than 200, such as 204.
            using (var response = (HttpWebResponse)request.GetResponse())
            {


                var responseValue = string.Empty;

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var message = String.Format("Request failed. Received HTTP {0}", response.StatusCode);
                    throw new ApplicationException(message);
                }

                // grab the response (ContentLength is -1 when not known, e.g. for a chunked body)
                if (response.ContentLength != 0)
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        if (responseStream != null)
                            using (var reader = new StreamReader(responseStream))
                            {
                                responseValue = reader.ReadToEnd();
                            }
                    }
                }

                return responseValue;
            }

        }

        #region "Multi-part upload"
        private static readonly Encoding encoding = Encoding.UTF8;
        public static HttpWebResponse MultipartFormDataPost(string postUrl, string userAgent, Dictionary<string, object> postParameters, string username, string password)
        {
            // The "N" format gives 32 hex digits without dashes, so the boundary is ten dashes
            // plus 32 characters and is unique per call.
            string formDataBoundary = String.Format("----------{0:N}", Guid.NewGuid());
            string contentType = "multipart/form-data; boundary=" + formDataBoundary;

            byte[] formData = GetMultipartFormData(postParameters, formDataBoundary);

            return PostForm(postUrl, userAgent, contentType, formData, username, password);
        }

        private static HttpWebResponse PostForm(string postUrl, string userAgent, string contentType, byte[] formData, string username, string password)
        {
            HttpWebRequest request = WebRequest.Create(postUrl) as HttpWebRequest;

            if (request == null)
            {
                throw new NullReferenceException("request is not a http request");
            }

            // Add these, as we're doing a POST
            request.Method = "POST";
            request.ContentType = contentType;
            request.UserAgent = userAgent;
            // A fresh cookie container per request keeps cookies from leaking between uploads;
            // none are kept after the call.
            request.CookieContainer = new CookieContainer();

            // We need to count how many bytes we're sending.
            // The closing boundary is part of the form data and thus of the request length
            request.ContentLength = formData.Length;

            request.Accept = "application/json";


            string credentialHeader = "Basic " +
                                      Convert.ToBase64String(Encoding.Default.GetBytes(Regex.Replace(username + ":" + password, "\\\\", "\\")));
            // Append Basic Authentication Header
            request.Headers.Add("Authorization", credentialHeader);

            // Send it
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(formData, 0, formData.Length);
                requestStream.Close();
            }


            // The caller owns the returned response and must dispose it; an HTTP error status
            // surfaces as WebException rather than a null.
            return request.GetResponse() as HttpWebResponse;

        }


        /// <summary>
        /// Special class used to encapsulate an uploaded file information
        /// </summary>
        public class FileParameter
        {

            /// <summary>
            /// FileName and ContentType may be null; the form builder then uses the parameter key
            /// and application/octet-stream.
            /// </summary>
            public FileParameter(byte[] file) : this(file, null)
            {
            }
            public FileParameter(byte[] file, string filename) : this(file, filename, null)
            {

            }
            public FileParameter(byte[] file, string filename, string contenttype)
            {
                File = file;
                FileName = filename;
                ContentType = contenttype;
            }
            public byte[] File { get; set; }
            public string FileName { get; set; }
            public string ContentType { get; set; }
        }
        /// <summary>
        /// Encapsulates multipart data and builds the array with Boundaries starting and ending
        /// </summary>
        /// <remarks>
        /// For each parameter:
        /// 1. Writes the boundary string
        /// 2. Writes the Content entry
        /// 3. For standard data:
        ///     a) Adds a \r\n
        ///     b) Writes the data
        ///  For file data:
        ///     Writes a Content-Type specifier
        ///     Writes the data in byte format
        /// At the end, we add the Closing Boundary
        /// </remarks>
        /// <param name="postParameters">Parameters to include in the multipart form</param>
        /// <param name="boundary">Multipart/form-data boundary separator</param>
        /// <returns>Multipart array</returns>
        private static byte[] GetMultipartFormData(Dictionary<string, object> postParameters, string boundary)
        {
            // Parts are written in dictionary enumeration order; an empty dictionary yields only
            // the closing boundary.
            Stream formDataStream = new MemoryStream();
            bool needsCLRF = false;

            foreach (var param in postParameters)
            {
                // Add a CRLF to allow multiple parameters to be added.
                // Skip it on the first parameter, add it to subsequent parameters.
                if (needsCLRF)
                {
                    formDataStream.Write(encoding.GetBytes("\r\n"), 0, encoding.GetByteCount("\r\n"));
                }
                needsCLRF = true;

                if (param.Value is FileParameter)
                {
                    FileParameter fileToUpload = (FileParameter)param.Value;

                    // Add just the first part of this param, since we will write the file data directly to the Stream
                    string header = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n",
                        boundary,
                        param.Key,
                        fileToUpload.FileName ?? param.Key,
                        fileToUpload.ContentType ?? "application/octet-stream");

                    formDataStream.Write(encoding.GetBytes(header), 0, encoding.GetByteCount(header));

                    // Write the file data directly to the Stream, rather than serializing it to a string.
                    formDataStream.Write(fileToUpload.File, 0, fileToUpload.File.Length);
                }
                else
                {
                    string postData = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}",
                        boundary,
                        param.Key,
                        param.Value);
                    formDataStream.Write(encoding.GetBytes(postData), 0, encoding.GetByteCount(postData));
                }
            }

            // Add the end of the request.  Start with a newline
            string footer = "\r\n--" + boundary + "--\r\n";
            formDataStream.Write(encoding.GetBytes(footer), 0, encoding.GetByteCount(footer));

            // Dump the Stream into a byte[]
            formDataStream.Position = 0;
            byte[] formData = new byte[formDataStream.Length];
            // A single Read is enough because a MemoryStream returns all requested bytes at once.
            formDataStream.Read(formData, 0, formData.Length);
            formDataStream.Close();

            return formData;
        }
        #endregion
    }

}
