// Stand-in for Unity's WWW and WWWForm: a real HTTP request on a background task; WWW_URL_MAP rewrites URL prefixes.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    public class WWW
    {
        static HttpClient client = new HttpClient();
        Task task;
        string responseText;
        string errorText;

        public WWW(string url, WWWForm form)
        {
            task = Send(MapUrl(url), form);
        }

        /// <summary>
        /// Unlike Unity, which requests the URL as given, this stub first rewrites it. Each
        /// prefix=replacement entry of WWW_URL_MAP, split on ';', is tried in order, and the first
        /// prefix the URL starts with is swapped for its replacement.
        /// </summary>
        internal static string MapUrl(string url)
        {
            string map = Environment.GetEnvironmentVariable("WWW_URL_MAP");
            if (string.IsNullOrEmpty(map))
            {
                return url;
            }
            foreach (string entry in map.Split(';'))
            {
                int eq = entry.IndexOf('=');
                if (eq > 0 && url.StartsWith(entry.Substring(0, eq)))
                {
                    return entry.Substring(eq + 1) + url.Substring(eq);
                }
            }
            return url;
        }

        async Task Send(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
                responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                responseText = "";
                errorText = e.Message;
            }
        }

        public string text { get { return responseText ?? ""; } }
        public string error { get { return task.IsCompleted ? errorText : null; } }

        // A coroutine that yields this request resumes once it is done (the frame waits for it, up to 30 s).
        internal bool WaitDone()
        {
            task.Wait(TimeSpan.FromSeconds(30));
            return task.IsCompleted;
        }
    }
}
