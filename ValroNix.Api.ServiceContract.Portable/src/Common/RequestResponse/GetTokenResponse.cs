/*
 * Maps a token endpoint reply to a response object. The access token and type bind straight from
 * their JSON keys. The expiry and issue times arrive as text in private fields and become UTC
 * DateTime values once deserialization ends.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Common.RequestResponse
{
    [DataContract(Namespace = "")]
    public class GetTokenResponse : BaseResponse
    {
        /// <summary>
        /// A key that starts with a dot can't be a C# identifier, so the raw text lands in this
        /// private field.
        /// </summary>
        [DataMember(Name = ".expires", EmitDefaultValue = true, Order = 2)]
        private readonly string _expires;

        [DataMember(Name = ".issued", EmitDefaultValue = true, Order = 3)]
        private readonly string _issued;

        [DataMember(Name = "access_token", EmitDefaultValue = true, Order = 1)]
        public string AccessToken { get; set; }

        /// <summary>
        /// Not a data member; it gets its value only in the deserialization callback and stays
        /// default on objects built any other way.
        /// </summary>
        public DateTime Expires { get; set; }

        public DateTime Issued { get; set; }

        [DataMember(Name = "token_type", EmitDefaultValue = true, Order = 4)]
        public string Type { get; set; }

        /// <summary>
        /// Despite its name, the OnDeserialized attribute makes this run after all members are
        /// filled.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializing(StreamingContext context)
        {
            // DateTime.Parse uses the invariant culture and throws on an unparseable string; a
            // missing value gives default(DateTime).
            Expires = _expires != null ? DateTime.Parse(_expires, CultureInfo.InvariantCulture).ToUniversalTime() : default(DateTime);
            // ToUniversalTime shifts a time parsed with an offset, or one taken as local, to UTC;
            // a +02:00 offset moves it back two hours.
            Issued = _issued != null ? DateTime.Parse(_issued, CultureInfo.InvariantCulture).ToUniversalTime() : default(DateTime);
        }
    }
}
