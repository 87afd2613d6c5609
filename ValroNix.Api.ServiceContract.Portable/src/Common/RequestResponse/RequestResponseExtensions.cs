using System.IO;
using System.Runtime.Serialization.Json;

namespace ValroNix.Api.ServiceContract.Portable.Common.RequestResponse
{
    /// <summary>
    /// ToJson and FromJson use different serializers, so contract names and Newtonsoft mappings may
    /// not round-trip alike.
    /// </summary>
    public static class RequestResponseExtensions
    {
        /// <summary>
        /// Returns an object to a json encoded string
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToJson<T>(this T obj)
        {
            string result = "";

            using (MemoryStream ms = new MemoryStream())
            {
                // Uses the static type T, not the runtime type, so members of a derived instance
                // may not be written.
                var jsonDataContract = new DataContractJsonSerializer(typeof(T));

                jsonDataContract.WriteObject(ms, obj);
                // Rewinds the stream so the reader starts at the written JSON.
                ms.Position = 0;
                using (StreamReader sr = new StreamReader(ms))
                {
                    result = sr.ReadToEnd();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns an object parsed from a json encoded string.
        /// https://stackoverflow.com/questions/30965878/using-mvc-net-how-do-i-handle-json-post-requests-with-property-names-that-are-i
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        public static T FromJson<T>(this string jsonString) where T : class
        {
            // Newtonsoft ignores DataMember order; a null or invalid string throws, and the text
            // "null" returns null.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(jsonString);
        }
    }
}
