using System.Collections.Generic;
using System.Data;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The result of every business call: status, messages and the data that came back
    /// </summary>
    public class GenericResponse
    {
        #region "Properties"
        /// <summary>True when the call succeeded (a new response starts true)</summary>
        public bool ResponseStatus { get; set; }
        /// <summary>The messages for the user</summary>
        public List<string> Messages { get; set; }
        /// <summary>The rows that came back</summary>
        public DataSet ResponseDataset { get; set; }
        /// <summary>A value that came back as text</summary>
        public string ResponseString { get; set; }
        /// <summary>An object that came back</summary>
        public object ResponseObject { get; set; }
        /// <summary>The code that a procedure returned</summary>
        public int ResponseCode { get; set; }
        #endregion

        #region "Public Methods"
        /// <summary>A successful response with no messages</summary>
        public GenericResponse()
        {
            Messages = new List<string>();
            ResponseStatus = true;
        }

        /// <summary>
        /// Adds the messages of another response to this one
        /// </summary>
        public void AddMessages(List<string> lstMessages)
        {
            if (lstMessages != null)
                Messages.AddRange(lstMessages);
        }
        #endregion
    }
}
