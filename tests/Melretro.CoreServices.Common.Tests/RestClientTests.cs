/*
 * Checks that RestClient's requests arrive at a local HttpListener exactly as built, and that the
 * listener's replies come back as the client's result. Each test starts the client call on a pool
 * thread and then answers it on the test thread with Answer. Answer blocks in GetContext until the
 * request arrives, so the client must be started first or the test would wait forever. Answer
 * folds the method, raw URL, content type, Authorization header and body into one string, which
 * each test compares with what it expects.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Melretro.CoreServices.Common.Rest;
using Xunit;

namespace Melretro.CoreServices.Common.Tests
{
    public class RestClientTests
    {
        /// <summary>
        /// Both tests listen on this same prefix. Each listener is disposed when its test ends, and
        /// xUnit runs the tests of one class one after another, so the port is free for the next
        /// test.
        /// </summary>
        const string Prefix = "http://127.0.0.1:15301/rest/";

        /// <summary>
        /// A GET with parameters and a POST with a JSON body and Basic credentials reach a listener as built,
        /// and the replies come back.
        /// </summary>
        [Fact]
        public async Task GetAndPostReachTheServerAsBuilt()
        {
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(Prefix);
                listener.Start();

                var get = Task.Run(() => new RestClient(Prefix + "Users").MakeRequest("?account=a"));
                var seen = Answer(listener, "[1,2]");
                Assert.Equal("[1,2]", await get);
                // For a GET the third field is empty and so is the body. "{0} {1} {2} {3}"
                // therefore ends in two spaces with nothing after them.
                Assert.Equal("GET /rest/Users?account=a  ", seen);

                var client = new RestClient(Prefix + "Tags", HttpVerb.POST, "[\"x\"]");
                client.SetAuthenticationHeader("dom\\u", "p");
                var post = Task.Run(() => client.MakeRequest());
                seen = Answer(listener, "{}");
                Assert.Equal("{}", await post);
                // The expected header is the Basic form of the account and password set just
                // before the call. This also shows that the backslash in the account is sent
                // unchanged.
                Assert.Equal("POST /rest/Tags application/json Basic ZG9tXHU6cA== [\"x\"]", seen);
            }
        }

        /// <summary>
        /// A JSON body with letters outside Latin-1 reaches the listener as written, in UTF-8, and a reply sent
        /// chunked, whose length isn't known beforehand, comes back whole.
        /// </summary>
        [Fact]
        public async Task BodiesComeThroughWhole()
        {
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(Prefix);
                listener.Start();

                // The listener reads with a default StreamReader, which decodes UTF-8. The Greek
                // text matches only if the client encoded the body as UTF-8.
                var post = Task.Run(() => new RestClient(Prefix + "Tags", HttpVerb.POST, "[\"Ελληνικά\"]").MakeRequest());
                var seen = Answer(listener, "{}");
                Assert.Equal("{}", await post);
                Assert.Equal("POST /rest/Tags application/json  [\"Ελληνικά\"]", seen);

                var get = Task.Run(() => new RestClient(Prefix + "Tags").MakeRequest());
                // Sending chunked leaves ContentLength64 unset. The client therefore has to read
                // until the stream ends rather than up to a known length.
                Answer(listener, "[\"x\"]", true);
                Assert.Equal("[\"x\"]", await get);
            }
        }

        /// <summary>
        /// Answers exactly one request and returns what it saw. Close sends the reply and ends that
        /// exchange.
        /// </summary>
        static string Answer(HttpListener listener, string reply, bool chunked = false)
        {
            var context = listener.GetContext();
            var request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream))
                body = reader.ReadToEnd();
            var seen = string.Format("{0} {1} {2} {3}", request.HttpMethod, request.RawUrl,
                request.HttpMethod == "GET" ? "" : request.ContentType + " " + request.Headers["Authorization"], body);
            var bytes = Encoding.UTF8.GetBytes(reply);
            if (chunked)
                context.Response.SendChunked = true;
            else
                context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            return seen;
        }
    }
}
