using System.Collections.Generic;

namespace NetNetSL
{
    /// <summary>
    /// The envelope of an answer of the REST API: a status, the messages and the object answered
    /// </summary>
    public class RestGenericResponse
    {
        #region "Properties"
        /// <summary>
        /// True when the request was served
        /// </summary>
        public bool ResponseStatus { get; set; }

        /// <summary>
        /// The messages for the caller (errors, notes)
        /// </summary>
        public List<string> Messages { get; set; }

        /// <summary>
        /// The object answered (lists, details, the cancel result)
        /// </summary>
        public object ResponseObject { get; set; }

        /// <summary>
        /// The answer as text, where there is one
        /// </summary>
        public string ResponseString { get; set; }
        #endregion

        #region "Constructor"
        /// <summary>
        /// An answer not (yet) served, with no messages
        /// </summary>
        public RestGenericResponse()
        {
            ResponseStatus = false;
            Messages = new List<string>();
        }
        #endregion
    }
}
